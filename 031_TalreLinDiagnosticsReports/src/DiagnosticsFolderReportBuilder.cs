/*
 * Packs every file under a configured folder in the persistent data directory into a zip archive,
 * then returns the archive's bytes and name and deletes the archive from disk. It also supplies
 * build and device fields as metadata. GetData walks the folder tree through GetFilesRecursively
 * and stores each file under its path relative to the folder. It skips the archive itself and
 * top-level names starting with "Unity" or ".".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace TalreLin.Diagnostics.Reports
{
    public class DiagnosticsFolderReportBuilder : IDiagnosticReportBuilder
    {
        private string SourceFolderPath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, settings.sourceFolder);
            }
        }

        private string SourceTargetFile
        {
            get
            {
                // The archive sits directly in the persistent data directory. The same name plus
                // ".zip" is returned by GetData as the upload file name.
                return Path.Combine(Application.persistentDataPath, settings.fileNameWithoutExtension + ".zip");
            }
        }

        [Serializable]
        public class Settings
        {
            public string sourceFolder;
            public string fileNameWithoutExtension = "DiagnosticsReport";
        }

        private readonly Settings settings;

        public DiagnosticsFolderReportBuilder(Settings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Lazily yields a fixed, ordered set of pairs. Numbers are turned into text with ToString,
        /// and the BuildEnv values are passed through as returned.
        /// </summary>
        public virtual IEnumerable<KeyValuePair<string, string>> GetMetadata()
        {
            yield return new KeyValuePair<string, string>("version", BuildEnv.instance.GetFullVersionNumber());
            yield return new KeyValuePair<string, string>("isEditor", Application.isEditor.ToString());
            yield return new KeyValuePair<string, string>("buildProductId", BuildEnv.instance.GetBuildProductId());
            yield return new KeyValuePair<string, string>("bundleId", BuildEnv.instance.GetPref("BUILD_BUNDLE_ID"));
            yield return new KeyValuePair<string, string>("os", UnityEngine.SystemInfo.operatingSystem);
            yield return new KeyValuePair<string, string>("deviceModel", UnityEngine.SystemInfo.deviceModel);
            yield return new KeyValuePair<string, string>("deviceName", UnityEngine.SystemInfo.deviceName);
            yield return new KeyValuePair<string, string>("processorType", UnityEngine.SystemInfo.processorType);
            yield return new KeyValuePair<string, string>("systemMemorySize", UnityEngine.SystemInfo.systemMemorySize.ToString());
            yield return new KeyValuePair<string, string>("graphicsMemorySize", UnityEngine.SystemInfo.graphicsMemorySize.ToString());
            yield return new KeyValuePair<string, string>("graphicsDeviceName", UnityEngine.SystemInfo.graphicsDeviceName);
            yield return new KeyValuePair<string, string>("graphicsDeviceVendor", UnityEngine.SystemInfo.graphicsDeviceVendor);
            yield return new KeyValuePair<string, string>("graphicsDeviceVersion", UnityEngine.SystemInfo.graphicsDeviceVersion);
            yield return new KeyValuePair<string, string>("graphicsDeviceType", UnityEngine.SystemInfo.graphicsDeviceType.ToString());
        }

        public virtual Tuple<byte[], string> GetData()
        {
            // ZipFile.Open in Create mode refuses an existing file, so a leftover archive from an
            // interrupted earlier run must be removed first.
            if (File.Exists(SourceTargetFile))
                File.Delete(SourceTargetFile);

            // Creating the folder first means a missing folder yields an archive with no entries,
            // rather than the walk failing on a missing directory.
            Directory.CreateDirectory(SourceFolderPath);

            // The walk is lazy, so directories are actually read inside the zip's using block,
            // while entries are added.
            var allFiles = GetFilesRecursively(SourceFolderPath);

            using (var zip = ZipFile.Open(SourceTargetFile, ZipArchiveMode.Create))
            {
                string relativePath = string.Empty;
                foreach (var file in allFiles)
                {
                    // The archive can appear in the walk when the source folder resolves to the
                    // persistent data directory itself. Zipping the open archive into itself is
                    // avoided here.
                    if (file.Equals(SourceTargetFile, StringComparison.OrdinalIgnoreCase))
                        continue;

                    // Strips the folder prefix and leading separators. For example,
                    // ".../Logs/sub/a.txt" under ".../Logs" becomes "sub/a.txt". Only the first
                    // segment is tested below, so "Player.log" is kept, while "UnityLogs/x" and
                    // ".cache/y" are skipped. The check is case-sensitive.
                    relativePath = file.Substring(SourceFolderPath.Length).TrimStart(new[] { '/' }).TrimStart(new[] { '\\' });
                    //Remove log files from unity
                    if (relativePath.StartsWith("Unity") || relativePath.StartsWith("."))
                        continue;
                    zip.CreateEntryFromFile(file, relativePath);
                }
            }

            // The using block has already closed the archive, so its central directory is written
            // before the bytes are read.
            try
            {
                return new Tuple<byte[], string>(File.ReadAllBytes(SourceTargetFile), settings.fileNameWithoutExtension + ".zip");
            }
            finally
            {
                // Runs even if reading fails, so no archive is left behind after any call.
                File.Delete(SourceTargetFile);
            }

        }

        /// <summary>
        /// Breadth-first walk driven by a queue, yielding files one directory at a time. The path
        /// parameter is reused as the current directory.
        /// </summary>
        protected IEnumerable<string> GetFilesRecursively(string path)
        {
            var queue = new Queue<string>();
            queue.Enqueue(path);
            while (queue.Count > 0)
            {
                path = queue.Dequeue();
                try
                {
                    foreach (string subDir in Directory.GetDirectories(path))
                    {
                        queue.Enqueue(subDir);
                    }
                }
                catch (Exception ex)
                {
                    // A directory whose subdirectories can't be listed is logged to stderr. Its
                    // files are still tried, and the walk goes on with the rest of the queue.
                    Console.Error.WriteLine(ex);
                }
                string[] files = null;
                try
                {
                    files = Directory.GetFiles(path);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                }
                if (files != null)
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        yield return files[i];
                    }
                }
            }
        }
    }
}
