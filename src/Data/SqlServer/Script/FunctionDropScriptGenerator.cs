/*
 * Wraps a DROP FUNCTION statement for the context's schema-qualified function between the shared
 * disclaimer header and footer.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class FunctionDropScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            var builder = new StringBuilder();
            builder.AppendLine(DisclaimerHeader);
            // AppendFormat adds no line break, so the footer text follows the semicolon directly.
            builder.AppendFormat("DROP FUNCTION {0};", context.Function.SafeNameWithSchema);
            builder.AppendLine(DisclaimerFooter);
            return builder.ToString();
        }
    }
}
