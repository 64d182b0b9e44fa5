/*
 * Base for factories that return a script generator for a script type.
 */
using DbStudio.Core;

namespace DbStudio.Data.Common.Script
{
    internal abstract class AbstractScriptGeneratorFactory : IScriptGeneratorFactory
    {
        public abstract IScriptGenerator GetScriptGenerator(ScriptType scriptType);
    }

}
