/*
 * Produces an ALTER TABLE skeleton for the selected table with common actions as commented hints,
 * ending with the server's batch separator. Context.Server must be set, which ScriptContext
 * resolves through the schema and database.
 */
using DbStudio.Data.Common.Script;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class TableAlterScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sbOut= new StringBuilder();
            sbOut.AppendFormat("ALTER TABLE {0}\n", context.Selectable.SafeNameWithSchema);
            sbOut.Append("-- ADD COLUMN  \n");
            sbOut.Append("-- DROP COLUMN \n");
            sbOut.Append("-- ADD CONSTRAINT \n");
            sbOut.Append("-- DROP CONTRAINT \n");
            sbOut.Append(context.Server.DbProvider.LanguageProvider.BatchSeparator);
            return sbOut.ToString();
        }
    }

}
