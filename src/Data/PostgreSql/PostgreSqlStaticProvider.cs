using DbStudio.Data.Common;

namespace DbStudio.Data.PostgreSql
{
    /// <summary>
    /// Provides static data specific to PostgreSQL
    /// </summary>
    class PostgreSqlStaticProvider : IStaticProvider
    {
        /// <summary>
        /// Indicates the name of the local instance of PostgreSQL
        /// </summary>
        internal const string LOCAL_SERVER = "localhost";

        /// <summary>
        /// Indicates the name of the default database on every PostgreSQL installation
        /// </summary>
        internal const string DEFAULT_DATABASE = "postgres";

        /// <see cref="DbStudio.Data.Common.IStaticProvider.LocalServerName"></see>
        public string LocalServerName
        {
            get
            {
                // Fixed host name; callers that want the local server get this rather than a
                // machine name.
                return LOCAL_SERVER;
            }
        }

        /// <see cref="DbStudio.Data.Common.IStaticProvider.DefaultDatabase"></see>
        public string DefaultDatabase
        {
            get
            {
                // Every PostgreSQL cluster has this database, so it can serve as the initial
                // connection target before any user database is chosen.
                return DEFAULT_DATABASE;
            }
        }
    }
}
