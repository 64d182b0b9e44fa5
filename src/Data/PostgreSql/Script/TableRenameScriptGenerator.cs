/*
 * Produces ALTER TABLE ... RENAME TO for the selected table, with the new name left as a comment.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class TableRenameScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            return string.Format("ALTER TABLE {0} RENAME TO /* enter new name here */;", context.Selectable.SafeNameWithSchema);
        }
    }

}
