/*
 * Returns an ALTER SCHEMA ... TRANSFER template that moves the context's table, with the target
 * schema left as a placeholder comment.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class TableChangeSchemaScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            return $"ALTER SCHEMA /* enter new schema name here */ TRANSFER {context.Selectable.SafeNameWithSchema};";
        }
    }
}
