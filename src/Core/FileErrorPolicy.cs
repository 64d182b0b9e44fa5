/*
 * Enumerates two ways file errors are handled: Inform or ProvideAlternative.
 */
namespace DbStudio.Core
{
    internal enum FileErrorPolicy
    {
        Inform,
        ProvideAlternative
    }
}
