/*
 * Tells callers which kinds of database object the PostgreSQL engine supports, one feature at a
 * time, and reports that object names are case sensitive. Only the kinds listed in the switch
 * return true.
 */
using DbStudio.Data.Common;

namespace DbStudio.Data.PostgreSql
{
    internal class PostgreSqlDbFeatureProvider : IDbFeatureProvider
    {
        public bool CaseSensitiveObjectNames
        {
            get { return true; }
        }

        public bool IsFeatureSupported(DbFeature dbFeature)
        {
            switch (dbFeature)
            {
                case DbFeature.Server:
                case DbFeature.ServerLogin:
                case DbFeature.Job:
                case DbFeature.Database:
                case DbFeature.Schema:
                case DbFeature.Extension:
                case DbFeature.Language:
                case DbFeature.ForeignDataWrapper:
                case DbFeature.Table:
                case DbFeature.View:
                case DbFeature.Function:
                case DbFeature.FunctionOverload:
                case DbFeature.Index:
                case DbFeature.Trigger:
                case DbFeature.ForeignTable:
                    return true;

                // Any other DbFeature value returns false, so a new enum member counts as
                // unsupported until a case is added for it here.
                default:
                    return false;
            }
        }
    }
}
