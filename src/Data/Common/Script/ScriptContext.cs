/*
 * Carries the objects a script generator needs. Each constructor stores the object the script is
 * about, then ResolveObjects walks upward from it, schema to database to server, so generators can
 * read Database and Server without setting them. Further constructors add a function family, a
 * script type or a row count on top of the base constructor.
 */
namespace DbStudio.Data.Common.Script
{
    internal class ScriptContext
    {
        public IServer Server { get; set; }
        public IDatabase Database { get; set; }
        public ISchema Schema { get; set; }
        public IExtension Extension { get; set; }
        public ILanguage Language { get; set; }
        public ISelectable Selectable { get; set; }
        public Function Function { get; set; }
        public Procedure Procedure { get; set; }
        public string FunctionFamily { get; set; }
        public long RowCount { get; set; }
        /// <summary>
        /// An int rather than ScriptType; the table select generator compares it with
        /// DbObjectScriptType values.
        /// </summary>
        public int ScriptType { get; set; }

        public ScriptContext(ISchema schema)
        {
            this.Schema = schema;
            ResolveObjects();
        }

        /// <summary>
        /// Here and in the language constructor no schema or database is known, so ResolveObjects
        /// leaves Database and Server null.
        /// </summary>
        public ScriptContext(IExtension extension)
        {
            this.Extension = extension;
            ResolveObjects();
        }

        public ScriptContext(ILanguage language)
        {
            this.Language = language;
            ResolveObjects();
        }

        public ScriptContext(IDatabase database)
        {
            this.Database = database;
            ResolveObjects();
        }

        public ScriptContext(ISchema schema, string functionFamily)
            : this(schema)
        {
            this.FunctionFamily = functionFamily;
        }

        public ScriptContext(ISchema schema, int scriptType)
            : this(schema)
        {
            this.ScriptType = scriptType;
        }

        public ScriptContext(ISelectable selectable)
        {
            this.Selectable = selectable;
            ResolveObjects(selectable);
        }

        public ScriptContext(ISelectable selectable, int scriptType)
            : this(selectable)
        {
            this.ScriptType = scriptType;
        }

        /// <summary>
        /// A variable typed Selectable passed with an int binds to this overload and sets RowCount.
        /// One typed ISelectable binds to the ScriptType overload above, so the declared type of
        /// the argument decides which property receives the number.
        /// </summary>
        public ScriptContext(Selectable selectable, int rowCount)
            : this(selectable)
        {
            this.RowCount = rowCount;
        }

        public ScriptContext(Function function)
        {
            this.Function = function;
            ResolveObjects(function);
        }

        public ScriptContext(Procedure procedure)
        {
            this.Procedure = procedure;
            ResolveObjects(procedure);
        }

        private void ResolveObjects()
        {
            if (Schema != null)
            {
                Database = Schema.Database;
            }

            if (Database != null)
            {
                Server = Database.Server;
            }
        }

        /// <summary>
        /// Same walk as above, except that the schema is first taken from the function, procedure
        /// or selectable.
        /// </summary>
        private void ResolveObjects(ISchemaChild schemaObject)
        {
            if(schemaObject != null)
            {
                this.Schema = schemaObject.Schema;
            }

            if (Schema != null)
            {
                Database = Schema.Database;
            }

            if (Database != null)
            {
                Server = Database.Server;
            }
        }
    }


}
