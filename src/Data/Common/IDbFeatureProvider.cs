/*
 * Reports which DbFeature values an engine supports and whether object names are case sensitive.
 */
namespace DbStudio.Data.Common
{
    internal interface IDbFeatureProvider
    {
        bool IsFeatureSupported(DbFeature dbFeature);

        bool CaseSensitiveObjectNames { get; }
    }
}
