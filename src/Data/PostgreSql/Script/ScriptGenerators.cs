/*
 * Produces PostgreSQL SQL text for script actions on extensions, languages, functions, databases
 * and views, with one AbstractScriptGenerator subclass per action. Each Generate reads the object
 * it needs from the ScriptContext (Extension, Language, Function or Schema) and returns a string;
 * none of them runs SQL. Many outputs are syntax templates with bracketed options and placeholders
 * such as new_owner, which must be edited before running. Several are wrapped in the inherited
 * disclaimer header and footer, and the function-family generators fan out over every overload
 * that GetFunctionsByFamily returns.
 */
using DbStudio.Data.Common;
using DbStudio.Data.Common.Script;
using Npgsql;
using System.Text;

namespace DbStudio.Data.PostgreSql.Script
{
    /// <summary>
    /// Fallback output that is only a SQL comment, so running it changes nothing.
    /// </summary>
    class DefaultScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            return "/* Script not available or could not be generated */";
        }
    }

    class ExtensionAlterScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DisclaimerHeader);
            // Each ALTER form goes on its own line. The bracketed part and new_version, new_schema
            // and member_object are placeholders to edit.
            sb.AppendFormat("ALTER EXTENSION {0} UPDATE [ TO new_version ];",context.Extension.Name);
            sb.AppendLine();
            sb.AppendFormat("ALTER EXTENSION {0} SET SCHEMA new_schema;", context.Extension.Name);
            sb.AppendLine();
            sb.AppendFormat("ALTER EXTENSION {0} ADD member_object;", context.Extension.Name);
            sb.AppendLine();
            sb.AppendFormat("ALTER EXTENSION {0} DROP member_object;", context.Extension.Name);
            sb.AppendLine();
            sb.AppendLine(DisclaimerFooter);
            return sb.ToString();
        }
    }

    class LanguageDropScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DisclaimerHeader);
            // AppendFormat adds no line break, so the footer text follows the semicolon on the
            // same line.
            sb.AppendFormat("DROP [ PROCEDURAL ] LANGUAGE [ IF EXISTS ] {0} [ CASCADE | RESTRICT ];",context.Language.Name);
            sb.AppendLine(DisclaimerFooter);
            return sb.ToString();
        }
    }

    class LanguageAlterScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DisclaimerHeader);
            // Two alternatives, rename or change owner, with the language's Name inserted as
            // stored in each.
            sb.AppendFormat("ALTER [ PROCEDURAL ] LANGUAGE {0} RENAME TO new_name;",context.Language.Name);
            sb.AppendLine();
            sb.AppendFormat("ALTER [ PROCEDURAL ] LANGUAGE {0} OWNER TO new_owner;", context.Language.Name);
            sb.AppendLine(DisclaimerFooter);
            return sb.ToString();
        }
    }

    class LanguageCreateScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            // Returns the bare statement with no disclaimer, inserting Name rather than a
            // SafeName.
            return string.Format("CREATE [OR REPLACE] LANGUAGE {0};",context.Language.Name);
        }
    }

    class FunctionFamilyDropScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DisclaimerHeader);
            // Writes one DROP for each overload in the family, each ended by a bare line feed; an
            // empty family leaves only the header and footer.
            foreach (Function function in context.Schema.GetFunctionsByFamily(context.FunctionFamily))
            {
                sb.AppendFormat("DROP FUNCTION IF EXISTS {0}.{1};\n", function.Schema.SafeName, function.DisplayName);
            }
            sb.AppendLine(DisclaimerFooter);
            return sb.ToString();
        }
    }

    class FunctionFamilyCreateScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            // No disclaimer is added here; the output of FunctionCreateScriptGenerator for each
            // function is kept as it is.
            Function[] funcs = context.Schema.GetFunctionsByFamily(context.FunctionFamily);
            // One generator is reused for every overload. Each function gets its own context, and
            // the batch separator and a blank line after it.
            IScriptGenerator gen = new FunctionCreateScriptGenerator();
            foreach (Function func in funcs)
            {
                sb.Append(gen.Generate(new ScriptContext(func)));
                sb.Append(context.Server.DbProvider.LanguageProvider.BatchSeparator);
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }

    class FunctionDropScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DisclaimerHeader);
            sb.AppendFormat("DROP FUNCTION IF EXISTS {0}.{1};", context.Function.Schema.SafeName, context.Function.DisplayName);
            sb.AppendLine(DisclaimerFooter);
            return sb.ToString();
        }
    }

    class DatabaseCreateScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            // The incomplete-script disclaimer comes first, and the batch separator is appended
            // straight after the name with no space or line break.
            sb.Append(IncompleteScriptDisclaimer);
            sb.Append("CREATE DATABASE ");
            sb.Append(context.Database.SafeName);
            sb.Append( context.Server.DbProvider.LanguageProvider.BatchSeparator);
            return sb.ToString();
           
        }
    }

    class ExtensionCreateScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
           // IF NOT EXISTS lets the statement succeed when the extension is already installed, and
           // no disclaimer is added.
           return string.Format("CREATE EXTENSION IF NOT EXISTS {0};",context.Extension.Name);
           
        }
    }

    class ExtensionDropScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(DisclaimerHeader);
            sb.AppendFormat("DROP EXTENSION IF EXISTS {0} [ CASCADE | RESTRICT ];",context.Extension.Name);
            sb.AppendLine(DisclaimerFooter);
            return sb.ToString();

        }
    }

    class NewLanguageScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            // A fixed syntax synopsis that uses no context values; name, call_handler and the
            // other lower-case words are placeholders.
            return @"CREATE [ OR REPLACE ] [ PROCEDURAL ] LANGUAGE name;

