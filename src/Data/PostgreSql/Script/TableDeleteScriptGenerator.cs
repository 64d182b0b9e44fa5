/*
 * Produces a DELETE with an empty WHERE condition for the selected table, wrapped in the
 * disclaimer comment so it cannot run until the markers are removed.
 */
using DbStudio.Data.Common.Script;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class TableDeleteScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sbOut= new StringBuilder();
            sbOut.AppendLine(DisclaimerHeader);
            sbOut.AppendFormat("DELETE FROM {0} WHERE /* specify condition here */;", context.Selectable.SafeNameWithSchema);
            sbOut.AppendLine(DisclaimerFooter);
            return sbOut.ToString();
        }
    }

}
