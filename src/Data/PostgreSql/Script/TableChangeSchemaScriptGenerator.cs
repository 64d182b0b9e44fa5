/*
 * Produces ALTER TABLE ... SET SCHEMA for the selected table, leaving the new schema name as a
 * comment.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class TableChangeSchemaScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            return string.Format("ALTER TABLE {0} SET SCHEMA /* enter new schema name here */;", context.Selectable.SafeNameWithSchema);
        }
    }

}
