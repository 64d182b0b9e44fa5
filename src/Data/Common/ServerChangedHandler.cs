/*
 * Parameterless callback used to signal that a server has changed.
 */
namespace DbStudio.Data.Common
{
    internal delegate void ServerChangedHandler();
}
