/*
 * Rebuilds a CREATE TABLE statement from the table's column and constraint metadata. The
 * incomplete-script disclaimer comes first and the batch separator last. Columns are written one
 * per line with type and nullability, then constraints by name.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for TableCreateScriptGenerator.
	/// </summary>
	class TableCreateScriptGenerator : AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(IncompleteScriptDisclaimer);
			builder.Append("CREATE TABLE ");
			builder.Append(context.Selectable.SafeNameWithSchema);
			builder.Append("\n(\n");

			Column[] columns = context.Selectable.GetColumns();
			Constraint[] constraints = context.Selectable.GetConstraints();
			// One index runs over both lists so only the last entry overall drops its comma; e.g.
			// 3 columns and 2 constraints give lastIndex 4, so the second constraint is written
			// bare.
			int lastIndex = columns.Length + constraints.Length - 1;
			int index = -1;
			foreach (Column column in columns)
			{
				index++;
				builder.AppendFormat("{0} {1} {2}{3}\n",
					column.SafeName,
					column.DataTypeFormatted,
					column.NullableFormatted,
					index == lastIndex ? "" : ",");
			}

			foreach (Constraint c in constraints)
			{
				index++;
				builder.AppendFormat("{0}{1}\n",c.Name,index == lastIndex ? "" : ","); 
			}
			
			builder.Append(")");
			builder.Append(context.Server.DbProvider.LanguageProvider.BatchSeparator);

			return builder.ToString();
		}
	}
}
