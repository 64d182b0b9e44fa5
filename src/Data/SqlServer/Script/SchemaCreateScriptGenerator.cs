using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class SchemaCreateScriptGenerator : AbstractScriptGenerator
    {
        /// <summary>
        /// Name goes in unbracketed, so names needing quotes must be edited by hand.
        /// </summary>
        public override string Generate(ScriptContext context)
        {
            return $"CREATE SCHEMA {context.Schema.SafeName};";
        }
    }
}
