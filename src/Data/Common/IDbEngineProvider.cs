/*
 * Bundles the per-engine services behind one object: scripting, connections, metadata, data
 * access, constants, language rules, expression finding, completion, feature checks and
 * dashboards. IServer.DbProvider returns this type, so engine-specific behaviour is reached
 * through a server instance.
 */
using DbStudio.Data.Common.Script;
using DbStudio.Data.Common.Connection;
using DbStudio.Data.Common.Dom;
using DbStudio.Data.CodeCompletion;
using DbStudio.Data.Common.Dashboard;

namespace DbStudio.Data.Common
{
    internal interface IDbEngineProvider
    {
        IScriptGeneratorFactory ScriptGeneratorFactory { get; }

        IConnectionProvider ConnectionProvider { get; }

        IMetadataProvider MetadataProvider { get; }

        IDataProvider DataProvider { get; }

        IStaticProvider StaticProvider { get; }

        ILanguageProvider LanguageProvider { get; }

        IExpressionFinder ExpressionFinder { get; }

        ICodeCompletionBinding CodeCompletionBinding { get; }

        IDbFeatureProvider DbFeatureProvider { get; }

        IDashboardMakerFactory DashboardMakerFactory { get; }
    }
}
