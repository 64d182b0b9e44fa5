/*
 * Finds a generator by naming convention: this namespace, the script type's name and the
 * ScriptGenerator suffix form a type name that is instantiated, with DefaultScriptGenerator as the
 * fallback.
 */
using System;
using DbStudio.Core;
using DbStudio.Data.Common.Script;

namespace DbStudio.Data.SqlServer.Script
{
	class SqlServerScriptGeneratorFactory : AbstractScriptGeneratorFactory
	{
		const string SG_SUFFIX = "ScriptGenerator";
		
		private string BaseNamespace = "DbStudio.Data.SqlServer.Script";
		
		public override IScriptGenerator GetScriptGenerator(ScriptType scriptType)
		{
			Type type;

			// A script type named TableDrop, for instance, gives
			// DbStudio.Data.SqlServer.Script.TableDropScriptGenerator.
			type = FwExtensions.GetTypeEx(BaseNamespace + "." + scriptType +  SG_SUFFIX);
			if (type != null)
			{
				// Activator needs a parameterless constructor; a found type that is not an
				// IScriptGenerator also falls through to the default.
				IScriptGenerator generator = Activator.CreateInstance(type) as IScriptGenerator;
				if (generator != null)
					return generator;
			}

			return new DefaultScriptGenerator();
		}
	}
}
