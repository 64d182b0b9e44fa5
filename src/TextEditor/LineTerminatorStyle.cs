/*
 * Names three line-ending conventions: Windows, Macintosh and Unix.
 */
namespace DbStudio.TextEditor
{
    internal enum LineTerminatorStyle
    {
        Windows,
        Macintosh,
        Unix
    }
}
