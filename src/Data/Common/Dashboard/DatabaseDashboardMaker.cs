/*
 * Builds the HTML body of a database's dashboard: an encoded title, a section with the schema
 * count and, if the option is on, the encoded creation script.
 */
using DbStudio.Data.Common.Script;
using System.Net;
using System.Text;

namespace DbStudio.Data.Common.Dashboard {

    internal class DatabaseDashboardMaker : DefaultDashboardMaker {

        private IDatabase _database;

        public DatabaseDashboardMaker(IDatabase database) : base(database) {
            _database = database;
        }

        protected override string GetDashboardBody() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<h2>Database: {0}</h2><p/>", WebUtility.HtmlEncode(_database.Name));

            // sections
            sb.Append("<div class=\"sections\">");

            // The schema count is the length of the array that GetSchemas(false) returns.
            sb.AppendFormat("<div class=\"section1\"><h3>Schemas</h3><p>{0}</p></div>", _database.GetSchemas(false).Length);

            sb.Append("</div>");
            sb.Append("<hr/>");

            // definition
            if (ShowObjectDefinition) {
                sb.Append("<hr/>");
                sb.Append("<h3>Definition</h3>");

                // The script is generated only when definitions are shown. It is HTML-encoded so
                // that characters such as < or & in SQL cannot alter the page markup.
                string definition = _database.Server.DbProvider.ScriptGeneratorFactory.GetScriptGenerator(ScriptType.DatabaseCreate).Generate(new ScriptContext(_database));

                sb.Append("<div id=\"dDef\" class=\"code\">");
                sb.Append(WebUtility.HtmlEncode(definition));
                sb.Append("</div><p/>");
            }
            
            return sb.ToString();
        }

    }

}
