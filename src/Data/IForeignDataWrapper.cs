namespace DbStudio.Data
{
    /// <summary>
    /// A foreign data wrapper defined in a database.
    /// </summary>
    internal interface IForeignDataWrapper : IDatabaseChild
    {
    }
}
