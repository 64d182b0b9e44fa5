/*
 * Declares delegates for passing a file operation as a callback, either with no arguments or with
 * a file name.
 */
namespace DbStudio.Core
{
    internal delegate void FileOperationDelegate();
    internal delegate void NamedFileOperationDelegate(string fileName);
}
