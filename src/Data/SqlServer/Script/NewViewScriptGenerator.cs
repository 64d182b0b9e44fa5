/*
 * Builds a CREATE VIEW template in the context's schema whose body selects all columns from a
 * table in the same schema, with both names left as placeholder comments.
 */
using System.Text;
using DbStudio.Data.Common.Script;


namespace DbStudio.Data.SqlServer.Script
{
    class NewViewScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            var builder = new StringBuilder();
            builder.AppendFormat("CREATE VIEW {0}./* Enter view name here */ AS\n", context.Schema.SafeName);
            builder.AppendFormat("SELECT * FROM {0}./* Enter table name here */;", context.Schema.SafeName);
            return builder.ToString();
        }
    }
}
