/*
 * Event data for a rename or move, carrying the source path, the target path and whether the item
 * is a directory. All three are fixed at construction and are read-only. FileRenamingEventArgs
 * adds two writable flags for a handler to set before the operation is carried out.
 */
using System;
using System.Windows.Forms;

namespace DbStudio.Core {
    internal class FileRenameEventArgs : EventArgs {
        bool   isDirectory;
        string sourceFile;
        string targetFile;
		
        public string SourceFile {
            get {
                return sourceFile;
            }
        }
		
        public string TargetFile {
            get {
                return targetFile;
            }
        }
		
        public bool IsDirectory {
            get {
                return isDirectory;
            }
        }
		
        public FileRenameEventArgs(string sourceFile, string targetFile, bool isDirectory) {
            this.sourceFile  = sourceFile;
            this.targetFile  = targetFile;
            this.isDirectory = isDirectory;
        }
    }

    /// <summary>
    /// Cancel and OperationAlreadyDone start false; this class only stores them, and the raising
    /// code decides what each set flag means for the rename.
    /// </summary>
    internal class FileRenamingEventArgs : FileRenameEventArgs {
        bool cancel;
        bool operationAlreadyDone;
		
        public bool Cancel {
            get {
                return cancel;
            }
            set {
                cancel = value;
            }
        }
		
        public bool OperationAlreadyDone {
            get {
                return operationAlreadyDone;
            }
            set {
                operationAlreadyDone = value;
            }
        }
		
        public FileRenamingEventArgs(string sourceFile, string targetFile, bool isDirectory) : base(sourceFile, targetFile, isDirectory) {
        }
    }

}
