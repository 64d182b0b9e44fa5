/*
 * Turns the table's current rows into INSERT statements. One format string is built from the
 * column list, with bare numbered slots for numeric columns and quoted slots for the rest. Each
 * fetched row is then formatted into it, nulls as a marker whose surrounding quotes are removed at
 * the end.
 */
using System;
using System.Data;
using System.Text;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	class TableInsertDataScriptGenerator : AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			string strColumns = string.Empty;
			string strValues = string.Empty;
			int cnt = 0;
		
			Column[] colList = context.Selectable.GetColumns();

			var languageProvider = context.Server.DbProvider.LanguageProvider;
			foreach (Column column in colList)
			{
				strColumns += string.Format("{0}, ",column.SafeName);
			
				if (languageProvider.IsNumericDataType(column.DataType))
				{
					// For columns id int and name varchar the values become {0}, '{1}' once the
					// trailing separator is cut.
					strValues += "{" + cnt.ToString () + "}, ";
				}
				else
				{
					strValues += "'{" + cnt.ToString() + "}', ";
				}
				cnt++;
			}
			if (strColumns.Length > 0)
				strColumns = strColumns.Remove(strColumns.Length - 2);
			if (strValues.Length > 0)
				strValues = strValues.Remove(strValues.Length - 2);
		
			string strSQL = string.Format("INSERT INTO {0} ({1}) VALUES ({2});\n",
				context.Selectable.SafeNameWithSchema, strColumns, strValues);

			var builder = new StringBuilder();
			var tbl = context.Server.DbProvider.MetadataProvider.GetData(context.Selectable, context.RowCount);

			if (tbl.Rows.Count > 0)
			{
				foreach (DataRow dr in tbl.Rows)
				{
					object[] items = dr.ItemArray;
					for (int x = 0;x< items.Length;x++)
					{
						// Nulls become the NULL_VALUE marker and strings get quotes doubled, in a
						// copy of the row, since a typed column can't hold the marker.
						if (dr.IsNull(x))
						{
							items[x] = NULL_VALUE;
						}
						else if (items[x] is string)
						{
							items[x] = ((string)items[x]).Replace("'", "''");
						}
					}

					// Values fill slots by position, so the row's item order must match the
					// GetColumns order.
					builder.AppendFormat(strSQL,items);
				}
			}
			else
			{
				builder.AppendFormat("/* Table '{0}' has no rows. */",context.Selectable.Name);
			}
			// A null in a text column was written as the marker inside quotes; this turns each
			// quoted marker back into the bare marker.
			builder.Replace(string.Format("'{0}'",NULL_VALUE),NULL_VALUE);
			return builder.ToString();
		}
	}
}
