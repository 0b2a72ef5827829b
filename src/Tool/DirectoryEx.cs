/*
 * Picks a directory path that does not exist yet, either by clearing the existing one or by
 * appending a counter suffix.
 */
using System;
using System.IO;

namespace InstallationAssistant.Tool
{
    class DirectoryEx
    {
        /// <summary>
        /// An existing path is deleted recursively when deleteExisting is true. If that delete
        /// throws, or deletion was not asked for, a suffixed name is returned instead. The
        /// directory itself is not created.
        /// </summary>
        public static string GetUniqueEmptyDirectory(string path, bool deleteExisting)
        {
            if (Directory.Exists(path))
            {
                if (deleteExisting == true)
                {
                    try
                    {
                        Directory.Delete(path, true);
                    }
                    catch
                    {
                        path = GetUniqueDirectoryName(path);
                    }
                }
                else
                {
                    path = GetUniqueDirectoryName(path);
                }
            }

            return path;
        }

        /// <summary>
        /// The counter is added to the original path each time: with Setup and Setup_1 present, the
        /// result is Setup_2.
        /// </summary>
        public static string GetUniqueDirectoryName(string path)
        {
            int counter = 1;
            string newName = path;

            while (Directory.Exists(newName))
                newName = String.Format("{0}_{1}", path, counter++);

            return newName;
        }
    }
}
