/*
 * Returns a fixed CREATE SCHEMA template with a placeholder comment for the name, ignoring the
 * context.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class NewSchemaScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            return "CREATE SCHEMA /* Enter schema name here */;";
        }
    }
}
