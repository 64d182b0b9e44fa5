/*
 * Writes an ALTER TABLE header for the context's table, followed by commented-out hints for adding
 * or dropping a column or constraint and then the language provider's batch separator.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for TableAlterScriptGenerator.
	/// </summary>
	class TableAlterScriptGenerator : AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			var builder = new StringBuilder();

			builder.AppendFormat("ALTER TABLE {0}\n", context.Selectable.SafeNameWithSchema);
			builder.Append("-- ADD COLUMN  \n");
			builder.Append("-- DROP COLUMN \n");
			builder.Append("-- ADD CONSTRAINT \n");
			builder.Append("-- DROP CONTRAINT \n");
			builder.Append(context.Server.DbProvider.LanguageProvider.BatchSeparator);
			return builder.ToString();
		}
	}
}
