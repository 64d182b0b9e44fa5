/*
 * Identifies the two database engines, PostgreSql and SqlServer, that providers can target.
 */
namespace DbStudio.Data.Common
{
    internal enum DbEngine
    {
        PostgreSql,
        SqlServer
    }
}
