/*
 * Fallback the factory returns when no generator type matches a script type; it ignores the
 * context and yields a fixed SQL comment.
 */
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	/// <summary>
	/// Summary description for DefaultScriptGenerator.
	/// </summary>
	class DefaultScriptGenerator: AbstractScriptGenerator
	{
		public override string Generate(ScriptContext context)
		{
			return "/* Script not available or could not be generated (DefaultScriptGenerator)*/";
		}
	}
}
