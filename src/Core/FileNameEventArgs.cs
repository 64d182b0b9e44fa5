using System;

namespace DbStudio.Core
{
    /// <summary>
    /// Event data naming one file.
    /// </summary>
    internal class FileNameEventArgs : EventArgs
    {
        public string FileName { get; private set; }

        public FileNameEventArgs(string fileName)
        {
            this.FileName = fileName;
        }
    }
}
