/*
 * Produces one INSERT statement per row of the data the metadata provider returns for the table
 * and RowCount. A format template is built first from the column list; then each row's values are
 * escaped and formatted into it, and nulls end up as bare NULL.
 */
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using System;
using System.Data;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class TableInsertDataScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            string insertSql;
            string columns = string.Empty;
            string values = string.Empty;
            int i = 0;
            Column[] columnList = context.Selectable.GetColumns();
            ILanguageProvider lp = context.Server.DbProvider.LanguageProvider;

            //Build insert sql for the selectable
            foreach (Column column in columnList)
            {
                columns += string.Format("{0}, ", column.SafeName);
                // Numeric columns get a bare placeholder and others a quoted one. For columns id
                // (numeric) and name, the template is "INSERT INTO s.t (id, name) VALUES ({0},
                // '{1}');".
                if (lp.IsNumericDataType(column.DataType))
                {
                    values += "{" + i + "}, ";
                }
                else
                {
                    values += "'{" + i + "}', ";
                }

                i++;
            }

            if (columns.Length > 0)
            {
                // Drops the trailing ", " left by the loop.
                columns = columns.Remove(columns.Length - 2);
            }

            if (values.Length > 0)
            {
                values = values.Remove(values.Length - 2);
            }

            insertSql = string.Format("INSERT INTO {0} ({1}) VALUES ({2});\n", context.Selectable.SafeNameWithSchema, columns, values);

            //Build data sql
            StringBuilder sbOut= new StringBuilder();
            // The values are changed in a copy of each row, since a typed column can't hold the
            // text NULL.
            DataTable dt = context.Server.DbProvider.MetadataProvider.GetData(context.Selectable, context.RowCount);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // The placeholders follow GetColumns order, so the data table must list its
                    // columns in that same order.
                    object[] items = row.ItemArray;
                    for (int j = 0; j < items.Length; j++)
                    {
                        if (row.IsNull(j))
                        {
                            items[j] = NULL_VALUE;
                        }
                        else if (items[j] is string)
                        {
                            // Doubling the quote keeps a value such as it's inside its quoted
                            // literal.
                            items[j] = ((string)items[j]).Replace("'", "''");
                        }
                    }

                    // Each row's values fill the {n} placeholders in column order.
                    sbOut.AppendFormat(insertSql, items);
                }
            }
            else
            {
                sbOut.AppendFormat("/* Table '{0}' has no rows. */", context.Selectable.Name);
            }

            // A null in a text column first renders as 'NULL'; this turns it back into the SQL
            // keyword NULL.
            sbOut.Replace(string.Format("'{0}'", NULL_VALUE), NULL_VALUE);
            return sbOut.ToString();
        }
    }

}
