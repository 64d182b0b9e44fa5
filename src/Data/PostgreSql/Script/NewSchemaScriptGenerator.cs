/*
 * Returns a fixed CREATE SCHEMA template with a comment where the name goes; the context is not
 * read.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class NewSchemaScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            return "CREATE SCHEMA IF NOT EXISTS /* Enter schema name here */;";
        }
    }
}
