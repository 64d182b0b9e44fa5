// Plain stand-in for Microsoft SQL Server (which cannot run here): runs the parsed statements
// against the catalog (user tables and views, sys.* and INFORMATION_SCHEMA views, sp_help,
// sp_helptext) and writes COLMETADATA/ROW/DONE, INFO and ERROR tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

class Rel { public List<Col> Cols = new List<Col>(); public List<object[]> Rows = new List<object[]>(); }
class Q { public Db Db; public List<(string alias, Rel rel)> S = new List<(string, Rel)>(); }

class Engine
{
    const string Coll = "SQL_Latin1_General_CP1_CI_AS";
    readonly Catalog cat; readonly int spid;
    public string Db, LoginDb;
    public Engine(Catalog c, int id) { cat = c; spid = id; }
    Db CurDb => cat.Db(Db);

    /// <summary>A batch: all statements are parsed first (a syntax error runs none), then run in order.</summary>
    public void Run(string sql, W w)
    {
        List<Stmt> stmts;
        try { stmts = Lexer.Split(Lexer.Lex(sql)).Select((ts, n) => new Parser(ts).Statement(n == 0)).ToList(); }
        catch (SqlError e) { Err(w, e); return; }
        foreach (var st in stmts)
            try { Do(st, w); }
            catch (SqlError e) { Err(w, e); if (e.Abort) return; }
    }

    void Err(W w, SqlError e) { w.Msg(0xAA, e.Num, e.Cls, e.Message, cat.Server); w.Done(2, -1); }

    void Do(Stmt st, W w)
    {
        var q = new Q { Db = CurDb };
        switch (st.Verb)
        {
            case "SELECT": Write(w, Select(st.Sel, CurDb)); break;
            case "PRINT": w.Msg(0xAB, 0, 0, Str(Eval(st.Arg, q, null)) ?? "", cat.Server); break;
            case "SET": w.Done(0, -1); break;
            case "EXEC": Exec(st.Name, st.Args.Select(a => Str(Eval(a, q, null))).ToList(), w); break;
            case "USE":
                var d = cat.Db(st.Name[0]) ?? throw new SqlError(911, 16, $"Database '{st.Name[0]}' does not exist. Make sure that the name is entered correctly.", true);
                w.Env(1, d.Name, Db); Db = d.Name;
                w.Msg(0xAB, 5701, 0, $"Changed database context to '{d.Name}'.", cat.Server);
                w.Done(0, -1); break;
            default: throw new SqlError(50000, 16, $"The SQL Server stand-in does not run {st.Verb} statements: its catalog is read-only.", true);
        }
    }

    // ---- SELECT ----

    Rel Select(Sel s, Db db)
    {
        var q = new Q { Db = db };
        foreach (var f in s.From) q.S.Add((f.Alias ?? f.Name.Last(), Resolve(f.Name, db)));
        var envs = new List<object[][]> { new object[q.S.Count][] };   // one row per source: the joined rows
        for (int k = 0; k < q.S.Count; k++)
            envs = envs.SelectMany(e => q.S[k].rel.Rows.Select(row => { var n = (object[][])e.Clone(); n[k] = row; return n; }))
                       .Where(n => s.From[k].On == null || Test(s.From[k].On, q, n)).ToList();
        if (s.Where != null) envs = envs.Where(e => Test(s.Where, q, e)).ToList();

        var items = new List<(Expr e, string name)>();
        foreach (var it in s.Items)
        {
            if (it.e != null) { items.Add((it.e, it.alias)); continue; }
            var srcs = Enumerable.Range(0, q.S.Count).Where(k => it.star == "" || Same(it.star, q.S[k].alias)).ToList();
            if (srcs.Count == 0) throw it.star == "" ? new SqlError(263, 16, "Must specify table to select from.", true)
                                                   : new SqlError(4104, 16, $"The multi-part identifier \"{it.star}\" could not be bound.", true);
            foreach (int k in srcs)
                items.AddRange(q.S[k].rel.Cols.Select((c, j) => ((Expr)new ColRef { P = new List<string> { c.Name }, Src = k, Idx = j }, (string)null)));
        }
        var r = new Rel { Cols = items.Select(it => Meta(it.e, q).Named(it.name)).ToList() };
        if (items.Any(it => IsCount(it.e)))
        {
            if (items.Select(it => it.e).OfType<ColRef>().FirstOrDefault() is ColRef bad)
                throw new SqlError(8120, 16, $"Column '{string.Join(".", bad.P)}' is invalid in the select list because it is not contained in either an aggregate function or the GROUP BY clause.", true);
            r.Rows.Add(items.Select(it => it.e is Fn f && IsCount(f) ? f.Star ? envs.Count : envs.Count(e => Eval(f.Args[0], q, e) != null) : Eval(it.e, q, null)).ToArray());
        }
        else
        {
            if (s.Order.Count > 0)
            {
                var keys = s.Order.Select(o => (e: OrderKey(o.e, s, items), o.desc)).ToList();
                envs = envs.OrderBy(e => e, Comparer<object[][]>.Create((a, b) =>
                    keys.Select(k => Cmp(Eval(k.e, q, a), Eval(k.e, q, b), true).Value * (k.desc ? -1 : 1)).FirstOrDefault(c => c != 0))).ToList();
            }
            r.Rows = envs.Select(e => items.Select(it => Eval(it.e, q, e)).ToArray()).ToList();
        }
        if (s.Top >= 0) r.Rows = r.Rows.Take((int)Math.Min(s.Top, int.MaxValue)).ToList();
        return r;
    }

