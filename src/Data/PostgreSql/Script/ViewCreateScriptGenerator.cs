/*
 * Rebuilds a view's CREATE OR REPLACE script from the definition PostgreSQL stores in pg_views.
 * The view is looked up by view and schema name over its database's connection.
 */
using DbStudio.Data.Common.Script;
using System.Data;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class ViewCreateScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sbOut= new StringBuilder();
            // Quotes are doubled so names containing ' stay inside the literals; a null name is
            // matched as empty text.
            string sql = string.Format("select definition from pg_views where viewname = '{0}' AND schemaname='{1}';",
                    (context.Selectable.Name ?? string.Empty).Replace("'", "''"),
                    (context.Selectable.Schema.Name ?? string.Empty).Replace("'", "''"));

            PostgreSqlDataProvider dataProvider = new PostgreSqlDataProvider(context.Selectable.Database.ConnectionString);
            using (IDataReader reader = dataProvider.ExecuteReader(sql))
            {
                if (reader.Read())
                {
                    sbOut.Append(reader[0].ToString());
                }
            }

            // The header is added even when no definition row was found.
            sbOut.Insert(0, string.Format("CREATE OR REPLACE VIEW {0} AS \n", context.Selectable.SafeNameWithSchema));
            return sbOut.ToString();
        }
    }
   
}
