/*
 * Produces DROP SCHEMA IF EXISTS for the context's schema, wrapped in the disclaimer comment so it
 * does nothing until the comment markers are removed.
 */
using DbStudio.Data.Common.Script;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class SchemaDropScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sbOut  = new StringBuilder();
            sbOut.AppendLine(DisclaimerHeader);
            sbOut.AppendFormat("DROP SCHEMA IF EXISTS {0};", context.Schema.SafeName);
            sbOut.AppendLine(DisclaimerFooter);
            return sbOut.ToString();
        }
    }

}
