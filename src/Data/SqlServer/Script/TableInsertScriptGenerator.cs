/*
 * Builds one INSERT template naming all the table's columns, with empty value slots: nothing for
 * numeric columns and an empty quoted string for the others.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for TableInsertScriptGenerator.
	/// </summary>
	class TableInsertScriptGenerator : AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			string strColumns = string.Empty;
			string strValues = string.Empty;

			foreach (Column column in context.Selectable.GetColumns())
			{
				strColumns += string.Format("{0}, ",column.SafeName);
				if (context.Server.DbProvider.LanguageProvider.IsNumericDataType(column.DataType))
				{
					strValues += ", ";
				}
				else 
				{
					strValues += "'', ";
				}
			}
			// Both lists end with ", ", which is cut; e.g. id int and name varchar give values ",
			// ''". With no columns both stay empty.
			if (strColumns.Length > 0)
				strColumns = strColumns.Remove(strColumns.Length - 2);
			if (strValues.Length > 0)
				strValues = strValues.Remove(strValues.Length - 2);

			return string.Format("INSERT INTO {0}\n\t\t({1})\nVALUES\n\t\t({2});",
				context.Selectable.SafeNameWithSchema, strColumns, strValues);
		}
	}
}
