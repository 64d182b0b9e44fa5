/*
 * Event data for a single file or directory path. FileEventArgs fixes the path and the directory
 * flag at construction, and FileCancelEventArgs adds two writable flags that a handler can set for
 * the code raising the event to read back.
 */
using System;
using System.Windows.Forms;

namespace DbStudio.Core {
    internal class FileEventArgs : EventArgs {
        string fileName;
        bool   isDirectory;

        internal string FileName {
            get {
                return fileName;
            }
        }

        internal bool IsDirectory {
            get {
                return isDirectory;
            }
        }

        internal FileEventArgs(string fileName, bool isDirectory) {
            this.fileName    = fileName;
            this.isDirectory = isDirectory;
        }
    }

    /// <summary>
    /// Cancel and OperationAlreadyDone both start false and are only stored here; what each one
    /// does depends on the code that reads them after the handlers run.
    /// </summary>
    internal class FileCancelEventArgs : FileEventArgs {
        bool cancel;
        bool operationAlreadyDone;

        internal bool Cancel {
            get {
                return cancel;
            }
            set {
                cancel = value;
            }
        }

        internal bool OperationAlreadyDone {
            get {
                return operationAlreadyDone;
            }
            set {
                operationAlreadyDone = value;
            }
        }

        internal FileCancelEventArgs(string fileName, bool isDirectory) : base(fileName, isDirectory) {
        }
    }

}
