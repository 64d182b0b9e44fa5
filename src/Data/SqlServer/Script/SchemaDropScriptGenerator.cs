using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for SchemaDropScriptGenerator.
	/// </summary>
	class SchemaDropScriptGenerator: AbstractScriptGenerator
	{
		/// <summary>
		/// Schema name is written bracketed, between the disclaimer lines.
		/// </summary>
		public override string Generate(ScriptContext context)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine(DisclaimerHeader);
			builder.AppendFormat("DROP SCHEMA {0};",context.Schema.SafeName);
			builder.AppendLine(DisclaimerFooter);
			return builder.ToString();
		}
	}
}
