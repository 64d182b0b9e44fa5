/*
 * Turns a server object into a full dashboard page. MakeDashboard asks the virtual
 * GetDashboardBody for HTML, converts newlines to breaks and puts the result into the resource
 * template at the placeholder. Subclasses override only the body and read the options through
 * ShowObjectDefinition and PreviewRows.
 */
using DbStudio.Core;
using DbStudio.Data.Common.Script;
using DbStudio.Properties;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace DbStudio.Data.Common.Dashboard {
    internal class DefaultDashboardMaker : IDashboardMaker {

        protected const string BODY_PLACEHOLDER = "{|BODY|}";

        /// <summary>
        /// Read once and shared by all makers; a template without the placeholder gives a page with
        /// no body.
        /// </summary>
        protected static string HtmlTemplate = Resources.DashboardTemplate;

        private IServerChild _serverChild;

        public DefaultDashboardMaker(IServerChild serverChild) {
            _serverChild = serverChild;
        }

        public bool ShowObjectDefinition {
            get { return DashboardOptions.ShowObjectDefinition; }
        }

        public int PreviewRows {
            get { return DashboardOptions.PreviewRows; }
        }

        public string MakeDashboard() {
            // The work runs on a thread-pool task, but Result blocks the caller until it ends, and
            // an exception inside comes out wrapped in an AggregateException.
            return Task<string>.Factory.StartNew(() => MakeDashboardInternal()).Result;
        }

        private string MakeDashboardInternal() {
            string body = GetDashboardBody();
            // Runs after encoding, so line breaks in a definition script show in the page; any
            // newline in the body markup is replaced as well.
            body = body.Replace("\n", "<br/>");
            return HtmlTemplate.Replace(BODY_PLACEHOLDER, body);
        }

        protected virtual string GetDashboardBody() {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<h2>{0}: {1}</h2><p/>", WebUtility.HtmlEncode(_serverChild.GetType().Name), WebUtility.HtmlEncode(_serverChild.Name));
            return sb.ToString();
        }

    }

}
