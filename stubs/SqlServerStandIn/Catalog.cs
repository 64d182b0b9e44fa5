// Plain stand-in for Microsoft SQL Server (which cannot run here): the catalog it serves, read
// from catalog.xml (login, server version, data types, databases with their objects and rows).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace SqlServerStandIn;

class Col
{
    public string Name, Type = "nvarchar";
    public int Len, Prec, Scale;
    public bool Null = true, Ident, Pk;
    public Col Named(string n) { var c = (Col)MemberwiseClone(); c.Name = n ?? Name; return c; }

    /// <summary>From "nvarchar(100)", "decimal(10,2)", "int", "varchar(max)".</summary>
    public static Col Parse(string name, string type)
    {
        var m = Regex.Match(type, @"^(\w+)(?:\((\w+)(?:,(\d+))?\))?$");
        var c = new Col { Name = name, Type = m.Success ? m.Groups[1].Value.ToLowerInvariant() : throw new FormatException("column type " + type) };
        string a = m.Groups[2].Value, b = m.Groups[3].Value;
        if (c.Type == "decimal" || c.Type == "numeric") { c.Prec = a == "" ? 18 : int.Parse(a); c.Scale = b == "" ? 0 : int.Parse(b); }
        else if (a != "") c.Len = a.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(a);
        return c;
    }
}

class Idx { public int Id; public string Name, Keys; public bool Unique, Pk; }

/// <summary>Kind: U table, V view, P procedure, FN function, TR trigger.</summary>
class Obj
{
    public int Id;
    public string Kind, Schema, Name, Def, Returns;
    public List<Col> Cols = new List<Col>(), Params = new List<Col>();
    public List<object[]> Rows = new List<object[]>();
    public List<Idx> Indexes = new List<Idx>();
    public List<Obj> Triggers = new List<Obj>();
    public Obj Parent;
    public string TypeDesc => Kind == "U" ? "USER_TABLE" : Kind == "V" ? "VIEW" : Kind == "P" ? "SQL_STORED_PROCEDURE" : Kind == "FN" ? "SQL_SCALAR_FUNCTION" : "SQL_TRIGGER";
}

class Db
{
    public int Id; public string Name;
    public List<string> Schemas = new List<string>();
    public List<Obj> Objs = new List<Obj>();
    public IEnumerable<Obj> All => Objs.Concat(Objs.SelectMany(o => o.Triggers));

    const string Fixed = "dbo:1 guest:2 INFORMATION_SCHEMA:3 sys:4 db_owner:16384 db_accessadmin:16385 db_securityadmin:16386 db_ddladmin:16387 " +
        "db_backupoperator:16389 db_datareader:16390 db_datawriter:16391 db_denydatareader:16392 db_denydatawriter:16393";

    /// <summary>The built-in schemas plus the catalog's own (ids from 5).</summary>
    public IEnumerable<(string name, int id)> AllSchemas => Fixed.Split(' ').Select(f => (f.Split(':')[0], int.Parse(f.Split(':')[1])))
        .Concat(Schemas.Select((s, i) => (s, 5 + i))).OrderBy(s => s.Item2);

    public int SchemaId(string s) => AllSchemas.FirstOrDefault(x => x.name.Equals(s, StringComparison.OrdinalIgnoreCase)).id;
}

class SqlType { public string Name; public int SysId, UserId, MaxLen, Prec, Scale; }

class Catalog
{
    public string Server, Version, Level, Edition, Created, User, Password, DefaultDb;
    public int[] VersionParts;
    public List<SqlType> Types = new List<SqlType>();
    public List<Db> Dbs = new List<Db>();

