/*
 * Base for script generators: each subclass turns a ScriptContext into SQL text and may use the
 * shared disclaimer and NULL constants.
 */
namespace DbStudio.Data.Common.Script
{
    internal abstract class AbstractScriptGenerator : IScriptGenerator
	{
        /// <summary>
        /// Opens a block comment and leaves it open; DisclaimerFooter closes it, so any statement
        /// written between the two stays commented out.
        /// </summary>
        protected const string DisclaimerHeader = "/* This script is commented to prevent accidental deletion of objects/data.\r\n" +
                                                  "If you really intend to execute this script and are aware of its consequences, remove the comments and run the script.\r\n";
        protected const string DisclaimerFooter = "\n\n*/";
        protected const string IncompleteScriptDisclaimer = "/* This script is not complete, the script generator is still under development. */\n\n";
        protected const string NULL_VALUE = "NULL";

        public abstract string Generate(ScriptContext context);
    }
}
