/*
 * Returns an UPDATE template for the context's table, with the SET assignments left blank and the
 * WHERE condition as a placeholder comment.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for TableUpdateScriptGenerator.
	/// </summary>
	class TableUpdateScriptGenerator : AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
            return $"UPDATE {context.Selectable.SafeNameWithSchema }\nSET = \nWHERE /* specify condition here */;";
		}
	}
}