    /// <summary>ORDER BY may name a select-list alias or give a position.</summary>
    static Expr OrderKey(Expr e, Sel s, List<(Expr e, string name)> items) =>
        e is Lit { V: long n } && n >= 1 && n <= items.Count ? items[(int)n - 1].e :
        e is ColRef c && c.P.Count == 1 && s.Items.FirstOrDefault(it => it.alias != null && Same(it.alias, c.P[0])).e is Expr a ? a : e;

    static bool IsCount(Expr e) => e is Fn f && (f.Name == "COUNT" || f.Name == "COUNT_BIG");

    Rel Resolve(List<string> n, Db db)
    {
        var bad = new SqlError(208, 16, $"Invalid object name '{string.Join(".", n)}'.", true);
        if (n.Count > 3) throw new SqlError(7202, 16, $"Could not find server '{n[0]}' in sys.servers.", true);
        if (n.Count == 3) db = cat.Db(n[0]) ?? throw bad;
        string sch = n.Count > 1 && n[n.Count - 2] != "" ? n[n.Count - 2] : "dbo";
        if (SysView(db, sch, n.Last()) is Rel sys) return sys;
        var o = Find(db, sch, n.Last(), "U", "V") ?? throw bad;
        return o.Kind == "U" ? new Rel { Cols = o.Cols, Rows = o.Rows } : ViewRel(o, db);
    }

    static Obj Find(Db d, string sch, string name, params string[] kinds) =>
        d.All.FirstOrDefault(o => kinds.Contains(o.Kind) && Same(o.Schema, sch) && Same(o.Name, name));

