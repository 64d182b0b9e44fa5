/*
 * Returns an sp_rename call for the context's table, its name quoted with quotes doubled, and the
 * new name left as a placeholder comment.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class TableRenameScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            return $"EXEC sp_rename '{context.Selectable.SafeNameWithSchema.Replace("'", "''")}', /* enter new name here */;";
        }
    }
}
