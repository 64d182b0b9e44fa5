/*
 * Enumerates three outcomes of a file operation, one of which is saving to an alternative.
 */
namespace DbStudio.Core
{
    internal enum FileOperationResult
    {
        OK,
        Failed,
        SavedAlternatively
    }
}
