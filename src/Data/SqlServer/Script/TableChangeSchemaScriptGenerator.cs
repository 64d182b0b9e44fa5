using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class TableChangeSchemaScriptGenerator : AbstractScriptGenerator
    {
        /// <summary>
        /// The target schema is left as a placeholder for the user.
        /// </summary>
        public override string Generate(ScriptContext context)
        {
            return $"ALTER TABLE {context.Selectable.SafeNameWithSchema} SET SCHEMA /* enter new schema name here */;";
        }
    }
}
