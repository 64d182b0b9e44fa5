/*
 * Supplies PostgreSQL language rules to the editor: batch separators, data type classification by
 * name, join-token detection, double-quote handling of identifiers, keyword lookup, and mapping of
 * .NET type names to Npgsql type names. The keyword list is static and shared by every instance.
 * Each construction queries the server's keyword list over the given connection and replaces the
 * shared list, so creating an instance needs a reachable server and throws if the query fails. The
 * type and token checks lower-case their input, so they ignore case but match whole names only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NpgsqlTypes;
using DbStudio.Data.Common;
using DbStudio.TextEditor;

namespace DbStudio.Data.PostgreSql
{
    class PostgreSqlLanguageProvider : ILanguageProvider
    {
        /// <summary>
        /// Used only to read the keyword list during construction.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Shared by all instances and filled in the server's sort order; IsKeyword needs it sorted
        /// for its binary search.
        /// </summary>
        private static List<string> _keywords = new List<string>();

        /// <summary>
        /// Initializes a new instance of <see cref="PostgreSqlLanguageProvider"/>
        /// </summary>
        /// <param name="connectionString">Indicates the current connection string</param>
        public PostgreSqlLanguageProvider(string connectionString)
        {
            _connectionString = connectionString;

            InitializeKeywords();
        }

        #region ILanguageProvider Members

        /// <see cref="IBatchSeparator.BatchSeparator"/>
        public string BatchSeparator
        {
            get { return ";\n"; }
        }

        /// <see cref="IBatchSeparator.BatchSeparatorRegex"/>
        public string BatchSeparatorRegex
        {
            // A semicolon that ends a line, as the separator above does; "a;b" does not match.
            get { return @";\r?\n"; }
        }

        /// <see cref="ILanguageProvider.IsFixedLengthDataType(string)"/>
        public bool IsFixedLengthDataType(string dataType)
        {
            // Matches the exact lower-cased name. For example, BIGINT returns true, while a sized
            // or array form such as char(5) or bigint[] returns false.
            switch (dataType.ToLower())
            {
                case "bit":
                case "bigint":
                case "char":
                case "datetime":
                case "decimal":
                case "float":
                case "image":
                case "int":
                case "integer":
                case "boolean":
                case "double precision":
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

        /// <see cref="ILanguageProvider.IsNumericDataType"/>
        public bool IsNumericDataType(string dataType)
        {
            // Serial types count as numeric here. Lookup is exact, so numeric(10,2) returns false.
            switch (dataType.ToLower())
            {
                case "smallint":
                case "integer":
                case "bigint":
                case "decimal":
                case "numeric":
                case "real":
                case "double precision":
                case "smallserial":
                case "serial":
                case "bigserial":
                    return true;
                default:
                    return false;
            }
        }

        /// <see cref="ILanguageProvider.IsTextDataType(string)"/>
        public bool IsTextDataType(string dataType)
        {
            // Covers only the fixed and varying character types; text returns false.
            switch (dataType.ToLower())
            {
                case "char":
                case "character":
                case "varchar":
                case "character varying":
                    return true;
                default:
                    return false;
            }
        }

        /// <see cref="ILanguageProvider.IsJoinToken(string)"/>
        public bool IsJoinToken(string token)
        {
            token = token.ToLower();
            // Any token containing a dot counts, so a qualified column such as t.id is treated as
            // part of a join, as are the listed comparison operators.
            return (token == "inner" || token == "outer" || token == "left" || token == "right" || token == "full" || token == "join" || token == "on" || token == "=" || token == "!=" || token == "<" || token == ">" || (token.IndexOf(".") >= 0));
        }

        /// <see cref="ILanguageProvider.GetSafeObjectName(string)"/>
        public string GetSafeObjectName(string strObjectName)
        {
            // For example, MySchema.Orders becomes "MySchema"."Orders", while public.orders is all
            // lower case and is returned as is. A name that already holds any double quote is
            // returned untouched apart from trimming.
            strObjectName = strObjectName.Trim();

            if (strObjectName.IndexOf('\"') > -1) //already has "
                return strObjectName;
            if (strObjectName.Equals(strObjectName.ToLower())) //totally lower case object names
                return strObjectName;

            string[] schemaParts = strObjectName.Split('.');

            return "\"" + string.Join("\".\"", schemaParts) + "\"";
        }

        /// <see cref="ILanguageProvider.GetUnSafeObjectName(string)"/>
        public string GetUnSafeObjectName(string strObjectName)
        {
            // Strips one pair of enclosing quotes only, so "Orders" becomes Orders. A name without
            // both outer quotes is returned trimmed but otherwise unchanged.
            strObjectName = strObjectName.Trim();

            if (strObjectName.StartsWith("\"") && strObjectName.EndsWith("\""))
                return strObjectName.Substring(1, strObjectName.Length - 2);

            return strObjectName;
        }


        /// <see cref="ILanguageProvider.IsKeyword(string)"/>
        public bool IsKeyword(string value)
        {
            // Binary search over the shared sorted list; any non-negative index means the
            // lower-cased value was found.
            return _keywords.BinarySearch(value.ToLower()) >= 0;
        }

        /// <see cref="ILanguageProvider.Keywords"/>
        public string[] Keywords
        {
            get
            {
                // Returns a new array, so callers cannot change the shared list through it.
                return _keywords.ToArray();
            }
        }

        /// <see cref="ILanguageProvider.Language"/>
        public EditorLanguage Language
        {
            get { return EditorLanguage.PostgreSql; }
        }

        /// <see cref="ILanguageProvider.DbTypeName"/>
        public string DbTypeName(string type)
        {
            // Maps a .NET full type name to the lower-cased name of an NpgsqlDbType member. For
            // example, System.Int32 gives integer and System.DateTime gives timestamp. Any name
            // not listed, including a short name such as Int32, gives unknown.
            NpgsqlDbType dbType = NpgsqlDbType.Unknown;

            switch (type)
            {
                case "System.String":
                    dbType = NpgsqlDbType.Varchar;
                    break;
                case "System.Int32":
                    dbType = NpgsqlDbType.Integer;
                    break;
                case "System.Array":
                    dbType = NpgsqlDbType.Array;
                    break;
                case "System.Int64":
                    dbType = NpgsqlDbType.Bigint;
                    break;
                case "System.Boolean":
                    dbType = NpgsqlDbType.Boolean;
                    break;
                case "System.Byte[]":
                    dbType = NpgsqlDbType.Bytea;
                    break;
                case "System.DateTime":
                    dbType = NpgsqlDbType.Timestamp;
                    break;
                case "System.Int16":
                    dbType = NpgsqlDbType.Smallint;
                    break;
                case "System.TimeSpan":
                    dbType = NpgsqlDbType.Interval;
                    break;
                case "System.Decimal":
                    dbType = NpgsqlDbType.Numeric;
                    break;
                case "System.Guid":
                    dbType = NpgsqlDbType.Uuid;
                    break;
                case "System.Xml.XmlDocument":
                    dbType = NpgsqlDbType.Xml;
                    break;
                default:
                    dbType = NpgsqlDbType.Unknown;
                    break;
            }
            return dbType.ToString().ToLower();
        }

        #endregion


        private void InitializeKeywords()
        {
            // Sorted on the server so the list is ready for the binary search in IsKeyword.
            string queryText = "select word from pg_get_keywords() order by word;";
            PostgreSqlDataProvider provider = new PostgreSqlDataProvider(_connectionString);
            DataTable keywordTable = provider.ExecuteDataTable(queryText);

            // Cleared only after the query has succeeded, so a failing query leaves the list from
            // an earlier instance in place.
            _keywords.Clear();
            foreach (DataRow dr in keywordTable.Rows)
                _keywords.Add(dr[0].ToString());
        }


    }
}
