/*
 * Produces a function's CREATE script by asking PostgreSQL for pg_get_functiondef of the
 * function's oid over the database's connection.
 */
using DbStudio.Data.Common.Script;
using System.Data;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class FunctionCreateScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sbOut= new StringBuilder();
            string sql = string.Format("select pg_get_functiondef(oid) from pg_proc where oid = {0}", context.Function.Oid);
            PostgreSqlDataProvider dataProvider = new PostgreSqlDataProvider(context.Database.ConnectionString);
            using (IDataReader reader = dataProvider.ExecuteReader(sql))
            {
                // Only the first row is read; if no function has that oid, the script is empty.
                if (reader.Read())
                {
                    sbOut.Append(reader[0].ToString());
                }
            }

            return sbOut.ToString();
        }

    }
}
