/*
 * Languages the editor can handle, grouped by hundreds: SQL dialects in the 100s, C# at 200 and
 * JSON at 300.
 */
namespace DbStudio.TextEditor
{
    internal enum EditorLanguage
    {
        None,
        PostgreSql = 100,
        SqlServer = 101,
        MySql = 102,
        Oracle = 103,
        CSharp = 200,
        Json = 300
    }
}
