/*
 * Builds the HTML body of a table's dashboard in four parts: a title, count blocks for rows,
 * columns, indexes and triggers, a column list, and a data preview. An encoded creation script
 * follows if that option is on. All text taken from the database goes through HtmlEncode before it
 * is added. The page has a fixed order, and an empty column list or preview gets a placeholder row
 * so that the table markup stays complete.
 */
using DbStudio.Data.Common.Script;
using System.Linq;
using System.Net;
using System.Text;

namespace DbStudio.Data.Common.Dashboard {

    internal class TableDashboardMaker : DefaultDashboardMaker {

        private Table _table;

        public TableDashboardMaker(Table table) : base(table) {
            _table = table;
        }

        protected override string GetDashboardBody() {
            StringBuilder sb = new StringBuilder();

            // title
            sb.AppendFormat("<h2>Table: {0}</h2><p/>", WebUtility.HtmlEncode(_table.Name));

            // sections
            sb.Append("<div class=\"sections\">");

            // GetRowCount(false) supplies the row figure; it is shown as returned, with no
            // formatting.
            sb.AppendFormat("<div class=\"section1\"><h3>Rows</h3><p>{0}</p></div>", _table.GetRowCount(false));

            // GetColumns is called here for the count and again below for the list, so both come
            // from separate calls.
            sb.AppendFormat("<div class=\"section2\"><h3>Columns</h3><p>{0}</p></div>", _table.GetColumns().Count());

            sb.AppendFormat("<div class=\"section3\"><h3>Indexes</h3><p>{0}</p></div>", _table.GetIndexes().Count());

            sb.AppendFormat("<div class=\"section4\"><h3>Triggers</h3><p>{0}</p></div>", _table.GetTriggers().Count());

            sb.Append("</div>");

            // columns
            sb.Append("<hr/>");
            sb.Append("<h3>Columns</h3>");

            sb.Append("<div class=\"scrollcontainer\"><table id=\"tColumns\">");

            sb.AppendFormat("<thead><td>{0}</td><td>{1}</td><td>{2}</td></thead>", "Column Name", "DataType", "Nullable");

            Column[] columns = _table.GetColumns();
            // With no columns, a single "(No columns)" row with two empty cells keeps the
            // three-column layout.
            if (columns.Length > 0) {
                for (int i = 0; i < columns.Length; i++) {
                    sb.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>", WebUtility.HtmlEncode(columns[i].Name), WebUtility.HtmlEncode(columns[i].DataTypeFormatted), WebUtility.HtmlEncode(columns[i].NullableFormatted));
                }
            } else {
                sb.AppendFormat("<tr><td>{0}</td><td></td><td></td></tr>", "(No columns)");
            }

            sb.Append("</table></div><p/>");

            // preview
            sb.Append("<hr/>");
            sb.Append("<h3>Data Preview</h3>");

            // Asks for PreviewRows rows, 10 unless changed; the preview's headings come from the
            // returned DataTable, not from the column list above.
            System.Data.DataTable dt = _table.GetData(PreviewRows);

            sb.Append("<div class=\"scrollcontainer\"><table id=\"tData\">");

            sb.Append("<thead>");
            for (int i = 0; i < dt.Columns.Count; i++) {
                sb.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(dt.Columns[i].ColumnName));
            }

            sb.Append("</thead>");

            if (dt.Rows.Count > 0) {
                for (int i = 0; i < dt.Rows.Count; i++) {
                    sb.Append("<tr>");

                    for (int j = 0; j < dt.Columns.Count; j++) {
                        // Each value is turned into text with ToString; a database null gives
                        // DBNull, whose text is empty, so it shows as a blank cell.
                        sb.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(dt.Rows[i][j].ToString()));
                    }

                    sb.Append("</tr>");
                }
            } else {
                // When there are no rows, one message cell spans all Columns.Count columns.
                sb.AppendFormat("<tr><td colspan=\"{0}\">{1}</td></tr>", dt.Columns.Count, "(No rows)");
            }
            sb.Append("</table></div><p/>");

            // definition
            if (ShowObjectDefinition) {
                sb.Append("<hr/>");
                sb.Append("<h3>Definition</h3>");

                // The script is generated only when definitions are shown, and is encoded so that
                // SQL text cannot alter the page markup.
                string definition = _table.Server.DbProvider.ScriptGeneratorFactory.GetScriptGenerator(ScriptType.TableCreate).Generate(new ScriptContext(_table));

                sb.Append("<div id=\"dDef\" class=\"code\">");
                sb.Append(WebUtility.HtmlEncode(definition));
                sb.Append("</div><p/>");
            }

            return sb.ToString();
        }

    }

}
