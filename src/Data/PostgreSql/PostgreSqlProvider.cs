/*
 * Builds the PostgreSQL set of engine services for one server: completion binding, connection,
 * dashboard, data, feature, expression, language, metadata, script and static providers. Every
 * property getter creates a new instance on each access, so callers that need one shared object
 * must keep the first result themselves. The completion binding and the data, language and
 * metadata providers use the server passed to the IServer constructor, either directly or through
 * its connection string.
 */
using DbStudio.Data.Common;
using DbStudio.Data.PostgreSql.CodeCompletion;

namespace DbStudio.Data.PostgreSql
{
    internal class PostgreSqlProvider : IDbEngineProvider
    {
        /// <summary>
        /// Read by CodeCompletionBinding, DataProvider, LanguageProvider and MetadataProvider, so
        /// those properties need an instance built with the IServer constructor.
        /// </summary>
        private IServer _server;
        private DbEngine _dbEngine;

        #region Constructors

        internal PostgreSqlProvider(IServer server)
        {
            this._server = server;
        }

        /// <summary>
        /// Sets only the engine and leaves _server unassigned. An instance built this way can serve
        /// only the properties that do not read the server.
        /// </summary>
        internal PostgreSqlProvider(DbEngine DbEngine)
        {
            this._dbEngine = DbEngine;
        }

        #endregion

        #region IDbEngineProvider Members

        public DbStudio.Data.CodeCompletion.ICodeCompletionBinding CodeCompletionBinding
        {
            get { return new PostgreSqlCompletionBinding(this._server); }
        }

        public DbStudio.Data.Common.Connection.IConnectionProvider ConnectionProvider
        {
            get { return new DbStudio.Data.PostgreSql.Connection.PostgreSqlConnectionProvider(); }
        }

        public DbStudio.Data.Common.Dashboard.IDashboardMakerFactory DashboardMakerFactory
        {
            get { return new DbStudio.Data.Common.Dashboard.DefaultDashboardMakerFactory(); }
        }

        /// <summary>
        /// The data, language and metadata providers each receive the server's connection string at
        /// the moment the property is read, so a later change to that string affects only providers
        /// fetched afterwards.
        /// </summary>
        public DbStudio.Data.Common.IDataProvider DataProvider
        {
            get { return new PostgreSqlDataProvider(this._server.ConnectionString); }
        }

        public DbStudio.Data.Common.IDbFeatureProvider DbFeatureProvider
        {
            get { return new PostgreSqlDbFeatureProvider(); }
        }

        public DbStudio.Data.Common.Dom.IExpressionFinder ExpressionFinder
        {
            get { return new DbStudio.Data.PostgreSql.Dom.PostgreSqlExpressionFinder(); }
        }
        
        public DbStudio.Data.Common.ILanguageProvider LanguageProvider
        {
            get { return new PostgreSqlLanguageProvider(this._server.ConnectionString); }
        }

        public DbStudio.Data.Common.IMetadataProvider MetadataProvider
        {
            get { return new PostgreSqlMetadataProvider(this._server.ConnectionString); }
        }

        public DbStudio.Data.Common.Script.IScriptGeneratorFactory ScriptGeneratorFactory
        {
            get { return new DbStudio.Data.PostgreSql.Script.PostgreSqlScriptGeneratorFactory(); }
        }

        public DbStudio.Data.Common.IStaticProvider StaticProvider
        {
            get { return new PostgreSqlStaticProvider(); }
        }

        #endregion
    }

}
