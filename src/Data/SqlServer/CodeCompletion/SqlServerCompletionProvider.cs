/*
 * Builds the SQL Server completion list from the lowercased word before the caret and the typed
 * character. GenerateCompletionData chooses the entries. A dot lists the columns of a table or
 * view, and keywords such as "from", "exec" or "table" list objects of the server's default
 * database through FillServerItems. Other words get follow-up keywords from
 * FillKeywordSpecificItems, or else join keywords or the general keyword and data-type lists. For
 * "where", "on", "by" and "=", FillEditorContextItems then reads the statement between the last
 * "from" and the caret through GetTextToParse, and offers table aliases or columns. All entries go
 * into the base class's _completionData list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Document;
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using DbStudio.Core;
using DbStudio.Data.Common;
using DbStudio.Data.CodeCompletion;

namespace DbStudio.Data.SqlServer.CodeCompletion
{
    internal class SqlServerCompletionProvider : AbstractCodeCompletionDataProvider
    {
        private IServer _server;
        private string _token;
        /// <summary>
        /// Set at the start of GenerateCompletionData so that FillColumns can tell a dot completion
        /// from one started by a context keyword.
        /// </summary>
        private char _charTyped;

        public SqlServerCompletionProvider()
        {
            this.preSelection = string.Empty;
        }

        public SqlServerCompletionProvider(IServer server, string token)
            : this()
        {
            this._server = server;
            // Trimmed and lowercased so the lowercase switch cases match. For example, " FROM "
            // becomes "from".
            this._token = token.Trim().ToLower();
        }

        public IServer Server
        {
            get { return this._server; }
        }

        protected override void GenerateCompletionData(TextArea textArea, char charTyped)
        {
            _charTyped = charTyped;

            // After a dot the token is treated as the name of a table or view, or as an alias
            // resolved from the from clause, and only its columns are offered. The keyword
            // handling and context items below are skipped.
            if (charTyped == '.')
            {
                this.FillColumns(textArea);
                return;
            }

            switch (_token)
            {
                case "database":
                    this.FillServerItems(CompletionType.Database);
                    break;
                case "from":
                case "join":
                    this.FillServerItems(CompletionType.Selectable);
                    break;
                case "exec":
                case "execute":
                    this.FillServerItems(CompletionType.Procedure);
                    this.FillServerItems(CompletionType.SystemProcedure);
                    break;
                case "function":
                    this.FillServerItems(CompletionType.Function);
                    break;
                case "table":
                case "into":
                case "update":
                    this.FillServerItems(CompletionType.Table);
                    break;
                case "view":
                    this.FillServerItems(CompletionType.View);
                    break;
                // These tokens get nothing from the switch; FillEditorContextItems adds their
                // alias or column entries at the end.
                case "having":
                case "column":
                case "constraint":
                case "declare":
                case "where":
                case "on":
                case "by":
                case "=":
                    break;
                default:
                    // Known keywords get their follow-up words first. If the token is the name of
                    // a table or view in the connection's database, join and where keywords follow
                    // it. Anything else gets the full keyword list plus data types.
                    if (!this.FillKeywordSpecificItems())
                    {
                        if (this.Server.GetDatabase(this.Server.Connection.DatabaseName).IsSelectable(this._token))
                        {
                            this.FillServerItems(CompletionType.JoinClause);
                        }
                        else
                        {
                            this.FillServerItems(CompletionType.Keyword);
                            this.FillServerItems(CompletionType.DataTypes);
                        }
                    }
                    break;
            }

            // An empty token has already received the statement-starting keywords from
            // FillKeywordSpecificItems; it also passes the procedure kinds to FillServerItems.
            if (this._token == string.Empty)
            {
                this.FillServerItems(CompletionType.Procedure);
                this.FillServerItems(CompletionType.SystemProcedure);
            }

            // Runs after every non-dot case, but it adds entries only for "where", "on", "by" and
            // "=".
            this.FillEditorContextItems(textArea);
        }

        /// <summary>
        /// The type is tested as a set of flags with bitwise AND, so one call can ask for several
        /// kinds at once. Without a server, only a keyword request gets past the first check.
        /// </summary>
        private void FillServerItems(CompletionType type)
        {
            if (type == CompletionType.None ||
                this.Server == null && type != CompletionType.Keyword)
            {
                return;
            }

            // Any exception raised while reading server metadata is swallowed. Entries added
            // before the failure stay in the list, and the remaining kinds are skipped.
            try
            {
                // Every kind except keywords is read from the default database, so nothing is
                // added while it is null.
                if (type != CompletionType.Keyword &&
                    this.Server.DefaultDatabase == null)
                {
                    return;
                }

                var imageIndex = 0;
                // Keyword entries also depend on the user option, so a keyword request can add
                // nothing.
                if ((type & CompletionType.Keyword) == CompletionType.Keyword && CodeCompletionOptions.EnableKeywordCompletion)
                {
                    imageIndex = 0;
                    foreach (var keyword in this._server.DbProvider.LanguageProvider.Keywords)
                    {
                        _completionData.Add(new KeywordCompletionData(keyword));
                    }
                }
                if ((type & CompletionType.Server) == CompletionType.Server)
                {
                    imageIndex = 1;
                    // Lists every registered SQL Server server known to ServerManager, not just
                    // the one this provider was created for.
                    foreach (var srv in ServerManager.GetServers(DbEngine.SqlServer))
                    {
                        _completionData.Add(new ObjectCompletionData(srv.FullName, string.Format("Server: {0}", srv.ToString()), imageIndex));
                    }
                }
                if ((type & CompletionType.Database) == CompletionType.Database)
                {
                    var databases = this.Server.GetDatabases();
                    imageIndex = 5;
                    foreach (var db in databases)
                    {
                        _completionData.Add(new ObjectCompletionData(db.Name, "Table: " + db.Name, imageIndex));
                    }
                }
                if ((type & CompletionType.DataTypes) == CompletionType.DataTypes)
                {
                    imageIndex = 10;
                    foreach (var dataType in this.Server.DefaultDatabase.DataTypes)
                    {
                        _completionData.Add(new DefaultCompletionData(dataType, "", imageIndex));
                    }
                }
                if ((type & CompletionType.Table) == CompletionType.Table)
                {
                    imageIndex = 5;
                    foreach (var table in this.Server.DefaultDatabase.Tables)
                    {
                        // Passes both the bare table name and the schema-qualified name, so the
                        // entry carries both forms.
                        _completionData.Add(new ObjectCompletionData(table.Name, table.SafeNameWithSchema, "Table: " + table.SafeNameWithSchema, imageIndex));
                    }
                }
                if ((type & CompletionType.View) == CompletionType.View)
                {
                    imageIndex = 6;
                    foreach (var view in this.Server.DefaultDatabase.Views)
                    {
                        _completionData.Add(new ObjectCompletionData(view.Name, view.SafeNameWithSchema, "View: " + view.SafeNameWithSchema, imageIndex));
                    }
                }
                if ((type & CompletionType.Function) == CompletionType.Function)
                {
                    imageIndex = 8;
                    foreach (var function in this.Server.DefaultDatabase.Functions)
                    {
                        _completionData.Add(new ObjectCompletionData(function.Name, "Function: " + function.SafeNameWithSchema, imageIndex));
                    }
                }
                if ((type & CompletionType.SystemProcedure) == CompletionType.SystemProcedure)
                {
                    imageIndex = 7;
                }
                // A fixed set offered after a table or view name, letting the statement go on with
                // a filter or a join.
                if ((type & CompletionType.JoinClause) == CompletionType.JoinClause)
                {
                    _completionData.Add(new KeywordCompletionData("where"));
                    _completionData.Add(new KeywordCompletionData("inner join"));
                    _completionData.Add(new KeywordCompletionData("outer join"));
                    _completionData.Add(new KeywordCompletionData("full outer join"));
                    _completionData.Add(new KeywordCompletionData("left outer join"));
                    _completionData.Add(new KeywordCompletionData("right outer join"));
                }
            }
            catch { }
        }

        /// <summary>
        /// Adds the words that usually follow the token and returns true if the token matched a
        /// case, even when the case adds only one word. It returns false for unknown tokens so the
        /// caller can fall back. Cases chain across keystrokes: "select" offers "*", then "*"
        /// offers "from", and "from" makes GenerateCompletionData list selectable objects.
        /// </summary>
        private bool FillKeywordSpecificItems()
        {
            var bRet = true;

            switch (this._token)
            {
                // The empty token comes from a caret after whitespace or at the start, where a new
                // statement is likely, so it gets the statement-starting words.
                case "":
                    this._completionData.Add(new DefaultCompletionData("select"));
                    this._completionData.Add(new DefaultCompletionData("insert"));
                    this._completionData.Add(new DefaultCompletionData("update"));
                    this._completionData.Add(new DefaultCompletionData("delete"));
                    this._completionData.Add(new DefaultCompletionData("use"));
                    this._completionData.Add(new DefaultCompletionData("create"));
                    this._completionData.Add(new DefaultCompletionData("replace"));
                    this._completionData.Add(new DefaultCompletionData("drop"));
                    this._completionData.Add(new DefaultCompletionData("declare"));
                    this._completionData.Add(new DefaultCompletionData("begin"));
                    this._completionData.Add(new DefaultCompletionData("exec"));
                    this._completionData.Add(new DefaultCompletionData("set"));
                    this._completionData.Add(new DefaultCompletionData("go"));
                    break;
                case "create":
                case "alter":
                    this._completionData.Add(new KeywordCompletionData("database"));
                    this._completionData.Add(new KeywordCompletionData("table"));
                    this._completionData.Add(new KeywordCompletionData("view"));
                    this._completionData.Add(new KeywordCompletionData("procedure"));
                    this._completionData.Add(new KeywordCompletionData("function"));
                    this._completionData.Add(new KeywordCompletionData("index"));
                    break;
                case "drop":
                    this._completionData.Add(new KeywordCompletionData("database"));
                    this._completionData.Add(new KeywordCompletionData("table"));
                    this._completionData.Add(new KeywordCompletionData("view"));
                    this._completionData.Add(new KeywordCompletionData("procedure"));
                    this._completionData.Add(new KeywordCompletionData("function"));
                    this._completionData.Add(new KeywordCompletionData("index"));
                    this._completionData.Add(new KeywordCompletionData("column"));
                    this._completionData.Add(new KeywordCompletionData("constraint"));
                    break;
                case "add":
                    this._completionData.Add(new KeywordCompletionData("column"));
                    this._completionData.Add(new KeywordCompletionData("constraint"));
                    break;
                case "inner":
                case "outer":
                    this._completionData.Add(new KeywordCompletionData("join"));
                    break;
                case "group":
                case "order":
                    this._completionData.Add(new KeywordCompletionData("by"));
                    break;
                case "select":
                    this._completionData.Add(new KeywordCompletionData("*"));
                    this._completionData.Add(new KeywordCompletionData("count(*)"));
                    this._completionData.Add(new KeywordCompletionData("distinct"));
                    break;
                case "limit":
                    this._completionData.Add(new KeywordCompletionData("1"));
                    this._completionData.Add(new KeywordCompletionData("10"));
                    this._completionData.Add(new KeywordCompletionData("100"));
                    this._completionData.Add(new KeywordCompletionData("1000"));
                    break;
                case "distinct":
                    this._completionData.Add(new KeywordCompletionData("*"));
                    break;
                case "*":
                case "count(*)":
                    this._completionData.Add(new KeywordCompletionData("from"));
                    break;
                case "union":
                    this._completionData.Add(new KeywordCompletionData("all"));
                    this._completionData.Add(new KeywordCompletionData("select"));
                    break;
                case "delete":
                    this._completionData.Add(new KeywordCompletionData("from"));
                    break;
                case "insert":
                    this._completionData.Add(new KeywordCompletionData("into"));
                    break;
                case "truncate":
                    this._completionData.Add(new KeywordCompletionData("table"));
                    break;
                case "begin":
                case "rollback":
                case "commit":
                    this._completionData.Add(new KeywordCompletionData("transaction"));
                    break;
                case "primary":
                case "foreign":
                    this._completionData.Add(new KeywordCompletionData("key"));
                    break;
                case "left":
                case "right":
                case "full":
                    this._completionData.Add(new KeywordCompletionData("join"));
                    this._completionData.Add(new KeywordCompletionData("outer join"));
                    break;
                case "except":
                case "intersect":
                    this._completionData.Add(new KeywordCompletionData("select"));
                    break;
                case "is":
                    this._completionData.Add(new KeywordCompletionData("null"));
                    this._completionData.Add(new KeywordCompletionData("not null"));
                    break;
                default:
                    bRet = false;
                    break;
            }

            return bRet;
        }

        /// <summary>
        /// For a context keyword, this splits the from clause returned by GetTextToParse on
        /// whitespace. A single word is taken as the only table, and its columns are listed. With
        /// several words, each table or view name is collected together with the alias that follows
        /// it, and one entry per object is offered. For example, "orders o" after "where" offers o
        /// for orders. Empty text yields no parts and adds nothing.
        /// </summary>
        private void FillEditorContextItems(TextArea textArea)
        {
            switch (this._token)
            {
                case "where":
                case "on":
                case "by":
                case "=":
                    var parts = this.GetTextToParse(textArea).Split(
                        Utility.WhiteSpaces, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 1)
                    {
                        this.FillColumns(textArea);
                        return;
                    }
                    else
                    {
                        var database = this.Server.GetDatabase(this.Server.Connection.DatabaseName);
                        var joinSelectables = new List<ISelectable>();
                        // The index starts at -1 and is increased before each read. The alias
                        // handling below may move it on one or two more places so that the alias
                        // and "as" are not read as table names. Trace for ["orders","o"]: i
                        // becomes 0 for "orders", and "o" is neither a join token nor a keyword,
                        // so i becomes 1 and the alias is set to o. The loop then ends because 1
                        // is not less than 1.
                        for (var i = -1; i < parts.Length - 1; )
                        {
                            string part = parts[++i];
                            var langProvider = DbStudioMain.DbProviderFactory.GetDbEngineProvider(this.Server).LanguageProvider;
                            if (!langProvider.IsJoinToken(part) &&
                                database.IsSelectable(part))
                            {
                                var sel = database.GetSelectable(part);
                                // A following word that is neither a join token nor a keyword other
                                // than "as" is the alias; after "as", the word after it is used.
                                // Example: "orders as o" gives alias o.
                                if (i < parts.Length - 1)
                                {
                                    string next = parts[i + 1];
                                    if (!langProvider.IsJoinToken(next) && 
                                        (!langProvider.IsKeyword(next) || next.ToLower() == "as"))
                                    {
                                        i++;
                                        if (next.ToLower() == "as")
                                        {
                                            i++;
                                            if (i < parts.Length)
                                            {
                                                next = parts[i];
                                            }
                                        }
                                        sel.Alias = next;
                                    }
                                }
                                joinSelectables.Add(sel);
                            }
                        }

                        foreach (var s in joinSelectables)
                        {
                            // Views and other selectables get different list icons.
                            int imageIndex = ((s is View) ? 6 : 5);
                            _completionData.Add(
                                new DefaultCompletionData(s.Alias, s.Name, imageIndex));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Finds one table or view and lists its columns, each described as "object.column". After
        /// a dot, a token that names a selectable is used directly. Otherwise the from clause is
        /// searched: a single word is the object, or else the word just before the first word equal
        /// to the token is used. So for the clause "orders o" and the token "o", the object is
        /// orders, which lets aliases resolve. A match in first position leaves no object, and
        /// nothing is added.
        /// </summary>
        private void FillColumns(TextArea textArea)
        {
            var database = this.Server.GetDatabase(this.Server.Connection.DatabaseName);
            ISelectable sel = null;
            if (this._charTyped == '.' && database.IsSelectable(_token))
            {
                sel = database.GetSelectable(this._token);
            }
            else
            {
                var parts = this.GetTextToParse(textArea).Split(
                    Utility.WhiteSpaces, StringSplitOptions.RemoveEmptyEntries);
                string objName = string.Empty;
                if (parts.Length == 1)
                {
                    objName = parts[0];
                }
                else
                {
                    for (var i = -1; i < parts.Length - 1; )
                    {
                        // Words are lowercased to compare with the already lowercased token, so
                        // the match ignores case.
                        if (parts[++i].ToLower() == _token)
                        {
                            if (i > 0)
                            {
                                objName = parts[i - 1];
                            }
                            break;
                        }
                    }
                }

                if (objName.Length > 0 && database.IsSelectable(objName))
                {
                    sel = database.GetSelectable(objName);
                }
            }

            if (sel != null)
            {
                foreach (var column in sel.GetColumns())
                {
                    _completionData.Add(new DefaultCompletionData(column.Name, string.Format("{0}.{1}", sel.Name, column.ToString()), 9));
                }
            }
        }

        /// <summary>
        /// Returns the text between the last "from" at or before the caret and the end of the from
        /// clause. That end is the first "where" after it, if the "where" starts at or before the
        /// caret; otherwise it is the position just before the token and the space before it.
        /// Example: "select * from orders o where " with the caret at 29 gives a start of 9 + 5 =
        /// 14, and the "where" at 23 gives "orders o ". The result is empty when there is no "from"
        /// or when the end falls before the start.
        /// </summary>
        private string GetTextToParse(TextArea textArea)
        {
            var kwFrom = "from";
            var kwWhere = "where";
            var doc = textArea.Document.TextContent;
            
            var fromPos = doc.LastIndexOf(kwFrom, 
                textArea.Caret.Offset, 
                StringComparison.InvariantCultureIgnoreCase);
            
            if (fromPos < 0)
                return string.Empty;

            // Skips the keyword and the single character after it, which is assumed to be a
            // separator.
            fromPos += kwFrom.Length + 1;
            var whereIndex = doc.IndexOf(kwWhere, 
                fromPos, StringComparison.InvariantCultureIgnoreCase);
            
            if (whereIndex < 0 || 
                whereIndex > textArea.Caret.Offset)
                whereIndex = textArea.Caret.Offset - _token.Length - 1;
            if (whereIndex < fromPos)
                return string.Empty;
            
            return doc.Substring(fromPos, whereIndex - fromPos);
        }
    }
}
