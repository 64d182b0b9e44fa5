/*
 * Wraps a DELETE FROM template for the context's table between the disclaimer header and footer,
 * leaving the WHERE condition as a placeholder comment.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for TableDeleteScriptGenerator.
	/// </summary>
	class TableDeleteScriptGenerator : AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine(DisclaimerHeader);
			// No line break follows, so the footer text continues on this line.
			builder.AppendFormat("DELETE FROM {0} WHERE /* specify condition here */;", context.Selectable.SafeNameWithSchema);
			builder.AppendLine(DisclaimerFooter);
			return builder.ToString();
		}
	}
}
