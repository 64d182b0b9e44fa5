/*
 * Builds a SELECT on the context's table whose select list depends on the script type: the named
 * columns, COUNT(1) or COUNT(*), with an optional TOP limit.
 */
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for TableSelectScriptGenerator.
	/// </summary>
	class TableSelectScriptGenerator : AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("SELECT ");
			// A RowCount of zero or less adds no TOP.
			if (context.RowCount > 0)
			{
				builder.AppendFormat("TOP {0} ", context.RowCount);
			}

			switch (context.ScriptType)
			{
				case DbObjectScriptType.Select:
					Column[] columns = context.Selectable.GetColumns();

					if (columns.Length > 0)
					{
						foreach (Column col in columns)
						{
							builder.AppendFormat("{0}, ", col.SafeName);
						}
						// Cuts the trailing ", ", e.g. "[a], [b], " becomes "[a], [b]"; a table
						// without column metadata gets * instead.
						builder.Remove(builder.Length - 2, 2);
					}
					else
					{
						builder.Append("*");
					}
					break;
				case DbObjectScriptType.SelectCountBig:
					builder.Append("COUNT(1)");
					break;
				case DbObjectScriptType.SelectCount:
					builder.Append("COUNT(*)");
					break;
			}
			builder.AppendFormat("\nFROM {0}",context.Selectable.SafeNameWithSchema);

			builder.Append(";");
			return builder.ToString();
		}
	}
}
