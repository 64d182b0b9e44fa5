namespace DbStudio.Data
{
    /// <summary>
    /// An extension available in a database.
    /// </summary>
    internal interface IExtension : IDatabaseChild
    {
    }
}
