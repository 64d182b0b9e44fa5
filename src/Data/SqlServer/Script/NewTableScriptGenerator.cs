/*
 * Builds a sample CREATE TABLE template in the context's schema, with a placeholder for the table
 * name, four example columns and primary key, check and unique constraints.
 */
using System.Text;
using DbStudio.Data.Common.Script;


namespace DbStudio.Data.SqlServer.Script
{
    class NewTableScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            var builder = new StringBuilder();
            // AppendFormat adds no line break, so the explicit newline ends the opening line
            // before the AppendLine calls.
            builder.AppendFormat("CREATE TABLE {0}./* Enter table name here */ (\n", context.Schema.SafeName);
            builder.AppendLine("col1 int,");
            builder.AppendLine("col2 varchar(10),");
            builder.AppendLine("col3 datetime,");
            builder.AppendLine("col4 varchar(50) CONSTRAINT col4_no_null NOT NULL,");
            builder.AppendLine("CONSTRAINT constraint1 PRIMARY KEY (col1, col2),");
            builder.AppendLine("CONSTRAINT constraint2 CHECK (col1 >= 0 AND col1 <= 100),");
            // This last item carries no trailing comma, so added items go above it.
            builder.AppendLine("UNIQUE(col2) WITH(fillfactor = 70)");
            builder.AppendLine(");");
            return builder.ToString();
        }
    }
}
