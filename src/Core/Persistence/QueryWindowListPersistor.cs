/*
 * Keeps the set of open query windows across sessions. SaveQueries writes each window's text to
 * its own file in the temp folder, and records its name, path, flags, connection and language in
 * an XML list file. GetSavedQueries reads that list, takes each window's text from the temp copy
 * or from its saved file, and then deletes the temp folder's top-level .sql files. Because reading
 * clears those copies, a second read with no save in between brings back dirty or never-saved
 * windows with empty text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;

namespace DbStudio.Core.Persistence
{
    internal static class QueryWindowListPersistor
    {
        private static string TempFilesPath;

        /// <summary>
        /// The path is read once, on first use of the class, so later changes to
        /// EnvironmentService.TempFilesFolder are not seen; the list file path, by contrast, is
        /// read on every call.
        /// </summary>
        static QueryWindowListPersistor()
        {
            TempFilesPath = EnvironmentService.TempFilesFolder;
        }

        internal static void SaveQueries(SavedQuery[] queries)
        {
            if (!Directory.Exists(TempFilesPath))
            {
                Directory.CreateDirectory(TempFilesPath);
            }

            if (File.Exists(EnvironmentService.QueryWindowListFile))
            {
                File.Delete(EnvironmentService.QueryWindowListFile);
            }

            XDocument xDoc = new XDocument(new XElement("Files"));
            XElement root = xDoc.Root;

            foreach (SavedQuery query in queries)
            {
                // Each text file sits directly in the temp folder under the query's FileName, so
                // two queries with the same FileName share one file and the later text wins.
                string path = Path.Combine(TempFilesPath, query.FileName);
                // Deleting first makes the append below write fresh text rather than add to the
                // old file.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                File.AppendAllText(path, query.Text);

                // Every value here must be non-null, because XAttribute throws on a null value.
                // The two flags are written as "true" or "false".
                root.Add(new XElement[] {
                    new XElement("File",
                        new XAttribute("name", query.FileName),
                        new XAttribute("path", query.FilePath),
                        new XAttribute("isSaved", query.IsSaved),
                        new XAttribute("isDirty", query.IsDirty),
                        new XAttribute("connectionName", query.ConnectionName),
                        new XAttribute("language", query.Language))});
            }

            xDoc.Save(EnvironmentService.QueryWindowListFile);
        }

        /// <summary>
        /// Returns an empty array when the temp folder is missing, and in that case deletes
        /// nothing. When only the list file is missing, it still returns an empty array but clears
        /// the .sql files.
        /// </summary>
        internal static SavedQuery[] GetSavedQueries()
        {
            List<SavedQuery> list = new List<SavedQuery>();
            if (Directory.Exists(TempFilesPath))
            {
                if (File.Exists(EnvironmentService.QueryWindowListFile))
                {
                    XDocument xDoc = XDocument.Load(EnvironmentService.QueryWindowListFile);

                    IEnumerable<XElement> files = xDoc.Root.Descendants("File");

                    if (files != null)
                    {
                        foreach (XElement file in files)
                        {
                            // Only the last path segment is kept, so a stored name "sub/a.sql"
                            // looks up "a.sql" in the temp folder.
                            string fileName = Path.GetFileName(file.Attribute("name")?.Value);
                            string filePath = file.Attribute("path")?.Value;
                            string fileText = string.Empty;
                            // A missing attribute gives null, which Convert.ToBoolean maps to
                            // false. Text other than true or false, in any letter case, throws a
                            // FormatException.
                            bool isSaved = Convert.ToBoolean(file.Attribute("isSaved")?.Value);
                            bool isDirty = Convert.ToBoolean(file.Attribute("isDirty")?.Value);
                            string language = file.Attribute("language")?.Value;
                            string connectionName = file.Attribute("connectionName")?.Value;

                            // An empty directory part means the query was never saved to disk, and
                            // a changed text differs from its file, so either text comes from the
                            // temp copy. A missing path attribute on an unchanged window makes
                            // GetDirectoryName return null and this line throw.
                            if (isDirty || Path.GetDirectoryName(filePath).Length == 0)
                            {
                                string path = Path.Combine(TempFilesPath, fileName);
                                fileText = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
                            }
                            else
                            {
                                fileText = File.Exists(filePath) ? File.ReadAllText(filePath) : string.Empty;
                            }

                            list.Add(new SavedQuery
                            {
                                FileName = fileName,
                                FilePath = filePath,
                                Text = fileText,
                                IsSaved = isSaved,
                                IsDirty = isDirty,
                                Language = language,
                                ConnectionName = connectionName
                            });
                        }
                    }
                }

                // clear temp dir sql files
                DirectoryInfo tempDirInfo = new DirectoryInfo(TempFilesPath);
                // Only top-level files ending in .sql are removed, so temp copies with other
                // extensions stay behind.
                foreach (FileInfo fileInfo in tempDirInfo.GetFiles("*.sql", SearchOption.TopDirectoryOnly))
                {
                    fileInfo.Delete();
                }
            }

            return list.ToArray();
        }

    }
}
