// Plain stand-in for Microsoft SQL Server (which cannot run here): lexer and parser for the small
// T-SQL subset it answers (SELECT with TOP/joins/WHERE/ORDER BY, PRINT, USE, SET, EXEC).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// An error sent to the client as SQL Server sends it: number, class (severity) and text.
    /// </summary>
    internal class SqlError : Exception
    {
        public readonly int Number;
        public readonly int Severity;

        /// <summary>
        /// The rest of the batch is not run.
        /// </summary>
        public readonly bool AbortsBatch;

        public SqlError(int number, int severity, string message, bool abortsBatch = false) : base(message)
        {
            Number = number;
            Severity = severity;
            AbortsBatch = abortsBatch;
        }
    }

    internal enum TokenKind
    {
        Word,
        Identifier,
        String,
        Number,
        Symbol
    }

    internal class Token
    {
        public readonly TokenKind Kind;
        public readonly string Text;

        public Token(TokenKind kind, string text)
        {
            Kind = kind;
            Text = text;
        }
    }

    internal abstract class Expression
    {
    }

    internal class Literal : Expression
    {
        public object Value;
    }

    /// <summary>
    /// A column name; bound on first use to a source of the query and a column of that source.
    /// </summary>
    internal class ColumnReference : Expression
    {
        public List<string> Parts;
        public int SourceIndex = -1;
        public int ColumnIndex;
    }

    internal class FunctionCall : Expression
    {
        public string Name;
        public bool HasStar;
        public List<Expression> Arguments = new List<Expression>();
    }

    /// <summary>
    /// Operator is =, &lt;&gt;, !=, &lt;, &gt;, &lt;=, &gt;=, LIKE, IN or NULL (for IS [NOT] NULL).
    /// </summary>
    internal class Predicate
    {
        public string Operator;
        public Expression Left;
        public Expression Right;
        public List<Expression> List;
        public bool IsNegated;
    }

    /// <summary>
    /// A condition is an OR of ANDs: any inner list whose predicates all hold.
    /// </summary>
    internal class Condition : List<List<Predicate>>
    {
    }

    internal class TableSource
    {
        public List<string> Name;
        public string Alias;
        public Condition JoinCondition;
    }

    /// <summary>
    /// An expression with its alias, or a star: Star is "" for *, the qualifier for x.*, null for an expression.
    /// </summary>
    internal class SelectItem
    {
        public Expression Expression;
        public string Alias;
        public string Star;
    }

    internal class OrderItem
    {
        public Expression Expression;
        public bool Descending;
    }

    internal class SelectStatement
    {
        public long Top = -1;
        public List<SelectItem> Items = new List<SelectItem>();
        public List<TableSource> From = new List<TableSource>();
        public Condition Where;
        public List<OrderItem> OrderBy = new List<OrderItem>();
    }

    internal class Statement
    {
        public string Verb;
        public SelectStatement Select;
        public Expression Argument;
        public List<string> Name;
        public List<Expression> Arguments = new List<Expression>();
    }

    internal static class Lexer
    {
        public static List<Token> Tokenize(string text)
        {
            List<Token> tokens = new List<Token>();
            int i = 0;
            bool NextIs(char next) => i + 1 < text.Length && text[i + 1] == next;
            int EndOf(Func<char, bool> belongs)
            {
                int end = i;
                while (end < text.Length && belongs(text[end]))
                    end++;
                return end;
            }

            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '-' && NextIs('-'))
                {
                    i = EndOf(ch => ch != '\n');
                }
                else if (c == '/' && NextIs('*'))
                {
                    int end = text.IndexOf("*/", i + 2);
                    i = end < 0 ? text.Length : end + 2;
                }
                else if (c == '\'' || (c == 'N' || c == 'n') && NextIs('\''))
                {
                    if (c != '\'')
                        i++;
                    tokens.Add(new Token(TokenKind.String, Quoted(text, ref i, '\'')));
                }
                else if (c == '[' || c == '"')
                {
                    tokens.Add(new Token(TokenKind.Identifier, Quoted(text, ref i, c == '[' ? ']' : '"')));
                }
                else if (char.IsDigit(c))
                {
                    // Only digits and dots form a number, so 1e5 lexes as the number 1 and the
                    // word e5, and 0x1F as 0 and x1F; SQL Server reads these as float and binary
                    // literals.
                    int end = EndOf(ch => char.IsDigit(ch) || ch == '.');
                    tokens.Add(new Token(TokenKind.Number, text.Substring(i, end - i)));
                    i = end;
                }
                else if (char.IsLetter(c) || "_@#".IndexOf(c) >= 0)
                {
                    int end = EndOf(ch => char.IsLetterOrDigit(ch) || "_@#$".IndexOf(ch) >= 0);
                    tokens.Add(new Token(TokenKind.Word, text.Substring(i, end - i)));
                    i = end;
                }
                else
                {
                    string two = i + 1 < text.Length ? text.Substring(i, 2) : "";
                    string symbol = two == "<=" || two == ">=" || two == "<>" || two == "!=" ? two : c.ToString();
                    tokens.Add(new Token(TokenKind.Symbol, symbol));
                    i += symbol.Length;
                }
            }
            return tokens;
        }

        /// <summary>
        /// The text between the quote at i and its closing quote, a doubled closing quote standing for one.
        /// </summary>
        private static string Quoted(string text, ref int i, char close)
        {
            StringBuilder value = new StringBuilder();
            for (i++; ; i++)
            {
                if (i >= text.Length)
                    throw new SqlError(105, 15, $"Unclosed quotation mark after the character string '{value}'.", true);
                if (text[i] == close)
                {
                    if (i + 1 < text.Length && text[i + 1] == close)
                    {
                        i++;
                    }
                    else
                    {
                        i++;
                        return value.ToString();
                    }
                }
                value.Append(text[i]);
            }
        }

        private static readonly HashSet<string> StatementKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "PRINT", "USE", "EXEC", "EXECUTE", "SET", "DECLARE", "INSERT", "UPDATE", "DELETE", "MERGE", "CREATE", "ALTER",
            "DROP", "TRUNCATE", "BEGIN", "COMMIT", "ROLLBACK", "IF", "WHILE", "RAISERROR", "THROW", "GRANT", "DENY", "REVOKE", "DBCC"
        };

        /// <summary>
        /// Statements that are recognized and refused: the catalog is read-only.
        /// </summary>
        public static readonly HashSet<string> Unsupported = new HashSet<string>(
            StatementKeywords.Where(word => !"SELECT PRINT USE EXEC EXECUTE SET".Split(' ').Contains(word)), StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A statement ends at ';' or where a statement keyword starts outside parentheses (a SELECT
        /// inside an unsupported statement, as in INSERT … SELECT, does not start one).
        /// </summary>
        public static List<List<Token>> SplitStatements(List<Token> tokens)
        {
            List<List<Token>> statements = new List<List<Token>> { new List<Token>() };
            int depth = 0;
            foreach (Token token in tokens)
            {
                List<Token> current = statements.Last();
                if (token.Kind == TokenKind.Symbol && token.Text == "(")
                    depth++;
                if (token.Kind == TokenKind.Symbol && token.Text == ")")
                    depth--;
                bool isSemicolon = token.Kind == TokenKind.Symbol && token.Text == ";" && depth == 0;
                bool startsStatement = depth == 0 && token.Kind == TokenKind.Word && StatementKeywords.Contains(token.Text) && current.Count > 0
                    && !(token.Text.Equals("SELECT", StringComparison.OrdinalIgnoreCase) && Unsupported.Contains(current[0].Text));
                if ((isSemicolon || startsStatement) && current.Count > 0)
                {
                    current = new List<Token>();
                    statements.Add(current);
                }
                if (!isSemicolon)
                    current.Add(token);
            }
            return statements.Where(statement => statement.Count > 0).ToList();
        }
    }

    internal class Parser
    {
        private static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "FROM", "WHERE", "ORDER", "GROUP", "BY", "INNER", "JOIN", "LEFT", "RIGHT", "FULL", "CROSS", "OUTER", "ON", "AND", "OR", "NOT", "AS",
            "UNION", "HAVING", "SELECT", "TOP", "IS", "NULL", "IN", "LIKE", "ASC", "DESC", "DISTINCT", "WITH", "INTO"
        };

        private static readonly string[] Comparisons = { "=", "<>", "!=", "<", ">", "<=", ">=" };

        private readonly List<Token> _tokens;
        private int _position;

        public Parser(List<Token> tokens)
        {
            _tokens = tokens;
        }

        private Token Peek(int ahead = 0)
        {
            return _position + ahead < _tokens.Count ? _tokens[_position + ahead] : null;
        }

        /// <summary>
        /// The token ahead is the word or symbol (not a string or a quoted identifier).
        /// </summary>
        private bool Is(string text, int ahead = 0)
        {
            Token token = Peek(ahead);
            return token != null && token.Kind != TokenKind.String && token.Kind != TokenKind.Identifier
                && token.Text.Equals(text, StringComparison.OrdinalIgnoreCase);
        }

        private bool Accept(string text)
        {
            if (!Is(text))
                return false;
            _position++;
            return true;
        }

        private void Expect(string text)
        {
            if (!Accept(text))
                throw SyntaxError();
        }

        public void ExpectEnd()
        {
            if (_position < _tokens.Count)
                throw SyntaxError();
        }

        private SqlError SyntaxError()
        {
            Token near = Peek() ?? _tokens.LastOrDefault();
            return new SqlError(102, 15, $"Incorrect syntax near '{near?.Text}'.", true);
        }

        private bool IsIdentifier(int ahead = 0)
        {
            Token token = Peek(ahead);
            return token != null && (token.Kind == TokenKind.Identifier
                || token.Kind == TokenKind.Word && !Reserved.Contains(token.Text) && !token.Text.StartsWith("@"));
        }

        private string Identifier()
        {
            if (!IsIdentifier())
                throw SyntaxError();
            return _tokens[_position++].Text;
        }

        /// <summary>
        /// A multi-part name; "db..name" gives an empty schema part.
        /// </summary>
        public List<string> MultiPartName()
        {
            List<string> parts = new List<string> { Identifier() };
            while (Accept("."))
                parts.Add(Is(".") ? "" : Identifier());
            return parts;
        }

        /// <summary>
        /// One statement; a bare procedure name (no EXEC) is taken only as the first of a batch.
        /// </summary>
        public Statement Statement(bool isFirst)
        {
            Statement statement = new Statement { Verb = _tokens[0].Kind == TokenKind.Word ? _tokens[0].Text.ToUpperInvariant() : "" };
            if (statement.Verb == "SELECT")
            {
                statement.Select = Select();
            }
            else if (statement.Verb == "PRINT")
            {
                _position++;
                statement.Argument = ParseExpression();
                ExpectEnd();
            }
            else if (statement.Verb == "USE")
            {
                _position++;
                statement.Name = new List<string> { Identifier() };
                ExpectEnd();
            }
            else if (statement.Verb != "SET" && !Lexer.Unsupported.Contains(statement.Verb))
            {
                if (statement.Verb == "EXEC" || statement.Verb == "EXECUTE")
                    _position++;
                else if (!isFirst || !IsIdentifier())
                    throw SyntaxError();
                statement.Verb = "EXEC";
                statement.Name = MultiPartName();
                if (_position < _tokens.Count)
                {
                    do
                    {
                        // A named argument: @name = value.
                        if (Peek().Kind == TokenKind.Word && Peek().Text.StartsWith("@") && Is("=", 1))
                            _position += 2;
                        statement.Arguments.Add(ParseExpression());
                    }
                    while (Accept(","));
                }
                ExpectEnd();
            }
            return statement;
        }

        public SelectStatement Select()
        {
            Expect("SELECT");
            SelectStatement select = new SelectStatement();
            if (Accept("TOP"))
            {
                bool inParentheses = Accept("(");
                // Only a number literal follows TOP; SQL Server also takes a variable, a
                // parenthesized expression, PERCENT and WITH TIES, none of which are understood
                // here.
                if (Peek()?.Kind != TokenKind.Number)
                    throw SyntaxError();
                select.Top = long.Parse(_tokens[_position++].Text);
                if (inParentheses)
                    Expect(")");
            }
            do
            {
                select.Items.Add(SelectItem());
            }
            while (Accept(","));
            if (Accept("FROM"))
            {
                select.From.Add(Source());
                while (AcceptJoin())
                {
                    TableSource joined = Source();
                    Expect("ON");
                    joined.JoinCondition = ParseCondition();
                    select.From.Add(joined);
                }
            }
            if (Accept("WHERE"))
                select.Where = ParseCondition();
            if (Accept("ORDER"))
            {
                Expect("BY");
                do
                {
                    OrderItem item = new OrderItem { Expression = ParseExpression() };
                    item.Descending = Accept("DESC");
                    if (!item.Descending)
                        Accept("ASC");
                    select.OrderBy.Add(item);
                }
                while (Accept(","));
            }
            ExpectEnd();
            return select;
        }

        /// <summary>
        /// JOIN or INNER JOIN.
        /// </summary>
        private bool AcceptJoin()
        {
            // Only JOIN and INNER JOIN continue the FROM clause: LEFT, RIGHT, FULL and CROSS joins
            // and comma-separated tables, all valid in SQL Server, end in a syntax error here.
            if (!Accept("INNER"))
                return Accept("JOIN");
            Expect("JOIN");
            return true;
        }

        private SelectItem SelectItem()
        {
            if (Accept("*"))
                return new SelectItem { Star = "" };
            if (IsIdentifier() && Is(".", 1) && Is("*", 2))
            {
                SelectItem star = new SelectItem { Star = _tokens[_position].Text };
                _position += 3;
                return star;
            }
            SelectItem item = new SelectItem { Expression = ParseExpression() };
            if (Accept("AS"))
                item.Alias = Peek()?.Kind == TokenKind.String ? _tokens[_position++].Text : Identifier();
            else if (IsIdentifier() || Peek()?.Kind == TokenKind.String)
                item.Alias = _tokens[_position++].Text;
            return item;
        }

        private TableSource Source()
        {
            TableSource source = new TableSource { Name = MultiPartName() };
            if (Accept("AS") || IsIdentifier())
                source.Alias = Identifier();
            return source;
        }

        private Condition ParseCondition()
        {
            // A parenthesized condition, or NOT before a whole predicate, is not read: ( opens an
            // expression, so WHERE (a = 1 OR b = 2) fails at the =, though SQL Server accepts it.
            Condition condition = new Condition { new List<Predicate> { ParsePredicate() } };
            while (Is("AND") || Is("OR"))
            {
                if (Accept("OR"))
                    condition.Add(new List<Predicate>());
                else
                    _position++;
                condition.Last().Add(ParsePredicate());
            }
            return condition;
        }

        private Predicate ParsePredicate()
        {
            Predicate predicate = new Predicate { Left = ParseExpression() };
            if (Accept("IS"))
            {
                predicate.Operator = "NULL";
                predicate.IsNegated = Accept("NOT");
                Expect("NULL");
                return predicate;
            }
            predicate.IsNegated = Accept("NOT");
            Token next = Peek();
            if (Accept("IN"))
            {
                predicate.Operator = "IN";
                predicate.List = new List<Expression>();
                Expect("(");
                do
                {
                    predicate.List.Add(ParseExpression());
                }
                while (Accept(","));
                Expect(")");
            }
            else if (Accept("LIKE"))
            {
                predicate.Operator = "LIKE";
                predicate.Right = ParseExpression();
            }
            else if (!predicate.IsNegated && next != null && next.Kind == TokenKind.Symbol && Comparisons.Contains(next.Text))
            {
                _position++;
                predicate.Operator = next.Text;
                predicate.Right = ParseExpression();
            }
            else
            {
                throw SyntaxError();
            }
            return predicate;
        }

        public Expression ParseExpression()
        {
            // Values cannot be combined: an expression is only a literal, a column, a function
            // call or one of these in parentheses, so a + b and subqueries give syntax errors
            // here, unlike in SQL Server.
            Token token = Peek() ?? throw SyntaxError();
            if (token.Kind == TokenKind.String)
            {
                _position++;
                return new Literal { Value = token.Text };
            }
            if (token.Kind == TokenKind.Number || Is("-") && Peek(1)?.Kind == TokenKind.Number)
            {
                int sign = Accept("-") ? -1 : 1;
                string number = _tokens[_position++].Text;
                if (number.Contains("."))
                    return new Literal { Value = decimal.Parse(number, CultureInfo.InvariantCulture) * sign };
                return new Literal { Value = long.Parse(number) * sign };
            }
            if (Accept("NULL"))
                return new Literal();
            if (Accept("("))
            {
                Expression inner = ParseExpression();
                Expect(")");
                return inner;
            }
            // Every @name is refused with error 137; SQL Server raises that only for an undeclared
            // variable, but here none can be declared, since DECLARE is refused.
            if (token.Kind == TokenKind.Word && token.Text.StartsWith("@"))
                throw new SqlError(137, 15, $"Must declare the scalar variable \"{token.Text}\".", true);
            if (token.Kind != TokenKind.Word || !Is("(", 1) || Reserved.Contains(token.Text))
                return new ColumnReference { Parts = MultiPartName() };
            _position += 2;
            FunctionCall call = new FunctionCall { Name = token.Text.ToUpperInvariant(), HasStar = Accept("*") };
            if (!call.HasStar && !Is(")"))
            {
                do
                {
                    call.Arguments.Add(ParseExpression());
                }
                while (Accept(","));
            }
            Expect(")");
            return call;
        }
    }
}
