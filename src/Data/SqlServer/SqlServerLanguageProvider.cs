/*
 * Supplies SQL Server dialect rules: the batch separator and a pattern to find it, data type
 * classification, join token detection, bracket quoting and unquoting of object names, keyword
 * lookup and a mapping from .NET type names to SqlDbType names. Keywords live in one static list
 * shared by all instances, filled and sorted once by the static constructor. Type and keyword
 * checks lower-case their input first, so a null argument throws.
 */
using System;
using System.Collections.Generic;
using DbStudio.TextEditor;
using DbStudio.Data.Common;
using System.Data;

namespace DbStudio.Data.SqlServer
{
	internal class SqlServerLanguageProvider : ILanguageProvider
	{
		string _connectionString;

		public SqlServerLanguageProvider(string connectionString)
		{
			_connectionString = connectionString;
		}

		// The keyword list is fixed, so it is filled once for all instances, before first use.
		static SqlServerLanguageProvider()
		{
			InitializeKeywords();
		}

		#region ILanguageProvider Members

		public string BatchSeparator
		{
			get
			{
				// The newlines around GO put it on a line of its own when appended straight after
				// a statement, so BatchSeparatorRegex matches it.
				return "\nGO\n";
			}
		}

		public string BatchSeparatorRegex
		{
			get
			{
				// GO counts only on a line of its own, in any case, so GO inside a name such as GOTO
				// or within a line of text or comment does not match.
				return @"(?im)^[ \t]*GO\s*$";
			}
		}

