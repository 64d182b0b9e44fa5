/*
 * Wraps a DROP TABLE statement for the context's schema-qualified table between the disclaimer
 * header and footer, the footer text following the semicolon on the same line.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for TableDropScriptGenerator.
	/// </summary>
	class TableDropScriptGenerator : AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine(DisclaimerHeader);
			builder.AppendFormat("DROP TABLE {0};", context.Selectable.SafeNameWithSchema);
			builder.AppendLine(DisclaimerFooter);
			return builder.ToString();
		}
	}
}
