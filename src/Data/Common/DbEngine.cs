namespace DbStudio.Data.Common
{
#warning PostgreSql specific
    /// <summary>
    /// Engines this tool can talk to.
    /// </summary>
    internal enum DbEngine
    {
        PostgreSql,
        SqlServer
    }
}
