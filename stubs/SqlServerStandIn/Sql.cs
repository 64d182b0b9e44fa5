// Plain stand-in for Microsoft SQL Server (which cannot run here): lexer and parser for the small
// T-SQL subset it answers (SELECT with TOP/joins/WHERE/ORDER BY, PRINT, USE, SET, EXEC).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn;

class SqlError : Exception
{
    public int Num, Cls; public bool Abort;   // Abort: the rest of the batch is not run
    public SqlError(int num, int cls, string msg, bool abort = false) : base(msg) { Num = num; Cls = cls; Abort = abort; }
}

enum K { Word, Id, Str, Num, Sym }
class Tok { public K K; public string S; public Tok(K k, string s) { K = k; S = s; } }

abstract class Expr { }
class Lit : Expr { public object V; }
class ColRef : Expr { public List<string> P; public int Src = -1, Idx; }
class Fn : Expr { public string Name; public bool Star; public List<Expr> Args = new List<Expr>(); }
class Pred { public string Op; public Expr A, B; public List<Expr> List; public bool Not; }
class Src { public List<string> Name; public string Alias; public List<List<Pred>> On; }
class Sel
{
    public long Top = -1;
    public List<(Expr e, string alias, string star)> Items = new List<(Expr, string, string)>();
    public List<Src> From = new List<Src>();
    public List<List<Pred>> Where;   // OR of ANDs
    public List<(Expr e, bool desc)> Order = new List<(Expr, bool)>();
}
class Stmt { public string Verb; public Sel Sel; public Expr Arg; public List<string> Name; public List<Expr> Args = new List<Expr>(); }

static class Lexer
{
    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        for (int i = 0; i < s.Length;)
        {
            char c = s[i];
            bool Next(char ch) => i + 1 < s.Length && s[i + 1] == ch;
            int Scan(Func<char, bool> ok) { int j = i; while (j < s.Length && ok(s[j])) j++; return j; }
            if (char.IsWhiteSpace(c)) i++;
            else if (c == '-' && Next('-')) i = Scan(ch => ch != '\n');
            else if (c == '/' && Next('*')) { int j = s.IndexOf("*/", i + 2); i = j < 0 ? s.Length : j + 2; }
            else if (c == '\'' || (c == 'N' || c == 'n') && Next('\'')) { if (c != '\'') i++; r.Add(new Tok(K.Str, Quoted(s, ref i, '\''))); }
            else if (c == '[' || c == '"') r.Add(new Tok(K.Id, Quoted(s, ref i, c == '[' ? ']' : '"')));
            else if (char.IsDigit(c)) { int j = Scan(ch => char.IsDigit(ch) || ch == '.'); r.Add(new Tok(K.Num, s.Substring(i, j - i))); i = j; }
            else if (char.IsLetter(c) || "_@#".IndexOf(c) >= 0) { int j = Scan(ch => char.IsLetterOrDigit(ch) || "_@#$".IndexOf(ch) >= 0); r.Add(new Tok(K.Word, s.Substring(i, j - i))); i = j; }
            else
            {
                string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                bool op2 = two == "<=" || two == ">=" || two == "<>" || two == "!=";
                r.Add(new Tok(K.Sym, op2 ? two : c.ToString())); i += op2 ? 2 : 1;
            }
        }
        return r;
    }

    static string Quoted(string s, ref int i, char close)
    {
        var sb = new StringBuilder();
        for (i++; ; sb.Append(s[i++]))
        {
            if (i >= s.Length) throw new SqlError(105, 15, $"Unclosed quotation mark after the character string '{sb}'.", true);
            if (s[i] != close) continue;
            if (i + 1 < s.Length && s[i + 1] == close) i++;
            else { i++; return sb.ToString(); }
        }
    }

    static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
        "SELECT", "PRINT", "USE", "EXEC", "EXECUTE", "SET", "DECLARE", "INSERT", "UPDATE", "DELETE", "MERGE", "CREATE", "ALTER",
        "DROP", "TRUNCATE", "BEGIN", "COMMIT", "ROLLBACK", "IF", "WHILE", "RAISERROR", "THROW", "GRANT", "DENY", "REVOKE", "DBCC" };
    public static readonly HashSet<string> Unsupported = new HashSet<string>(Starters.Where(w => !"SELECT PRINT USE EXEC EXECUTE SET".Split(' ').Contains(w)), StringComparer.OrdinalIgnoreCase);

    /// <summary>A statement ends at ';' or where a statement keyword starts outside parentheses.</summary>
    public static List<List<Tok>> Split(List<Tok> toks)
    {
        var all = new List<List<Tok>> { new List<Tok>() }; int depth = 0;
        foreach (var t in toks)
        {
            var cur = all.Last();
            if (t.K == K.Sym) depth += t.S == "(" ? 1 : t.S == ")" ? -1 : 0;
            bool semi = t.K == K.Sym && t.S == ";" && depth == 0;
            bool start = depth == 0 && t.K == K.Word && Starters.Contains(t.S) && cur.Count > 0
                         && !(t.S.Equals("SELECT", StringComparison.OrdinalIgnoreCase) && Unsupported.Contains(cur[0].S));
            if ((semi || start) && cur.Count > 0) all.Add(cur = new List<Tok>());
            if (!semi) cur.Add(t);
        }
        return all.Where(x => x.Count > 0).ToList();
    }
}

