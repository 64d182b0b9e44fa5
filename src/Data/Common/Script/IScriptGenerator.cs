/*
 * Produces script text from a given ScriptContext.
 */
namespace DbStudio.Data.Common.Script
{
    internal interface IScriptGenerator
    {
        string Generate(ScriptContext context);
    }
}
