using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
    class TableRenameScriptGenerator : AbstractScriptGenerator
    {
        /// <summary>
        /// The new name is a placeholder to be typed by the user.
        /// </summary>
        public override string Generate(ScriptContext context)
        {
            return $"ALTER TABLE {context.Selectable.SafeNameWithSchema} RENAME TO /* enter new name here */;";
        }
    }
}