    public Db Db(string name) => Dbs.FirstOrDefault(d => d.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
    public SqlType Type(string name) => Types.FirstOrDefault(t => t.Name == name) ?? new SqlType { Name = name };

    /// <summary>Storage length in bytes as sp_help shows it; -1 for max.</summary>
    public int Bytes(Col c) =>
        c.Type == "nvarchar" || c.Type == "nchar" ? (c.Len < 0 ? -1 : c.Len * 2) :
        c.Type.EndsWith("char") || c.Type.EndsWith("binary") ? c.Len :
        c.Prec > 0 ? (c.Prec <= 9 ? 5 : c.Prec <= 19 ? 9 : c.Prec <= 28 ? 13 : 17) : Type(c.Type).MaxLen;
    public int Prec(Col c) => c.Prec > 0 ? c.Prec : Type(c.Type).Prec;
    public int Scale(Col c) => c.Prec > 0 ? c.Scale : Type(c.Type).Scale;

    static string A(XElement e, string n) => (string)e.Attribute(n);

    public static Catalog Load(string path)
    {
        var x = XDocument.Load(path).Root;
        var l = x.Element("login");
        var c = new Catalog { Server = A(x, "name"), Version = A(x, "version"), Level = A(x, "level"), Edition = A(x, "edition"), Created = A(x, "created"),
                              User = A(l, "user"), Password = A(l, "password"), DefaultDb = A(l, "database") };
        c.VersionParts = c.Version.Split('.').Select(int.Parse).ToArray();
        foreach (var f in x.Element("types").Value.Split('\n').Select(s => s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(f => f.Length == 6))
            c.Types.Add(new SqlType { Name = f[0], SysId = int.Parse(f[1]), UserId = int.Parse(f[2]), MaxLen = int.Parse(f[3]), Prec = int.Parse(f[4]), Scale = int.Parse(f[5]) });
        int oid = 581577110;
        var kinds = new Dictionary<string, string> { ["table"] = "U", ["view"] = "V", ["procedure"] = "P", ["function"] = "FN" };
        foreach (var dx in x.Elements("database"))
        {
            var d = new Db { Name = A(dx, "name"), Id = c.Dbs.Count + 1 };
            c.Dbs.Add(d);
            d.Schemas.AddRange(dx.Elements("schema").Select(s => A(s, "name")));
            foreach (var ox in dx.Elements().Where(e => kinds.ContainsKey(e.Name.LocalName)))
            {
                var o = new Obj { Id = oid += 16, Kind = kinds[ox.Name.LocalName], Schema = A(ox, "schema") ?? "dbo", Name = A(ox, "name"), Returns = A(ox, "returns") };
                if (d.SchemaId(o.Schema) == 0) throw new FormatException($"schema {o.Schema} of {o.Name} is not declared in {d.Name}");
                d.Objs.Add(o);
                o.Def = (o.Kind == "U" ? null : o.Kind == "V" ? ox.Value : (string)ox.Element("text"))?.Trim();
                foreach (var cx in ox.Elements("column"))
                {
                    var col = Col.Parse(A(cx, "name"), A(cx, "type"));
                    col.Null = A(cx, "null") == "1"; col.Ident = A(cx, "identity") == "1"; col.Pk = A(cx, "pk") == "1";
                    o.Cols.Add(col);
                }
                o.Params.AddRange(ox.Elements("param").Select(px => Col.Parse(A(px, "name"), A(px, "type"))));
                o.Rows.AddRange(ox.Elements("row").Select(rx => o.Cols.Select(col => Conv(A(rx, col.Name), col)).ToArray()));
                if (o.Cols.Any(k => k.Pk))
                    o.Indexes.Add(new Idx { Id = 1, Name = "PK_" + o.Name, Keys = string.Join(", ", o.Cols.Where(k => k.Pk).Select(k => k.Name)), Unique = true, Pk = true });
                o.Indexes.AddRange(ox.Elements("index").Select((ix, i) => new Idx { Id = i + 2, Name = A(ix, "name"), Keys = A(ix, "columns"), Unique = A(ix, "unique") == "1" }));
                o.Triggers.AddRange(ox.Elements("trigger").Select(tx => new Obj { Id = oid += 16, Kind = "TR", Schema = o.Schema, Name = A(tx, "name"), Def = tx.Value.Trim(), Parent = o }));
            }
        }
        if (c.Db(c.DefaultDb) == null) throw new FormatException("the login's database is not in the catalog");
        return c;
    }

    /// <summary>A row attribute as a value: long for integers, bool for bit, decimal for exact numerics, else text; absent is NULL.</summary>
    static object Conv(string v, Col c) =>
        v == null ? null :
        c.Type == "int" || c.Type == "bigint" || c.Type == "smallint" || c.Type == "tinyint" ? long.Parse(v) :
        c.Type == "bit" ? v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase) :
        c.Type == "decimal" || c.Type == "numeric" || c.Type.EndsWith("money") ? decimal.Parse(v, CultureInfo.InvariantCulture) : (object)v;
}