    /// <summary>A view's columns and rows come from running the SELECT of its definition.</summary>
    Rel ViewRel(Obj v, Db db)
    {
        var m = Regex.Match(v.Def, @"^\s*CREATE\s+VIEW\s+\S+\s+AS\s+(.*?);?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        var stmts = m.Success ? Lexer.Split(Lexer.Lex(m.Groups[1].Value)) : null;
        if (stmts?.Count != 1) throw new SqlError(4413, 16, $"Could not use view or function '{v.Schema}.{v.Name}' because of binding errors.", true);
        return Select(new Parser(stmts[0]).Select(), db);
    }

    static object[] Row(params object[] v) => v.Select(x => x is int i ? (long)i : x).ToArray();

    /// <summary>A result from "name,id:i,flag:b" (nvarchar unless :i int or :b bit) and rows.</summary>
    static Rel R(string spec, IEnumerable<object[]> rows) => new Rel
    {
        Rows = rows.ToList(),
        Cols = spec.Split(',').Select(f => f.Split(':')).Select(p => new Col { Name = p[0], Type = p.Length == 1 ? "nvarchar" : p[1] == "i" ? "int" : "bit" }).ToList()
    };

    /// <summary>The sys.* and INFORMATION_SCHEMA views of a database, computed from the catalog.</summary>
    Rel SysView(Db d, string sch, string name)
    {
        IEnumerable<Obj> Of(params string[] kinds) => d.All.Where(o => kinds.Contains(o.Kind));
        Rel Objects(params string[] kinds) => R("name,object_id:i,schema_id:i,parent_object_id:i,type,type_desc",
            Of(kinds).Select(o => Row(o.Name, o.Id, d.SchemaId(o.Schema), o.Parent?.Id ?? 0, o.Kind, o.TypeDesc)));
        switch ((sch + "." + name).ToLowerInvariant())
        {
            case "dbo.sysdatabases": case "sys.sysdatabases": return R("name,dbid:i", cat.Dbs.Select(x => Row(x.Name, x.Id)));
            case "sys.databases": return R("name,database_id:i,collation_name", cat.Dbs.Select(x => Row(x.Name, x.Id, Coll)));
            case "sys.schemas": return R("name,schema_id:i,principal_id:i", d.AllSchemas.Select(s => Row(s.name, s.id, s.id >= 5 && s.id < 16384 ? 1 : s.id)));
            case "sys.objects": return Objects("U", "V", "P", "FN", "TR");
            case "sys.tables": return Objects("U");
            case "sys.views": return Objects("V");
            case "sys.procedures": return Objects("P");
            case "sys.triggers": return R("name,object_id:i,parent_class:i,parent_id:i,type,is_disabled:b", Of("TR").Select(o => Row(o.Name, o.Id, 1, o.Parent.Id, "TR", false)));
            case "sys.indexes":   // a table without a clustered index is a heap: index 0 with no name
                return R("object_id:i,name,index_id:i,type:i,type_desc,is_unique:b,is_primary_key:b", Of("U").SelectMany(o =>
                    (o.Indexes.Any(x => x.Pk) ? new object[0][] : new[] { Row(o.Id, null, 0, 0, "HEAP", false, false) })
                    .Concat(o.Indexes.Select(x => Row(o.Id, x.Name, x.Id, x.Pk ? 1 : 2, x.Pk ? "CLUSTERED" : "NONCLUSTERED", x.Unique, x.Pk)))));
            case "sys.types":
                return R("name,system_type_id:i,user_type_id:i,schema_id:i,max_length:i,precision:i,scale:i,collation_name,is_nullable:b,is_user_defined:b",
                    cat.Types.Select(t => Row(t.Name, t.SysId, t.UserId, 4, t.MaxLen, t.Prec, t.Scale, IsText(t.Name) ? Coll : null, true, false)));
            case "information_schema.tables":
                return R("TABLE_CATALOG,TABLE_SCHEMA,TABLE_NAME,TABLE_TYPE", Of("U", "V").Select(o => Row(d.Name, o.Schema, o.Name, o.Kind == "U" ? "BASE TABLE" : "VIEW")));
            case "information_schema.views":
                return R("TABLE_CATALOG,TABLE_SCHEMA,TABLE_NAME,VIEW_DEFINITION", Of("V").Select(o => Row(d.Name, o.Schema, o.Name, o.Def)));
            case "information_schema.routines":
                return R("SPECIFIC_CATALOG,SPECIFIC_SCHEMA,SPECIFIC_NAME,ROUTINE_CATALOG,ROUTINE_SCHEMA,ROUTINE_NAME,ROUTINE_TYPE,DATA_TYPE,ROUTINE_DEFINITION",
                    Of("P", "FN").Select(o => Row(d.Name, o.Schema, o.Name, d.Name, o.Schema, o.Name, o.Kind == "P" ? "PROCEDURE" : "FUNCTION",
                        o.Returns == null ? null : Col.Parse("", o.Returns).Type, o.Def)));
        }
        return null;
    }

    static bool IsText(string type) => type.EndsWith("char") || type.EndsWith("text") || type == "sysname";

    // ---- expressions ----

    void Bind(ColRef c, Q q)
    {
        if (c.Src >= 0) return;
        string col = c.P.Last(), qual = c.P.Count > 1 ? c.P[c.P.Count - 2] : null;
        var hits = Enumerable.Range(0, q.S.Count).Where(k => qual == null || Same(qual, q.S[k].alias))
            .SelectMany(k => q.S[k].rel.Cols.Select((x, j) => (k, j, x.Name))).Where(h => Same(h.Name, col)).ToList();
        if (hits.Count == 0)
            throw qual != null && !q.S.Any(s => Same(qual, s.alias))
                ? new SqlError(4104, 16, $"The multi-part identifier \"{string.Join(".", c.P)}\" could not be bound.", true)
                : new SqlError(207, 16, $"Invalid column name '{col}'.", true);
        if (hits.Count > 1) throw new SqlError(209, 16, $"Ambiguous column name '{col}'.", true);
        (c.Src, c.Idx) = (hits[0].k, hits[0].j);
    }

    Col Meta(Expr e, Q q)
    {
        if (e is ColRef c) { Bind(c, q); return q.S[c.Src].rel.Cols[c.Idx]; }
        var v = (e as Lit)?.V;
        string name = (e as Fn)?.Name;
        return new Col { Name = "", Type = name == "COUNT_BIG" ? "bigint" : e is Lit && (v == null || v is long) || name is "COUNT" or "HAS_DBACCESS" or "@@SPID" ? "int" : "nvarchar" };
    }

    object Eval(Expr e, Q q, object[][] env)
    {
        if (e is Lit l) return l.V;
        if (e is ColRef c) { Bind(c, q); return env?[c.Src]?[c.Idx]; }
        var f = (Fn)e;
        string a = f.Args.Count > 0 ? Str(Eval(f.Args[0], q, env)) : null;
        switch (f.Name)
        {
            case "SERVERPROPERTY": return Prop((a ?? "").ToLowerInvariant());
            case "DB_NAME": return f.Args.Count == 0 ? q.Db.Name : cat.Dbs.FirstOrDefault(d => d.Id.ToString() == a)?.Name;
            case "HAS_DBACCESS": return cat.Db(a ?? "") != null ? 1L : null;
            case "@@VERSION": return $"Microsoft SQL Server stand-in {cat.Version} ({cat.Level}) - {cat.Edition}";
            case "@@SERVERNAME": return cat.Server;
            case "@@SPID": return (long)spid;
        }
        if (IsCount(f)) throw new SqlError(147, 15, "An aggregate may not appear in the WHERE clause.", true);
        throw new SqlError(195, 15, $"'{f.Name.ToLowerInvariant()}' is not a recognized built-in function name.", true);
    }

    string Prop(string p) => p switch
    {
        "productversion" => cat.Version,
        "productmajorversion" => cat.VersionParts[0].ToString(),
        "productlevel" => cat.Level,
        "edition" => cat.Edition,
        "servername" or "machinename" => cat.Server,
        "collation" => Coll,
        "engineedition" => "3",
        _ => null
    };

    bool Test(List<List<Pred>> or, Q q, object[][] env) => or.Any(and => and.All(p => Test(p, q, env)));

    bool Test(Pred p, Q q, object[][] env)
    {
        var a = Eval(p.A, q, env);
        if (p.Op == "NULL") return (a == null) != p.Not;
        if (p.Op == "IN") return a != null && p.List.Any(x => Cmp(a, Eval(x, q, env)) == 0) != p.Not;
        var b = Eval(p.B, q, env);
        if (p.Op == "LIKE") return a != null && b != null && Like(Str(b)).IsMatch(Str(a)) != p.Not;
        return Cmp(a, b) is int c && (p.Op == "=" ? c == 0 : p.Op == "<" ? c < 0 : p.Op == ">" ? c > 0 : p.Op == "<=" ? c <= 0 : p.Op == ">=" ? c >= 0 : c != 0);
    }

    /// <summary>LIKE as a regular expression: % any text, _ one character, [set] a character set.</summary>
    static Regex Like(string p)
    {
        var sb = new StringBuilder("^");
        for (int i = 0, j; i < p.Length; i++)
            if (p[i] == '%') sb.Append(".*");
            else if (p[i] == '_') sb.Append('.');
            else if (p[i] == '[' && (j = p.IndexOf(']', i + 1)) > i)
            {
                string set = p.Substring(i + 1, j - i - 1);
                sb.Append(set.StartsWith("^") ? "[^" + Regex.Escape(set.Substring(1)) : "[" + Regex.Escape(set)).Append(']');
                i = j;
            }
            else sb.Append(Regex.Escape(p[i].ToString()));
        return new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
    }

    /// <summary>Text compares case-insensitively with trailing blanks ignored (the CI_AS collation); numbers as numbers; NULL is unknown (first when sorting).</summary>
    static int? Cmp(object a, object b, bool sort = false)
    {
        if (a == null || b == null) return sort ? (a == null ? 0 : 1) - (b == null ? 0 : 1) : null;
        if (a is string x && b is string y) return string.Compare(x.TrimEnd(), y.TrimEnd(), CultureInfo.InvariantCulture, CompareOptions.IgnoreCase);
        if (Dec(a) is decimal m && Dec(b) is decimal n) return m.CompareTo(n);
        throw new SqlError(245, 16, $"Conversion failed when converting the nvarchar value '{(a is string ? a : b)}' to data type int.", true);
    }

    static decimal? Dec(object v) => v is bool b ? (b ? 1m : 0m) : v is string s ? (decimal.TryParse(s.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : null) : Convert.ToDecimal(v);
    static string Str(object v) => v == null ? null : v is bool b ? (b ? "1" : "0") : v is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : v.ToString();
    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    // ---- procedures ----

    void Exec(List<string> name, List<string> args, W w)
    {
        var d = CurDb; string a = args.FirstOrDefault();
        string proc = name.Last().ToLowerInvariant();
        if ((proc == "sp_help" || proc == "sp_helptext") && a == null)
            throw new SqlError(201, 16, $"Procedure or function '{proc}' expects parameter '@objname', which was not supplied.");
        if (proc == "sp_help") { Help(a, d, w); return; }
        if (proc == "sp_helptext") { HelpText(a, d, w); return; }
        if (Find(d, name.Count > 1 && name[name.Count - 2] != "" ? name[name.Count - 2] : "dbo", name.Last(), "P") is Obj p)
            throw new SqlError(50000, 16, $"The SQL Server stand-in does not run procedure bodies ('{p.Schema}.{p.Name}').");
        throw new SqlError(2812, 16, $"Could not find stored procedure '{string.Join(".", name)}'.");
    }

    static string Desc(Obj o) => o.Kind == "U" ? "user table" : o.Kind == "V" ? "view" : o.Kind == "P" ? "stored procedure" : o.Kind == "FN" ? "scalar function" : "trigger";

    /// <summary>The object a string such as '[TestDb].[dbo].[Customers]' names in the current database.</summary>
    Obj Lookup(string text, Db d)
    {
        List<string> n = null;
        try { var p = new Parser(Lexer.Lex(text)); n = p.Name(); p.End(); } catch (SqlError) { }
        var missing = new SqlError(15009, 16, $"The object '{text}' does not exist in database '{d.Name}' or is invalid for this operation.");
        if (n == null || n.Count > 3) throw missing;
        if (n.Count == 3 && !Same(n[0], d.Name)) throw new SqlError(15250, 16, "The database name component of the object qualifier must be the name of the current database.");
        string sch = n.Count > 1 && n[n.Count - 2] != "" ? n[n.Count - 2] : "dbo";
        return d.All.FirstOrDefault(o => Same(o.Schema, sch) && Same(o.Name, n.Last())) ?? throw missing;
    }

    /// <summary>sp_help: object; columns, identity, rowguidcol (tables and views); filegroup, indexes, constraints (tables); parameters (routines).</summary>
    void Help(string text, Db d, W w)
    {
        var o = Lookup(text, d);
        void Info(string msg) => w.Msg(0xAB, 0, 10, msg, cat.Server);
        Write(w, R("Name,Owner,Type,Created_datetime", new[] { Row(o.Name, o.Schema, Desc(o), cat.Created) }));
        if (o.Kind == "P" || o.Kind == "FN")
            Write(w, R("Parameter_name,Type,Length:i,Prec:i,Scale:i,Param_order:i,Collation",
                o.Params.Select((c, i) => Row(c.Name, c.Type, cat.Bytes(c), cat.Prec(c), cat.Scale(c), i + 1, IsText(c.Type) ? Coll : null))));
        if (o.Kind != "U" && o.Kind != "V") return;
        var cols = o.Kind == "U" ? o.Cols : ViewRel(o, d).Cols;
        Write(w, R("Column_name,Type,Computed,Length:i,Prec,Scale,Nullable,TrimTrailingBlanks,FixedLenNullInSource,Collation", cols.Select(c =>
        {
            bool txt = IsText(c.Type); int p = cat.Prec(c);
            return Row(c.Name, c.Type, "no", cat.Bytes(c), p > 0 ? p.ToString().PadRight(5) : "     ", p > 0 ? cat.Scale(c).ToString().PadRight(5) : "     ",
                c.Null ? "yes" : "no", txt ? "no" : "(n/a)", txt ? "no" : "(n/a)", txt ? Coll : null);
        })));
        var id = cols.FirstOrDefault(c => c.Ident);
        Write(w, R("Identity,Seed:i,Increment:i,Not For Replication:i", new[] { id == null ? Row("No identity column defined.", null, null, null) : Row(id.Name, 1, 1, 0) }));
        Write(w, R("RowGuidCol", new[] { Row("No rowguidcol column defined.") }));
        if (o.Kind == "V") return;
        Write(w, R("Data_located_on_filegroup", new[] { Row("PRIMARY") }));
        if (o.Indexes.Count == 0) Info($"The object '{o.Name}' does not have any indexes, or you do not have permissions.");
        else Write(w, R("index_name,index_description,index_keys", o.Indexes.Select(x => Row(x.Name,
            (x.Pk ? "clustered, unique, primary key" : "nonclustered" + (x.Unique ? ", unique" : "")) + " located on PRIMARY", x.Keys))));
        if (o.Indexes.FirstOrDefault(x => x.Pk) is not Idx pk) Info($"No constraints are defined on object '{o.Name}', or you do not have permissions.");
        else Write(w, R("constraint_type,constraint_name,delete_action,update_action,status_enabled,status_for_replication,constraint_keys",
            new[] { Row("PRIMARY KEY (clustered)", pk.Name, "(n/a)", "(n/a)", "(n/a)", "(n/a)", pk.Keys) }));
    }

    /// <summary>sp_helptext: the definition in rows of at most 255 characters, line ends kept.</summary>
    void HelpText(string text, Db d, W w)
    {
        var def = Lookup(text, d).Def ?? throw new SqlError(15197, 16, $"There is no text for object '{text}'.");
        Write(w, R("Text", Regex.Matches(def, @"[^\n]{1,255}\n?|\n").Cast<Match>().Select(m => Row(m.Value))));
    }

    // ---- result tokens ----

    static int Size(string type) => type switch { "int" => 4, "bigint" => 8, "smallint" => 2, "tinyint" => 1, "bit" => -1, _ => 0 };

    /// <summary>COLMETADATA, ROWs and DONE with the count. Integers and bit go as INTN/BITN, or when NOT NULL as the fixed
    /// INT1/2/4/8 and BIT types (as SQL Server sends them, and as the client then expects); everything else as NVARCHAR(4000).</summary>
    static void Write(W w, Rel r)
    {
        int cols = r.Cols.Count;
        var fixedT = r.Cols.Select((c, i) => Size(c.Type) != 0 && !c.Null && r.Rows.All(x => x[i] != null)).ToArray();
        w.B(0x81); w.U16(cols);
        for (int i = 0; i < cols; i++)
        {
            var c = r.Cols[i]; int n = Size(c.Type);
            w.I32(0); w.U16((!fixedT[i] && (c.Null || n != 0) ? 1 : 0) | (c.Ident ? 0x10 : 0));
            if (n == 0) { w.B(0xE7); w.U16(8000); w.Raw(Session.Collation); }
            else if (fixedT[i]) w.B(n < 0 ? 0x32 : n == 1 ? 0x30 : n == 2 ? 0x34 : n == 4 ? 0x38 : 0x7F);
            else { w.B(n < 0 ? 0x68 : 0x26); w.B(Math.Abs(n)); }
            w.BVar(c.Name.Length > 128 ? c.Name.Substring(0, 128) : c.Name);
        }
        foreach (var row in r.Rows)
        {
            w.B(0xD1);
            for (int i = 0; i < cols; i++)
            {
                object v = row[i]; int n = Size(r.Cols[i].Type);
                if (n == 0)
                {
                    if (Str(v) is not string s) w.U16(0xFFFF);
                    else { s = s.Length > 4000 ? s.Substring(0, 4000) : s; w.U16(s.Length * 2); w.Uni(s); }
                }
                else if (v == null) w.B(0);
                else
                {
                    if (!fixedT[i]) w.B(Math.Abs(n));
                    long x = n < 0 ? (Dec(v) != 0 ? 1 : 0) : Convert.ToInt64(v);
                    for (int j = 0; j < Math.Abs(n); j++) w.B((int)(x >> 8 * j));
                }
            }
        }
        w.Done(0, r.Rows.Count);
    }
}
