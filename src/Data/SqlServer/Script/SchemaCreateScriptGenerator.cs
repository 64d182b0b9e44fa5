using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class SchemaCreateScriptGenerator : AbstractScriptGenerator
    {
        /// <summary>
        /// Name goes in bracketed, in its safe form.
        /// </summary>
        public override string Generate(ScriptContext context)
        {
            return $"CREATE SCHEMA {context.Schema.SafeName};";
        }
    }
}
