/*
 * Writes a CREATE DATABASE statement for the context's database by its safe name, after the shared
 * incomplete-script disclaimer and followed by the server language provider's batch separator.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	class DatabaseCreateScriptGenerator: AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(IncompleteScriptDisclaimer);
			builder.Append("CREATE DATABASE ");
			builder.Append(context.Database.SafeName);
			builder.Append(context.Server.DbProvider.LanguageProvider.BatchSeparator);
			return builder.ToString();
		}
	}
}
