using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class TableCreateScriptGenerator : AbstractScriptGenerator
    {
        /// <summary>
        /// Writes a CREATE TABLE from the column metadata, headed by the incomplete-script notice.
        /// </summary>
        public override string Generate(ScriptContext context)
        {
            StringBuilder sbOut= new StringBuilder();
            sbOut.Append(IncompleteScriptDisclaimer);
            sbOut.Append("CREATE TABLE IF NOT EXISTS ");
            sbOut.Append(context.Selectable.SafeNameWithSchema);
            sbOut.Append(" (\n");

            //Columns
            Column[] columns = context.Selectable.GetColumns();
            Constraint[] constraints = context.Selectable.GetConstraints();
            // index starts at -1 so it equals the position of the current item after the
            // increment; columns and constraints share one comma sequence, and only the last item
            // gets no trailing comma.
            int lastIndex = columns.Length + constraints.Length - 1;
            int index = -1;
            foreach (Column c in columns)
            {
                index++;
                sbOut.AppendFormat("{0} {1} {2}{3}\n", c.SafeName, c.DataTypeFormatted, c.NullableFormatted, (index == lastIndex ? "" : ","));
            }

            //Constraints
            foreach (Constraint c in constraints)
            {
                // index keeps counting past the columns, so constraints go on from the last column
                // position.
                index++;
                sbOut.AppendFormat("{0}{1}\n", c.Name, (index == lastIndex ? "" : ","));
            }

            sbOut.Append(")");
            // The engine's batch separator ends the script.
            sbOut.Append(context.Server.DbProvider.LanguageProvider.BatchSeparator);
            return sbOut.ToString();
        }
    }

}
