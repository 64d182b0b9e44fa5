/*
 * Produces an INSERT template that lists every column of the selected table, with empty slots for
 * values. Numeric columns get a blank slot and others an empty string literal, so for id (numeric)
 * and name the values read "(, '')" once the trailing ", " is cut.
 */
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class TableInsertScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            string columns = string.Empty;
            string values = string.Empty;

            foreach (Column column in context.Selectable.GetColumns())
            {
                columns += string.Format("{0}, ", column.SafeName);
                if (context.Server.DbProvider.LanguageProvider.IsNumericDataType(column.DataType))
                {
                    values += ", ";
                }
                else
                {
                    values += "'', ";
                }
            }

            if (columns.Length > 0)
            {
                columns = columns.Remove(columns.Length - 2);
            }

            // With a single numeric column, the value list ends up empty.
            if (values.Length > 0)
            {
                values = values.Remove(values.Length - 2);
            }

            return string.Format("INSERT INTO {0}\n\t\t({1})\nVALUES\n\t\t({2});", context.Selectable.SafeNameWithSchema, columns, values);
        }
    }

}
