/*
 * Builds the completion suggestions for a PostgreSQL editor from the word before the caret and the
 * character just typed. GenerateCompletionData chooses a route. A dot lists columns, and known
 * words map to groups of database objects or to follow-up keywords. Any other word falls back to
 * join words, or to keywords and data types. Object groups come from FillServerItems, which reads
 * the server's default database. Alias and column lookups parse the text between the last "from"
 * before the caret and a later "where". Every route appends to the inherited _completionData list
 * and reads the token and typed character stored in fields.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.TextEditor;
using ICSharpCode.TextEditor.Gui.CompletionWindow;
using DbStudio.Core;
using DbStudio.Data.Common;
using DbStudio.Data.CodeCompletion;
using Npgsql;

namespace DbStudio.Data.PostgreSql.CodeCompletion
{
    /// <summary>
    /// The token is fixed at construction, so one instance answers for one word. _charTyped is set
    /// at the start of each GenerateCompletionData call, before any helper reads it.
    /// </summary>
    class PostgreSqlCompletionProvider : AbstractCodeCompletionDataProvider
    {
         /// <summary>
         /// When this is null, FillServerItems returns early for every type except Keyword; the
         /// other helpers dereference it directly.
         /// </summary>
         private IServer _server;
          /// <summary>
          /// Stored trimmed and lower-cased, so every case label and comparison against it is lower
          /// case; for example " FROM " becomes "from".
          /// </summary>
          private String _token;
        /// <summary>
        /// Lets FillColumns tell a dot-triggered lookup apart from a call that arrives through a
        /// where, on, by or = token.
        /// </summary>
        private char _charTyped;

        public PostgreSqlCompletionProvider()
        {
            this.preSelection = string.Empty;
        }
        public PostgreSqlCompletionProvider(IServer server, string token) : this()
        {
            _server = server;
            // The token must not be null, because Trim is called on it directly.
            _token = token.Trim().ToLower();
                
        }

        public IServer Server
        {
            get
            {
                return _server;
            }
        }
        
        protected override void GenerateCompletionData(TextArea textArea, char charTyped)
        {
            // Stored before anything else because FillColumns reads it, whether it is reached from
            // here or through FillEditorContextItems.
            _charTyped = charTyped;
            // A dot means the token names a table, view or alias, so only columns are offered and
            // every keyword route below is skipped.
            if (charTyped == '.')
            {
                this.FillColumns(textArea);
                return;
            }
            // These words map straight to object groups in FillServerItems. Cases with an empty
            // body add nothing at this point; for where, on, by and =, the items come from
            // FillEditorContextItems at the end.
            switch (_token)
            {
                case "database":
                    FillServerItems(CompletionType.Database);
                    break;
                case "from":
                case "join":
                    FillServerItems(CompletionType.Selectable);
                    break;
                case "exec":
                case "execute":
                    FillServerItems(CompletionType.Procedure);
                    FillServerItems(CompletionType.SystemProcedure);
                    break;
                case "function":
                    FillServerItems(CompletionType.Function);
                    break;
                case "table":
                case "into":
                case "update":
                    FillServerItems(CompletionType.Table);
                    break;
                case "view":
                    FillServerItems(CompletionType.View);
                    break;
                case "having":
                    break;
                case "column":
                    break;
                case "constraint":
                    break;
                case "declare":
                    break;
                case "where":
                    break;
                case "on":
                    break;
                case "by":
                    break;
                case "=":
                    break;
                // Any other word is first looked up in the fixed follow-up table. If it is not
                // there, a word that names a table or view in the connected database gets join and
                // where suggestions, and anything else gets all keywords plus data types. For
                // example, "users" (if it is a table) yields "inner join", while "xyz" yields the
                // keyword list.
                default:
                    if (!FillKeywordSpecificItems()) 
                    {
                        if (this.Server.GetDatabase(this.Server.Connection.DatabaseName).IsSelectable(_token))
                            FillServerItems(CompletionType.JoinClause);
                        else
                        {
                          FillServerItems(CompletionType.Keyword);
                          FillServerItems(CompletionType.DataTypes);
                        }
                    }
                    break;
            }
            // An empty token marks the start of a statement. FillKeywordSpecificItems has already
            // added the statement openers through the default case, and procedure groups are added
            // on top of them.
            if (_token == string.Empty)
            {
                FillServerItems(CompletionType.Procedure);
                FillServerItems(CompletionType.SystemProcedure);
            }
            // Runs for every token not followed by a dot, but adds items only for where, on, by
            // and =.
            FillEditorContextItems(textArea);

        }

        /// <summary>
        /// Adds one or more groups chosen by the bits of type. Each flag is tested with a bitwise
        /// AND, so a combined value fills several groups, in the order they appear below.
        /// </summary>
        private void FillServerItems(CompletionType type)
        {
            // Non-keyword groups need a server and then a default database; without them the call
            // adds nothing.
            if (type == CompletionType.None || (this.Server ==null && type != CompletionType.Keyword))
                return;
            // The empty catch swallows any exception during lookup, so the list keeps whatever
            // items were added before the throw and gets no others.
            try
            {
                if (type != CompletionType.Keyword && this.Server.DefaultDatabase == null)
                    return;
                // imageIndex picks the icon for each group: 1 for servers, 5 for databases and
                // tables, 6 for views, 8 for functions and 10 for data types. Keyword items are
                // built without it.
                int imageIndex = 0;
                // Keywords are added only when the EnableKeywordCompletion option is on, even if
                // Keyword was requested.
                if ((type & CompletionType.Keyword) == CompletionType.Keyword && CodeCompletionOptions.EnableKeywordCompletion)
                {
                    imageIndex = 0;
                    foreach (string st in this.Server.DbProvider.LanguageProvider.Keywords)
                    {
                        _completionData.Add(new KeywordCompletionData(st));
                    }
                }
                if ((type & CompletionType.Server) == CompletionType.Server)
                {
                    imageIndex = 1;
                    // Lists every registered PostgreSQL server, not just the current one.
                    foreach(IServer server in ServerManager.GetServers(DbEngine.PostgreSql))
                        _completionData.Add(new ObjectCompletionData(server.FullName, string.Format("Server: {0}",server.ToString()), imageIndex));
                }
                if ((type & CompletionType.Database) == CompletionType.Database)
                {
                    IDatabase[] databases = this.Server.GetDatabases();
                    imageIndex = 5;
                    foreach (IDatabase db in databases)
                    {
                        _completionData.Add(new ObjectCompletionData(db.Name, "Database: " + db.Name, imageIndex));
                    }
                }
                if ((type & CompletionType.DataTypes) == CompletionType.DataTypes)
                {
                    imageIndex = 10;
                    foreach (string st in this.Server.DefaultDatabase.DataTypes)
                    {
                        _completionData.Add(new DefaultCompletionData(st, "", imageIndex));
                    }
                }

                

                // Tables and views pass the bare name first and the schema-qualified name second,
                // and the description also shows the schema-qualified name.
                if ((type & CompletionType.Table) == CompletionType.Table)
                {
                        imageIndex = 5;
                        foreach (Table table in this.Server.DefaultDatabase.Tables)
                        {
                            _completionData.Add(new ObjectCompletionData(table.Name, table.SafeNameWithSchema,"Table: " + table.SafeNameWithSchema, imageIndex));
                        }
                }
                if ((type & CompletionType.View) == CompletionType.View)
                {
                    imageIndex = 6;
                    foreach (View view in this.Server.DefaultDatabase.Views)
                    {
                        _completionData.Add(new ObjectCompletionData(view.Name, view.SafeNameWithSchema, "View: " + view.SafeNameWithSchema, imageIndex));
                    }
                }
                if ((type & CompletionType.Function) == CompletionType.Function)
                {
                    imageIndex = 8;
                    foreach (Function function in this.Server.DefaultDatabase.Functions)
                    {
                        _completionData.Add(new ObjectCompletionData(function.Name, "Function: " + function.SafeNameWithSchema, imageIndex));
                    }
                }
                if ((type & CompletionType.SystemProcedure) == CompletionType.SystemProcedure)
                {
                    imageIndex = 7;
                }

                // Fixed follow-ups for a word that names a table or view: a where clause or one of
                // the join forms.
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
            catch
            {

            }
        }


        /// <summary>
        /// Adds the fixed follow-up words for a known token and returns true. For any other token
        /// it adds nothing and returns false, so the caller can fall back. For example, "group"
        /// adds "by" and returns true.
        /// </summary>
        private bool FillKeywordSpecificItems()
        {
            bool good = true;
            switch (_token)
            {
                // An empty token gets statement-opening words, built as DefaultCompletionData
                // rather than KeywordCompletionData.
                case "":
                    _completionData.Add(new DefaultCompletionData("select"));
                    _completionData.Add(new DefaultCompletionData("insert"));
                    _completionData.Add(new DefaultCompletionData("update"));
                    _completionData.Add(new DefaultCompletionData("delete"));
                    _completionData.Add(new DefaultCompletionData("use"));
                    _completionData.Add(new DefaultCompletionData("create"));
                    _completionData.Add(new DefaultCompletionData("replace"));
                    _completionData.Add(new DefaultCompletionData("drop"));
                    _completionData.Add(new DefaultCompletionData("declare"));
                    _completionData.Add(new DefaultCompletionData("begin"));
                    _completionData.Add(new DefaultCompletionData("exec"));
                    _completionData.Add(new DefaultCompletionData("set"));
                    _completionData.Add(new DefaultCompletionData("go"));
                    break;
                case "create":
                case "alter":
                    _completionData.Add(new KeywordCompletionData("database"));
                    _completionData.Add(new KeywordCompletionData("table"));
                    _completionData.Add(new KeywordCompletionData("view"));
                    _completionData.Add(new KeywordCompletionData("procedure"));
                    _completionData.Add(new KeywordCompletionData("function"));
                    _completionData.Add(new KeywordCompletionData("index"));
                    break;
                case "drop":
                    _completionData.Add(new KeywordCompletionData("database"));
                    _completionData.Add(new KeywordCompletionData("table"));
                    _completionData.Add(new KeywordCompletionData("view"));
                    _completionData.Add(new KeywordCompletionData("procedure"));
                    _completionData.Add(new KeywordCompletionData("function"));
                    _completionData.Add(new KeywordCompletionData("index"));
                    _completionData.Add(new KeywordCompletionData("column"));
                    _completionData.Add(new KeywordCompletionData("constraint"));
                    break;
                case "add":
                    _completionData.Add(new KeywordCompletionData("column"));
                    _completionData.Add(new KeywordCompletionData("constraint"));
                    break;
                case "inner":
                case "outer":
                    _completionData.Add(new KeywordCompletionData("join"));
                    break;
                case "group":
                case "order":
                    _completionData.Add(new KeywordCompletionData("by"));
                    break;
                case "select":
                    _completionData.Add(new KeywordCompletionData("*"));
                    _completionData.Add(new KeywordCompletionData("count(*)"));
                    _completionData.Add(new KeywordCompletionData("distinct"));
                    break;
                case "limit":
                    _completionData.Add(new KeywordCompletionData("1"));
                    _completionData.Add(new KeywordCompletionData("10"));
                    _completionData.Add(new KeywordCompletionData("100"));
                    _completionData.Add(new KeywordCompletionData("1000"));
                    break;
                case "distinct":
                    _completionData.Add(new KeywordCompletionData("*"));
                    break;
                // Matches a token that is exactly one of the words offered in the select case
                // above, and offers "from" after it.
                case "*":
                case "count(*)":
                    _completionData.Add(new KeywordCompletionData("from"));
                    break;
                case "union":
                    _completionData.Add(new KeywordCompletionData("all"));
                    _completionData.Add(new KeywordCompletionData("select"));
                    break;
                case "delete":
                    _completionData.Add(new KeywordCompletionData("from"));
                    break;
                case "insert":
                    _completionData.Add(new KeywordCompletionData("into"));
                    break;
                case "truncate":
                    _completionData.Add(new KeywordCompletionData("table"));
                    break;
                case "begin":
                case "rollback":
                case "commit":
                    _completionData.Add(new KeywordCompletionData("transaction"));
                    break;
                case "primary":
                case "foreign":
                    _completionData.Add(new KeywordCompletionData("key"));
                    break;
                case "left":
                case "right":
                case "full":
                    _completionData.Add(new KeywordCompletionData("join"));
                    _completionData.Add(new KeywordCompletionData("outer join"));
                    break;
                case "except":
                case "intersect":
                    _completionData.Add(new KeywordCompletionData("select"));
                    break;
                case "is":
                    _completionData.Add(new KeywordCompletionData("null"));
                    _completionData.Add(new KeywordCompletionData("not null"));
                    break;

                default:
                    good = false;
                    break;
            }
            return good;
        }

        /// <summary>
        /// For tokens that start a condition (where, on, by, =), offers the tables and views of the
        /// from clause under their aliases, ready for an alias and a dot. Any other token adds
        /// nothing.
        /// </summary>
        private void FillEditorContextItems(TextArea textArea)
        {
            switch (_token)
            {
                case "where":
                case "on":
                case "by":
                case "=":

                    // find the from clause and it's selectables and the columns
                    string str = GetTextToParse(textArea);
                    // Splitting on whitespace turns the from-clause slice into words; for example,
                    // "users u join orders as o" becomes six tokens.
                    string[] tokens = str.Split(Utility.WhiteSpaces, StringSplitOptions.RemoveEmptyEntries);
                    // A single word means the from clause names one source with no alias, so its
                    // columns are offered directly instead.
                    if (tokens.Length==1)
                    {
                        FillColumns(textArea);
                        return;
                    }
                    // Names are resolved against the database of the open connection, not against
                    // the server's default database.
                    IDatabase db = this.Server.GetDatabase(this.Server.Connection.DatabaseName);
                    List<ISelectable> selectables = new List<ISelectable>();
                    // The index starts at -1 and is pre-incremented on read, so each pass reads
                    // the next unread word. The alias step below moves it further, so an alias and
                    // its "as" are never taken as sources. Tracing "users u join orders as o":
                    // users takes alias u, join is skipped, and orders takes alias o, which leaves
                    // two selectables.
                    for(int iIndex =-1; iIndex < tokens.Length-1; )
                    {
                        string tok = tokens[++iIndex];
                        // The language provider is fetched for each word and decides which words
                        // count as join words and keywords.
                        ILanguageProvider langProvider = DbStudioMain.DbProviderFactory.GetDbEngineProvider(this.Server).LanguageProvider;
                        if (!langProvider.IsJoinToken(tok) && db.IsSelectable(tok))
                        {
                            
                            ISelectable selectable = db.GetSelectable(tok);
                            // get alias
                            if (iIndex < tokens.Length - 1)
                            {
                                string alias = tokens[iIndex + 1];

                                // The next word counts as an alias only when it is neither a join
                                // word nor a keyword other than "as". For example, in "users u join"
                                // the alias is "u", while in "users join" no alias is set.
                                if (!langProvider.IsJoinToken(alias) && (!langProvider.IsKeyword(alias) || alias.ToLower() == "as"))
                                {
                                    iIndex++;
                                    // consider the "as" keyword
                                    if (alias.ToLower() == "as")
                                    {
                                        // After "as" the real alias is one word further on, where
                                        // the index now points. If "as" is the last word, the alias
                                        // stays "as".
                                        iIndex++;
                                        if (iIndex < tokens.Length)
                                            alias = tokens[iIndex];

                                    }
                                        selectable.Alias = alias;
                                }
                            }
                            // A source is listed even when no alias follows it.
                            selectables.Add(selectable);                            
                        }
                    }
                    foreach (ISelectable selectable in selectables)
                    {
                        // Icon 6 for views and 5 for anything else. The alias is the inserted text
                        // and the real name is the description.
                        int imageIndex = selectable is View ? 6 : 5;
                        _completionData.Add(new DefaultCompletionData(selectable.Alias, selectable.Name, imageIndex));
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds the columns of one table or view, each with icon 9. After a dot, the token itself
        /// must name the source. Otherwise, or when the token is an alias, the from clause is
        /// parsed and the word just before the token's first occurrence is used, so in "from users
        /// u" the token "u" resolves to "users".
        /// </summary>
        private void FillColumns(TextArea textArea)
        {
            IDatabase db = this.Server.GetDatabase(this.Server.Connection.DatabaseName);
            ISelectable selectable = null;
            // A dot after an alias such as "u" fails this test and falls through to the alias
            // search.
            if (_charTyped == '.' && db.IsSelectable(_token))
            {
                selectable = db.GetSelectable(_token);
            }
            else
            {
                // find the from clause, find preceeding selectable
                string tokenToSearch = GetTextToParse(textArea);
                string[] tokens = tokenToSearch.Split(Utility.WhiteSpaces, StringSplitOptions.RemoveEmptyEntries);
                string valueToSearchFor = string.Empty;
                // A single word in the from clause is taken as the source, whatever the token is.
                if (tokens.Length == 1)
                    valueToSearchFor = tokens[0];
                else
                {
                    // Lower-cased words are compared with the already lower-cased token, and the
                    // first match wins. A match on the first word has no word before it, so
                    // nothing is resolved.
                    for (int iIndex = -1; iIndex < tokens.Length-1; )
                    {
                        if (tokens[++iIndex].ToLower() == _token)
                        {
                            if (iIndex <= 0)
                                break;
                            valueToSearchFor = tokens[iIndex - 1];
                            break;
                        }
                    }
                }
                // An empty or unknown name leaves selectable null, and no columns are added.
                if (valueToSearchFor.Length > 0 && db.IsSelectable(valueToSearchFor))
                    selectable = db.GetSelectable(valueToSearchFor);
            }
            if (selectable != null)
            {
                foreach (Column column in selectable.GetColumns())
                {
                    // The description joins the source name and the column's ToString text with a
                    // dot.
                    _completionData.Add(new DefaultCompletionData(column.Name, string.Format("{0}.{1}", selectable.Name, column.ToString()), 9));
                }
            }


        }

        /// <summary>
        /// Returns the text after the last "from" at or before the caret, ending at the next
        /// "where" if that lies before the caret; both searches ignore case. Returns empty when
        /// there is no "from" or the slice would have negative length. For "from t1 where" with the
        /// caret at 13: sIndx is 0+4+1=5, "where" is at 8, and the result is "t1 ".
        /// </summary>
        private string GetTextToParse(TextArea textArea)
        {
            const string sFrom = "from";
            const string sWhere = "where";
            string sTxt = textArea.Document.TextContent;
            int sIndx = sTxt.LastIndexOf(sFrom, textArea.Caret.Offset, StringComparison.InvariantCultureIgnoreCase);
            if (sIndx < 0)
                return string.Empty;
            // Skips "from" plus one more character, the separator after it.
            sIndx = sIndx + sFrom.Length + 1;
            int eIndx = sTxt.IndexOf(sWhere, sIndx, StringComparison.InvariantCultureIgnoreCase);

            // A "where" past the caret, or none at all, belongs to another statement. In that case
            // the slice ends before the token and the space in front of it; a token right after
            // "from" leaves nothing between them.
            if (eIndx < 0 || eIndx > textArea.Caret.Offset)
                eIndx = textArea.Caret.Offset - _token.Length - 1;
            // Keeps Substring from being called with a negative length.
            if (eIndx < sIndx)
                return string.Empty;

            return sTxt.Substring(sIndx, eIndx - sIndx);

        }

    }
}
