using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class FunctionDropScriptGenerator : AbstractScriptGenerator
    {
        /// <summary>
        /// Uses DisplayName rather than the bracketed schema name, so the name goes out unquoted.
        /// </summary>
        public override string Generate(ScriptContext context)
        {
            var builder = new StringBuilder();
            builder.AppendLine(DisclaimerHeader);
            builder.AppendFormat("DROP FUNCTION {0};", context.Function.DisplayName);
            builder.AppendLine(DisclaimerFooter);
            return builder.ToString();
        }
    }
}
