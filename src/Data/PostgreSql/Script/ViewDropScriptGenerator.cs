/*
 * Produces DROP VIEW IF EXISTS for the selected view, wrapped in the disclaimer comment so it does
 * nothing until the comment markers are removed.
 */
using DbStudio.Data.Common.Script;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class ViewDropScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sbOut= new StringBuilder();
            sbOut.AppendLine(DisclaimerHeader);
            sbOut.AppendFormat("DROP VIEW IF EXISTS {0};", context.Selectable.SafeNameWithSchema);
            sbOut.AppendLine(DisclaimerFooter);
            return sbOut.ToString();
        }
    }

}
