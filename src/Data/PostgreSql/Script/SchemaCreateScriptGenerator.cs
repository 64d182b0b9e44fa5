using DbStudio.Data.Common.Script;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class SchemaCreateScriptGenerator : AbstractScriptGenerator
    {
        /// <summary>
        /// The schema name is inserted in its safe (quoted where needed) form.
        /// </summary>
        public override string Generate(ScriptContext context)
        {
            return string.Format("CREATE SCHEMA IF NOT EXISTS {0};", context.Schema.SafeName);
        }
    }
   
}
