// Plain stand-in for Microsoft SQL Server (which cannot run here): the catalog it serves, read
// from catalog.xml (login, server version, data types, databases with their objects and rows).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SqlServerStandIn
{
    internal class Column
    {
        public string Name;
        public string Type = "nvarchar";

        /// <summary>
        /// Characters (bytes for binary types) of a sized type; -1 for max.
        /// </summary>
        public int Length;
        public int Precision;
        public int Scale;
        public bool IsNullable = true;
        public bool IsIdentity;
        public bool IsPrimaryKey;

        public Column WithName(string name)
        {
            Column copy = (Column)MemberwiseClone();
            copy.Name = name ?? Name;
            return copy;
        }

        /// <summary>
        /// From "nvarchar(100)", "decimal(10,2)", "int", "varchar(max)".
        /// </summary>
        public static Column Parse(string name, string type)
        {
            Match match = Regex.Match(type, @"^(\w+)(?:\((\w+)(?:,(\d+))?\))?$");
            if (!match.Success)
                throw new FormatException("column type " + type);
            Column column = new Column { Name = name, Type = match.Groups[1].Value.ToLowerInvariant() };
            string first = match.Groups[2].Value;
            string second = match.Groups[3].Value;
            if (column.Type == "decimal" || column.Type == "numeric")
            {
                column.Precision = first == "" ? 18 : int.Parse(first);
                column.Scale = second == "" ? 0 : int.Parse(second);
            }
            else if (first != "")
            {
                column.Length = first.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(first);
            }
            return column;
        }
    }

    internal enum ObjectKind
    {
        Table,
        View,
        Procedure,
        Function
    }

    internal class CatalogObject
    {
        public int Id;
        public ObjectKind Kind;
        public string Schema;
        public string Name;

        /// <summary>
        /// The CREATE text of a view, procedure or function.
        /// </summary>
        public string Definition;
        public List<Column> Columns = new List<Column>();
        public List<object[]> Rows = new List<object[]>();

        /// <summary>
        /// Index names, the primary key's (PK_table) first.
        /// </summary>
        public List<string> Indexes = new List<string>();
        public List<string> Triggers = new List<string>();
    }

    internal class Database
    {
        /// <summary>
        /// The schemas every database has, before the catalog's own.
        /// </summary>
        private const string BuiltInSchemas = "dbo guest INFORMATION_SCHEMA sys db_owner db_accessadmin db_securityadmin db_ddladmin "
            + "db_backupoperator db_datareader db_datawriter db_denydatareader db_denydatawriter";

        public string Name;
        public List<string> Schemas = BuiltInSchemas.Split(' ').ToList();
        public List<CatalogObject> Objects = new List<CatalogObject>();

        /// <summary>
        /// 1 for the first schema, and so on; 0 for an unknown name.
        /// </summary>
        public int SchemaId(string schema)
        {
            // Schema ids here are list positions. That gives dbo 1, guest 2, INFORMATION_SCHEMA 3
            // and sys 4, as SQL Server does. After those it diverges: db_owner gets 5 and the
            // catalog's first own schema 14, while SQL Server numbers the fixed-role schemas from
            // 16384 and user schemas from 5.
            return Schemas.FindIndex(name => name.Equals(schema, StringComparison.OrdinalIgnoreCase)) + 1;
        }
    }

    /// <summary>
    /// A row of sys.types.
    /// </summary>
    internal class SqlType
    {
        public string Name;
        public int SystemTypeId;
        public int UserTypeId;
        public int MaxLength;
        public int Precision;
        public int Scale;
    }

    internal class Catalog
    {
        public string ServerName;
        public string Version;
        public string Created;
        public string User;
        public string Password;
        public string DefaultDatabase;
        public List<SqlType> Types = new List<SqlType>();
        public List<Database> Databases = new List<Database>();

        public Database FindDatabase(string name)
        {
            return Databases.FirstOrDefault(database => database.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public SqlType FindType(string name)
        {
            return Types.FirstOrDefault(type => type.Name == name) ?? new SqlType { Name = name };
        }

        /// <summary>
        /// The version as TDS sends it: major, minor, build (two bytes, high first).
        /// </summary>
        public byte[] VersionBytes()
        {
            int[] parts = Version.Split('.').Select(int.Parse).ToArray();
            return new[] { (byte)parts[0], (byte)parts[1], (byte)(parts[2] >> 8), (byte)parts[2] };
        }

        /// <summary>
        /// Storage length in bytes as sp_help shows it; -1 for max.
        /// </summary>
        public int StorageLength(Column column)
        {
            if (column.Type == "nvarchar" || column.Type == "nchar")
                return column.Length < 0 ? -1 : column.Length * 2;
            if (column.Type.EndsWith("char") || column.Type.EndsWith("binary"))
                return column.Length;
            if (column.Precision == 0)
                return FindType(column.Type).MaxLength;
            if (column.Precision <= 9)
                return 5;
            if (column.Precision <= 19)
                return 9;
            return column.Precision <= 28 ? 13 : 17;
        }

        public int Precision(Column column)
        {
            return column.Precision > 0 ? column.Precision : FindType(column.Type).Precision;
        }

        public int Scale(Column column)
        {
            return column.Precision > 0 ? column.Scale : FindType(column.Type).Scale;
        }

        private static string Attribute(XElement element, string name)
        {
            return (string)element.Attribute(name);
        }

        public static Catalog Load(string path)
        {
            XElement server = XDocument.Load(path).Root;
            XElement login = server.Element("login");
            Catalog catalog = new Catalog
            {
                ServerName = Attribute(server, "name"),
                Version = Attribute(server, "version"),
                Created = Attribute(server, "created"),
                User = Attribute(login, "user"),
                Password = Attribute(login, "password"),
                DefaultDatabase = Attribute(login, "database")
            };
            foreach (string line in server.Element("types").Value.Split('\n'))
            {
                string[] fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length != 6)
                    continue;
                catalog.Types.Add(new SqlType
                {
                    Name = fields[0],
                    SystemTypeId = int.Parse(fields[1]),
                    UserTypeId = int.Parse(fields[2]),
                    MaxLength = int.Parse(fields[3]),
                    Precision = int.Parse(fields[4]),
                    Scale = int.Parse(fields[5])
                });
            }
            foreach (XElement databaseElement in server.Elements("database"))
                catalog.Databases.Add(LoadDatabase(databaseElement));
            if (catalog.FindDatabase(catalog.DefaultDatabase) == null)
                throw new FormatException("the login's database is not in the catalog");
            return catalog;
        }

        private static Database LoadDatabase(XElement element)
        {
            Dictionary<string, ObjectKind> kinds = new Dictionary<string, ObjectKind>
            {
                ["table"] = ObjectKind.Table,
                ["view"] = ObjectKind.View,
                ["procedure"] = ObjectKind.Procedure,
                ["function"] = ObjectKind.Function
            };
            Database database = new Database { Name = Attribute(element, "name") };
            database.Schemas.AddRange(element.Elements("schema").Select(schema => Attribute(schema, "name")));
            foreach (XElement objectElement in element.Elements().Where(e => kinds.ContainsKey(e.Name.LocalName)))
            {
                // Object ids are consecutive (1, 2, 3 …) in the catalog's element order within
                // each database, unlike the large, non-consecutive object_id values SQL Server
                // gives user objects.
                CatalogObject item = new CatalogObject
                {
                    Id = database.Objects.Count + 1,
                    Kind = kinds[objectElement.Name.LocalName],
                    Schema = Attribute(objectElement, "schema") ?? "dbo",
                    Name = Attribute(objectElement, "name")
                };
                if (database.SchemaId(item.Schema) == 0)
                    throw new FormatException($"schema {item.Schema} of {item.Name} is not declared in {database.Name}");
                if (item.Kind != ObjectKind.Table)
                    item.Definition = objectElement.Value.Trim();
                foreach (XElement columnElement in objectElement.Elements("column"))
                {
                    Column column = Column.Parse(Attribute(columnElement, "name"), Attribute(columnElement, "type"));
                    column.IsNullable = Attribute(columnElement, "null") == "1";
                    column.IsIdentity = Attribute(columnElement, "identity") == "1";
                    column.IsPrimaryKey = Attribute(columnElement, "pk") == "1";
                    item.Columns.Add(column);
                }
                foreach (XElement rowElement in objectElement.Elements("row"))
                    item.Rows.Add(item.Columns.Select(column => ParseValue(Attribute(rowElement, column.Name), column)).ToArray());
                if (item.Columns.Any(column => column.IsPrimaryKey))
                    item.Indexes.Add("PK_" + item.Name);
                item.Indexes.AddRange(objectElement.Elements("index").Select(index => Attribute(index, "name")));
                item.Triggers.AddRange(objectElement.Elements("trigger").Select(trigger => Attribute(trigger, "name")));
                database.Objects.Add(item);
            }
            return database;
        }

        /// <summary>
        /// A row attribute as a value: long for integers, bool for bit, decimal for exact numerics,
        /// else text; absent is NULL.
        /// </summary>
        private static object ParseValue(string value, Column column)
        {
            if (value == null)
                return null;
            switch (column.Type)
            {
                case "int":
                case "bigint":
                case "smallint":
                case "tinyint":
                    return long.Parse(value);
                case "bit":
                    return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
                case "decimal":
                case "numeric":
                case "money":
                case "smallmoney":
                    return decimal.Parse(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }
    }
}
