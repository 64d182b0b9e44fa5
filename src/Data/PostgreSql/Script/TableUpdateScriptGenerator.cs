/*
 * Produces an UPDATE skeleton for the selected table, leaving the SET list and WHERE condition for
 * the user.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class TableUpdateScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            return string.Format("UPDATE {0}\nSET = \nWHERE /* specify condition here */;", context.Selectable.SafeNameWithSchema);
        }
    }

}
