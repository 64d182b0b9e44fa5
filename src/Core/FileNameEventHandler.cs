/*
 * Declares an event delegate that carries a sender and a FileNameEventArgs.
 */
namespace DbStudio.Core
{
    internal delegate void FileNameEventHandler(object sender, FileNameEventArgs e);
}
