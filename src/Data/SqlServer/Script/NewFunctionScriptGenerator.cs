/*
 * Produces a sample new-function script in the context's schema, picking a scalar or a
 * table-returning body by the requested script type.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class NewFunctionScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            var builder = new StringBuilder();
            // Any other script type matches no case and yields an empty string.
            switch (context.ScriptType)
            {
                case DbObjectScriptType.SimpleScalarFunction:
                    // Only the schema name is filled in; the function name, parameters and body
                    // are fixed sample text.
                    builder.AppendFormat(@"CREATE OR REPLACE FUNCTION {0}.increment(i integer) RETURNS integer AS 
BEGIN
    RETURN i + 1;
END;", context.Schema.SafeName);
                    break;
                case DbObjectScriptType.SimpleTableFunction:
                    builder.AppendFormat(@"CREATE OR REPLACE FUNCTION {0}.get_table (p_pattern VARCHAR) 
RETURNS TABLE (
 col1 VARCHAR,
 col2 INT
) 
AS 
BEGIN
 RETURN QUERY 
 SELECT col1, col2 FROM table1
 WHERE title ILIKE p_pattern ;
END;", context.Schema.SafeName);
                    break;
            }
            return builder.ToString();
        }
    }
}
