namespace DbStudio.Data
{
    /// <summary>
    /// A procedural language installed in a database.
    /// </summary>
    internal interface ILanguage : IDatabaseChild
    {
    }
}
