/*
 * Exposes an engine's local server name and its default database name.
 */
namespace DbStudio.Data.Common
{
    internal interface IStaticProvider
    {
        string LocalServerName { get; }

        string DefaultDatabase { get; }
    }
}
