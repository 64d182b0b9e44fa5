/*
 * Returns the generator that matches the requested ScriptType.
 */
namespace DbStudio.Data.Common.Script
{
    internal interface IScriptGeneratorFactory
    {
        IScriptGenerator GetScriptGenerator(ScriptType scriptType);
    }
}
