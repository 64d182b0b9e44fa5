/*
 * Produces a SELECT for the selected table whose select list depends on the context's script type:
 * explicit columns, COUNT(1) or COUNT(*). A positive RowCount adds a LIMIT, so columns a and b
 * with RowCount 100 give "SELECT a, b\nFROM s.t LIMIT 100;".
 */
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class TableSelectScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sbOut= new StringBuilder();
            sbOut.Append("SELECT ");
            switch (context.ScriptType)
            {
                case DbObjectScriptType.Select:
                    Column[] columns = context.Selectable.GetColumns();
                    // A table with an empty column list falls back to *.
                    if (columns.Length != 0)
                    {
                        foreach (Column column in columns)
                        {
                            sbOut.AppendFormat("{0}, ", column.SafeName);
                        }

                        // Cuts the ", " after the last column.
                        sbOut.Remove(sbOut.Length - 2, 2);
                    }
                    else
                    {
                        sbOut.Append("*");
                    }

                    break;
                case DbObjectScriptType.SelectCountBig:
                    sbOut.Append("COUNT(1)");
                    break;
                case DbObjectScriptType.SelectCount:
                    sbOut.Append("COUNT(*)");
                    break;
            }

            sbOut.AppendFormat("\nFROM {0}", context.Selectable.SafeNameWithSchema);
            // Zero or a negative value means no limit.
            if (context.RowCount > 0)
            {
                sbOut.AppendFormat(" LIMIT {0}", context.RowCount);
            }

            sbOut.Append(";");
            return sbOut.ToString();
        }
    }

}
