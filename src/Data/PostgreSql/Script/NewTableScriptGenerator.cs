/*
 * Returns a CREATE TABLE template inside the context's schema, with the table name left as a
 * comment and sample columns and constraints showing PostgreSQL syntax for the user to edit. Only
 * the schema's safe name comes from the context.
 */
using DbStudio.Data.Common.Script;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class NewTableScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sbOut = new StringBuilder();
            sbOut.AppendFormat("CREATE TABLE IF NOT EXISTS {0}./* Enter table name here */ (\n", context.Schema.SafeName);
            sbOut.AppendLine("col1 integer,");
            sbOut.AppendLine("col2 varchar(10),");
            sbOut.AppendLine("col3 date,");
            sbOut.AppendLine("col4 varchar(50) CONSTRAINT col4_no_null NOT NULL,");
            sbOut.AppendLine("CONSTRAINT constraint1 PRIMARY KEY (col1, col2),");
            sbOut.AppendLine("CONSTRAINT constraint2 CHECK (col1 >= 0 AND col1 <= 100),");
            sbOut.AppendLine("UNIQUE(col2) WITH(fillfactor = 70)");
            sbOut.AppendLine(");");
            return sbOut.ToString();
        }
    }
}