class Parser
{
    readonly List<Tok> t; int i;
    public Parser(List<Tok> toks) { t = toks; }

    static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
        "FROM", "WHERE", "ORDER", "GROUP", "BY", "INNER", "JOIN", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON", "AND", "OR", "NOT", "AS",
        "UNION", "HAVING", "SELECT", "TOP", "IS", "NULL", "IN", "LIKE", "ASC", "DESC", "DISTINCT", "WITH", "INTO" };

    Tok At(int n = 0) => i + n < t.Count ? t[i + n] : null;
    bool Is(string s, int n = 0) => At(n) is Tok k && k.K != K.Str && k.K != K.Id && k.S.Equals(s, StringComparison.OrdinalIgnoreCase);
    bool Eat(string s) { if (!Is(s)) return false; i++; return true; }
    bool Need(string s) => Eat(s) ? true : throw Bad();
    public void End() { if (i < t.Count) throw Bad(); }
    SqlError Bad() => new SqlError(102, 15, $"Incorrect syntax near '{(At() ?? t.Last()).S}'.", true);
    bool IsIdent(int n = 0) => At(n) is Tok k && (k.K == K.Id || k.K == K.Word && !Reserved.Contains(k.S) && !k.S.StartsWith("@"));
    string Ident() => IsIdent() ? t[i++].S : throw Bad();

    /// <summary>A multi-part name; "db..name" gives an empty schema part.</summary>
    public List<string> Name()
    {
        var p = new List<string> { Ident() };
        while (Eat(".")) p.Add(Is(".") ? "" : Ident());
        return p;
    }

    public Stmt Statement(bool first)
    {
        var s = new Stmt { Verb = t[0].K == K.Word ? t[0].S.ToUpperInvariant() : "" };
        if (s.Verb == "SELECT") s.Sel = Select();
        else if (s.Verb == "PRINT") { i++; s.Arg = Expr(); End(); }
        else if (s.Verb == "USE") { i++; s.Name = new List<string> { Ident() }; End(); }
        else if (s.Verb == "SET" || Lexer.Unsupported.Contains(s.Verb)) { }
        else
        {
            if (s.Verb == "EXEC" || s.Verb == "EXECUTE") i++;
            else if (!first || !IsIdent()) throw Bad();   // a bare procedure name may start a batch
            s.Verb = "EXEC"; s.Name = Name();
            if (i < t.Count)
                do { if (At().K == K.Word && At().S.StartsWith("@") && Is("=", 1)) i += 2; s.Args.Add(Expr()); } while (Eat(","));
            End();
        }
        return s;
    }

    public Sel Select()
    {
        Need("SELECT");
        var s = new Sel();
        if (Eat("TOP"))
        {
            bool paren = Eat("(");
            s.Top = At()?.K == K.Num ? long.Parse(t[i++].S) : throw Bad();
            if (paren) Need(")");
        }
        do
        {
            if (Eat("*")) s.Items.Add((null, null, ""));
            else if (IsIdent() && Is(".", 1) && Is("*", 2)) { s.Items.Add((null, null, t[i].S)); i += 3; }
            else
            {
                var e = Expr(); string alias = null;
                if (Eat("AS")) alias = At()?.K == K.Str ? t[i++].S : Ident();
                else if (IsIdent() || At()?.K == K.Str) alias = t[i++].S;
                s.Items.Add((e, alias, null));
            }
        } while (Eat(","));
        if (Eat("FROM"))
            for (s.From.Add(Source()); Eat("INNER") ? Need("JOIN") : Eat("JOIN");)
            {
                var j = Source(); Need("ON"); j.On = Cond(); s.From.Add(j);
            }
        if (Eat("WHERE")) s.Where = Cond();
        if (Eat("ORDER"))
        {
            Need("BY");
            do { var e = Expr(); bool d = Eat("DESC"); if (!d) Eat("ASC"); s.Order.Add((e, d)); } while (Eat(","));
        }
        End();
        return s;
    }

    Src Source() => new Src { Name = Name(), Alias = Eat("AS") || IsIdent() ? Ident() : null };

    List<List<Pred>> Cond()
    {
        var or = new List<List<Pred>> { new List<Pred>() };
        for (or[0].Add(Pred()); Is("AND") || Is("OR"); or.Last().Add(Pred()))
            if (Eat("OR")) or.Add(new List<Pred>()); else i++;
        return or;
    }

    Pred Pred()
    {
        var p = new Pred { A = Expr() };
        if (Eat("IS")) { p.Op = "NULL"; p.Not = Eat("NOT"); Need("NULL"); return p; }
        p.Not = Eat("NOT");
        if (Eat("IN"))
        {
            p.Op = "IN"; p.List = new List<Expr>(); Need("(");
            do p.List.Add(Expr()); while (Eat(","));
            Need(")");
        }
        else if (Eat("LIKE")) { p.Op = "LIKE"; p.B = Expr(); }
        else if (!p.Not && At() is Tok k && k.K == K.Sym && "= <> != < > <= >=".Split(' ').Contains(k.S)) { i++; p.Op = k.S; p.B = Expr(); }
        else throw Bad();
        return p;
    }

    public Expr Expr()
    {
        var k = At() ?? throw Bad();
        if (k.K == K.Str) { i++; return new Lit { V = k.S }; }
        if (k.K == K.Num || Is("-") && At(1)?.K == K.Num)
        {
            int sign = Eat("-") ? -1 : 1; string n = t[i++].S;
            return new Lit { V = n.Contains(".") ? decimal.Parse(n, CultureInfo.InvariantCulture) * sign : (object)(long.Parse(n) * sign) };
        }
        if (Eat("NULL")) return new Lit();
        if (Eat("(")) { var e = Expr(); Need(")"); return e; }
        if (k.K == K.Word && k.S.StartsWith("@@")) { i++; return new Fn { Name = k.S.ToUpperInvariant() }; }
        if (k.K == K.Word && k.S.StartsWith("@")) throw new SqlError(137, 15, $"Must declare the scalar variable \"{k.S}\".", true);
        if (k.K != K.Word || !Is("(", 1) || Reserved.Contains(k.S)) return new ColRef { P = Name() };
        i += 2;
        var f = new Fn { Name = k.S.ToUpperInvariant(), Star = Eat("*") };
        if (!f.Star && !Is(")")) do f.Args.Add(Expr()); while (Eat(","));
        Need(")");
        return f;
    }
}
