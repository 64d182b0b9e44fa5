/*
 * Naming contract shared by objects under a server, including IServer itself, each linking back to
 * its server.
 */
namespace DbStudio.Data
{
    internal interface IServerChild
    {
        string Name { get; set; }

        string FullName { get; }

        string DisplayName { get; }

        string SafeName { get; }

        IServer Server { get; }
    }
}
