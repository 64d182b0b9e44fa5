/*
 * Lets a GUI document report its dirty and closable state and save itself.
 */
namespace DbStudio.Gui
{
    internal interface ISaveable
    {
        bool Save();

        bool IsDirty { get; }

        bool CanClose { get; }

        string FileName { get; set; }
    }
}
