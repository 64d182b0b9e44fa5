/*
 * Builds the HTML body of a server's dashboard page: a heading with the server's name and version,
 * then a section showing how many databases the server has. The server goes to the base class and
 * is also kept here for GetDashboardBody to read.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace DbStudio.Data.Common.Dashboard
{
    internal class ServerDashboardMaker : DefaultDashboardMaker
    {
        private IServer _server;

        public ServerDashboardMaker(IServer server) : base(server)
        {
            _server = server;
        }

        protected override string GetDashboardBody()
        {
            StringBuilder sbOut= new StringBuilder();
            // The server name and version are encoded, as on the other pages.
            sbOut.AppendFormat("<h2>Server: {0}</h2><p/>", WebUtility.HtmlEncode(_server.Name));
            sbOut.AppendFormat("<h3>Version: {0}</h3><p/>", WebUtility.HtmlEncode(_server.Version));
            sbOut.Append("<hr/>");
            sbOut.Append("<div class=\"sections\">");
            // The count is an integer, so it needs no encoding like the text fields above.
            sbOut.AppendFormat("<div class=\"section1\"><h3>Databases</h3><p>{0}</p></div>",  _server.GetDatabases(false).Length);
            sbOut.Append("</div>");
            sbOut.Append("<hr/>");

            return sbOut.ToString();
        }
    }
}
