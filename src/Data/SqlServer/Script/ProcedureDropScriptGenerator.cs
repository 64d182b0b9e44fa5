/*
 * Wraps a DROP PROCEDURE statement for the context's schema-qualified procedure between the
 * disclaimer header and footer, the footer text following the semicolon on the same line.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	class ProcedureDropScriptGenerator: AbstractScriptGenerator
	{	
		public override string Generate(ScriptContext context)
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendLine(DisclaimerHeader);
			builder.AppendFormat("DROP PROCEDURE {0};",context.Procedure.SafeNameWithSchema);
			builder.AppendLine(DisclaimerFooter);
			return builder.ToString();
		}
	}
}