		public bool IsFixedLengthDataType(string dataType)
		{
			// Only bare names match; a sized form such as char(10), and unlisted types such as
			// varchar, return false.
			switch (dataType.ToLower())
			{
				case "bigint":
				case "bit":
				case "char":
				case "date":
				case "datetime":
				case "decimal":
				case "float":
				case "image":
				case "int":
				case "money":
				case "numeric":
				case "real":
				case "smalldatetime":
				case "smallint":
				case "smallmoney":
				case "timestamp":
				case "tinyint":
				case "uniqueidentifier":
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Only names listed here count as numeric; insert scripts quote the others.
		/// </summary>
		public bool IsNumericDataType(string dataType)
		{
			// Matching ignores case, e.g. INT and Int both return true; a sized name such as
			// decimal(10,2) does not match.
			switch (dataType.ToLower())
			{
				case "tinyint":
				case "smallint":
				case "int":
				case "integer":
				case "bigint":
				case "decimal":
				case "numeric":
				case "real":
				case "double precision":
				case "float":
				case "money":
				case "smallserial":
				case "serial":
				case "bigserial":
					return true;
				default:
					return false;
			}
		}

		public bool IsTextDataType(string dataType)
		{
			// Only char and varchar count; nchar, nvarchar and text return false.
			switch (dataType.ToLower())
			{
				case "char":
				case "varchar":
					return true;
				default:
					break;
			}
			return false;
		}

		public bool IsJoinToken(string token)
		{
			// Besides join words and comparison operators, any token containing a dot counts, so a
			// qualified name such as t.id is a join token.
			token = token.ToLower();
			return token == "inner"
				|| token == "outer"
				|| token == "left"
				|| token == "right"
				|| token == "full"
				|| token == "join"
				|| token == "on"
				|| token == "="
				|| token == "!="
				|| token == "<"
				|| token == ">"
				|| token.IndexOf(".") >= 0
				;
		}

		public string GetSafeObjectName(string strObjectName)
		{
			// Input with any '[' is returned trimmed but otherwise as it is, so dbo.[Orders] is
			// not quoted further; otherwise each dotted part is bracketed, e.g. dbo.Orders gives
			// [dbo].[Orders].
			strObjectName = strObjectName.Trim();
			if (strObjectName.IndexOf('[') > -1)
				return strObjectName;

			var splits = strObjectName.Split('.');
			return "[" + string.Join("].[", splits) + "]";
		}

		/// <summary>
		/// The outer pair and the pairs around each dot are stripped: "[dbo].[Orders]" becomes
		/// "dbo.Orders".
		/// </summary>
		public string GetUnSafeObjectName(string strObjectName)
		{
			strObjectName = strObjectName.Trim();
			// A name quoted only in part, such as dbo.[Orders], does not start with a bracket and
			// is returned just trimmed.
			if (strObjectName.StartsWith("[") && strObjectName.EndsWith("]"))
				return strObjectName.Substring(1, strObjectName.Length - 2).Replace("].[", ".");

			return strObjectName;
		}

		public bool IsKeyword(string value)
		{
			// Binary search needs the sorted list; Sort and BinarySearch both use the default
			// string comparer, so their orders agree, and the stored words are all lower case like
			// the lookup.
			return _keywords.BinarySearch(value.ToLower()) >= 0;			
		}

		/// <summary>
		/// Static and shared by all instances; the static constructor fills it once.
		/// </summary>
		static List<string> _keywords = new List<string>();
		public string[] Keywords
		{
			get
			{
				// A new array is returned each time, so callers can't reorder the shared sorted
				// list.
				return _keywords.ToArray();
			}
		}

		public EditorLanguage Language
		{
			get { return EditorLanguage.SqlServer; }
		}

		/// <summary>
		/// Matches a .NET full type name exactly and case-sensitively, e.g. System.Int64 gives
		/// BigInt; any other name, such as System.Double, falls back to VarChar.
		/// </summary>
		public string DbTypeName(string type)
		{
			SqlDbType dbType = SqlDbType.VarChar;
			switch (type)
			{
				case "System.String":
					dbType = SqlDbType.VarChar;
					break;
				case "System.Int32":
					dbType = SqlDbType.Int;
					break;
				case "System.Int64":
					dbType = SqlDbType.BigInt;
					break;
				case "System.Boolean":
					dbType = SqlDbType.Bit;
					break;
				case "System.Byte[]":
					dbType = SqlDbType.Image;
					break;
				case "System.DateTime":
					dbType = SqlDbType.DateTime;
					break;
				case "System.Int16":
					dbType = SqlDbType.SmallInt;
					break;
				case "System.Decimal":
					dbType = SqlDbType.Decimal;
					break;
				case "System.Guid":
					dbType = SqlDbType.UniqueIdentifier;
					break;
				case "System.Xml.XmlDocument":
					dbType = SqlDbType.Xml;
					break;
				default:
					dbType = SqlDbType.VarChar;
					break;
			}

			// Enum ToString gives the member name, e.g. UniqueIdentifier or Xml.
			return dbType.ToString();
		}

		#endregion

		#region Private Methods
		private static void InitializeKeywords()
		{
			// Transact-SQL reserved keywords
			_keywords.AddRange(new string[]{    "add", "all", "replace", "and", "any", "as", "asc", "begin", "between", "break", "cascade", "case",
												"check", "close", "clustered", "coalesce", "collate", "column", "commit", "compute", "constraint",
												"continue", "convert", "create", "cursor", "database", "deallocate", "declare", "default", "delete",
												"desc", "drop", "else", "end", "except", "exec", "execute", "exists", "exit", "fetch", "for",
												"foreign", "from", "full", "goto", "group", "having", "if", "in", "inner", "insert", "intersect",
												"is", "left", "like", "nocheck", "nonclustered", "not", "null", "nullif", "of", "off", "on", "open",
												"or", "order", "percent", "primary", "print", "public", "raiserror", "references", "return", "right",
												"rollback", "select", "set", "some", "then", "to", "top", "tran", "transaction", "trigger", "truncate",
												"union", "unique", "update", "use", "user", "values", "where", "while", "with", 
												"authorization", "backup", "browse", "bulk", "checkpoint", "contains", "containstable", "cross",
												"current", "current_date", "current_time", "current_timestamp", "current_user", "dbcc", "deny", "disk",
												"distributed", "double", "dummy", "dump", "errlvl", "escape", "file", "fillfactor", "freetext", "freetexttable",
												"grant", "holdlock", "identitycol", "kill", "lineno", "load", "national", "offsets", "opendatasource", "openquery",
												"openrowset", "openxml", "option", "over", "plan", "precision", "read", "readtext", "reconfigure", "replication",
												"restore", "restrict", "revoke", "rowguidcol", "rule", "save", "schema", "session_user", "setuser", "shutdown",
												"statistics", "system_user", "textsize", "tsequal", "updatetext", "varying", "waitfor", "writetext"});
			// The list above is not in alphabetical order, e.g. replace comes third, so this sort
			// is what lets IsKeyword search it.
			_keywords.Sort();
		}
		#endregion
	}
}
