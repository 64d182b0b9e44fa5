/*
 * Adds an owning database and a settable alias to a server child.
 */
namespace DbStudio.Data
{
    internal interface IDatabaseChild : IServerChild
    {
        string Alias { get; set; }

        IDatabase Database { get; }
    }
}
