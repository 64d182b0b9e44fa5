/*
 * Finds the generator class for a script type by name and falls back to DefaultScriptGenerator
 * when none matches.
 */
using DbStudio.Core;
using DbStudio.Data.Common.Script;
using System;

namespace DbStudio.Data.PostgreSql.Script
{
    internal class PostgreSqlScriptGeneratorFactory : AbstractScriptGeneratorFactory
    {
        const string SG_SUFFIX = "ScriptGenerator";

        string BaseNamespace = "DbStudio.Data.PostgreSql.Script";

        public override IScriptGenerator GetScriptGenerator(ScriptType scriptType)
        {
            // Namespace plus enum name plus suffix: a value named TableDrop gives
            // DbStudio.Data.PostgreSql.Script.TableDropScriptGenerator.
            Type type = FwExtensions.GetTypeEx(BaseNamespace + "." + scriptType.ToString() + SG_SUFFIX);

            if (type != null)
            {
                // Needs a public parameterless constructor; a type that is not a generator yields
                // null here and falls back.
                IScriptGenerator scriptGenerator = Activator.CreateInstance(type) as IScriptGenerator;

                if (scriptGenerator != null)
                {
                    return scriptGenerator;
                }
            }

            return new DefaultScriptGenerator();
        }
    }
}
