/*
 * Builds the HTML body of a schema's dashboard: an encoded title, count blocks for tables, views,
 * procedures and functions, and the encoded creation script if that option is on. The provider's
 * feature list decides which counts appear, so a schema of a database with fewer features gets a
 * shorter section row.
 */
using DbStudio.Data.Common.Script;
using System.Linq;
using System.Net;
using System.Text;

namespace DbStudio.Data.Common.Dashboard {

    internal class SchemaDashboardMaker : DefaultDashboardMaker {

        private Schema _schema;

        public SchemaDashboardMaker(Schema schema) : base(schema) {
            _schema = schema;
        }

        protected override string GetDashboardBody() {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<h2>Schema: {0}</h2><p/>", WebUtility.HtmlEncode(_schema.Name));

            // sections
            sb.Append("<div class=\"sections\">");

            // Fetched once and reused for all four checks below.
            IDbFeatureProvider featureProvider = _schema.Server.DbProvider.DbFeatureProvider;

            // Each block is added only for a supported object kind, so its class names can skip
            // numbers: with views unsupported the blocks are section1, section3 and section4.
            if (featureProvider.IsFeatureSupported(DbFeature.Table)) {
                sb.AppendFormat("<div class=\"section1\"><h3>Tables</h3><p>{0}</p></div>", _schema.Tables.Count());
            }

            if (featureProvider.IsFeatureSupported(DbFeature.View)) {
                sb.AppendFormat("<div class=\"section2\"><h3>Views</h3><p>{0}</p></div>", _schema.Views.Count());
            }

            if (featureProvider.IsFeatureSupported(DbFeature.StoredProcedure)) {
                sb.AppendFormat("<div class=\"section3\"><h3>Procedures</h3><p>{0}</p></div>", _schema.Procedures.Count());
            }

            if (featureProvider.IsFeatureSupported(DbFeature.Function)) {
                sb.AppendFormat("<div class=\"section4\"><h3>Functions</h3><p>{0}</p></div>", _schema.Functions.Count());
            }

            sb.Append("</div>");

            // definition
            if (ShowObjectDefinition) {
                sb.Append("<hr/>");
                sb.Append("<h3>Definition</h3>");

                // The script is generated only when definitions are shown, and is encoded so that
                // SQL text cannot alter the page markup.
                string definition = _schema.Server.DbProvider.ScriptGeneratorFactory.GetScriptGenerator(ScriptType.SchemaCreate).Generate(new ScriptContext(_schema));

                sb.Append("<div id=\"dDef\" class=\"code\">");
                sb.Append(WebUtility.HtmlEncode(definition));
                sb.Append("</div><p/>");
            }

            return sb.ToString();
        }

    }

}