CREATE [ OR REPLACE ] [ TRUSTED ] [ PROCEDURAL ] LANGUAGE name
HANDLER call_handler [ INLINE inline_handler ] [ VALIDATOR valfunction ]";
        }
    }

    class NewFunctionScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            // Only Creation and Drop produce text, and both are CREATE OR REPLACE samples in the
            // context's schema. Creation gives a function that adds one to an integer, and Drop
            // gives one that returns rows through RETURN QUERY. Any other script type returns an
            // empty string.
            switch (context.ScriptType)
            {
                case DbObjectScriptType.Creation:
                    // The schema's SafeName is the only value filled in, and the $$ quoting
                    // delimits the plpgsql body.
                    sb.AppendFormat(@"CREATE OR REPLACE FUNCTION {0}.increment(i integer) RETURNS integer AS $$
BEGIN
    RETURN i + 1;
END;
$$ LANGUAGE plpgsql; ", context.Schema.SafeName);
                    break;
                case DbObjectScriptType.Drop:
                    sb.AppendFormat(@"CREATE OR REPLACE FUNCTION {0}.get_table (p_pattern VARCHAR) 
RETURNS TABLE (
 col1 VARCHAR,
 col2 INT
) 
AS $$
BEGIN
 RETURN QUERY 
 SELECT col1, col2 FROM table1
 WHERE title ILIKE p_pattern ;
END; $$ 
LANGUAGE plpgsql;", context.Schema.SafeName);
                    break;
            }
            return sb.ToString();
           
        }
    }

    class NewExtensionScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            // A fixed template in which the extension name is left as a comment to replace.
            return @"CREATE EXTENSION [IF NOT EXISTS] /* Enter extension name here */
[ WITH ] [SCHEMA schema_name]
[VERSION version]
[FROM old_version]; ";
        }
    }


	class NewViewScriptGenerator : AbstractScriptGenerator
    {
        public override string Generate(ScriptContext context)
        {
            StringBuilder sb = new StringBuilder();
            // A schema-qualified skeleton: the view and table names are left as comments after the
            // schema prefix, so the output must be edited before it runs.
            sb.AppendFormat("CREATE OR REPLACE VIEW {0}./* Enter view name here */ AS\n",context.Schema.SafeName);
            sb.AppendFormat("SELECT * FROM {0}./* Enter table name here */;", context.Schema.SafeName);
            return sb.ToString();
        }
    }
}
