/*
 * Stores per-document verification results as a JSON file under the log folder, and builds a
 * SHA-256 fingerprint of the project's state. Load reads and checks the stored cache, and falls
 * back to a fresh empty CacheData when anything is wrong. Save writes through a temporary file.
 * BuildFingerprint combines size and write-time signatures of project files and folders with the
 * sorted script references. BuildSnapshot, BuildDocumentKey and GetDocumentPath all normalise the
 * relative path first, so that forward or backward slashes and leading separators give the same
 * key and path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Verification.Results;
using VerifyCacheModel;

namespace VerifyCache
{
    internal sealed class VerifyCacheService
    {
        /// <summary>
        /// Stamped into every new CacheData and compared on Load, so a stored cache with any other
        /// version is discarded instead of migrated.
        /// </summary>
        internal const int CurrentDocumentSnapshotVersion = 1;

        private static readonly JsonSerializerOptions ScaffoldJsonSerializerOptions = new()
        {
            WriteIndented = true
        };

        public string VerifyFolder =>
            System.IO.Path.Combine(Paths.DefaultLogFolderPath, "Verify");

        public string CacheFilePath =>
            System.IO.Path.Combine(VerifyFolder, "verify-cache.json");

        public CacheData Load()
        {
            try
            {
                if (!File.Exists(CacheFilePath))
                {
                    return new CacheData();
                }

                string json = File.ReadAllText(CacheFilePath, System.Text.Encoding.UTF8);
                CacheData cache = JsonSerializer.Deserialize<CacheData>(json, ScaffoldJsonSerializerOptions);
                // A JSON literal null deserializes to a null object, and a version mismatch is
                // treated the same way: both produce a fresh empty cache.
                if (cache == null || cache.Version != CurrentDocumentSnapshotVersion)
                {
                    return new CacheData();
                }

                // The constructor already creates this dictionary, so a null here comes only from
                // an explicit null in the JSON. It is replaced with a case-insensitive dictionary.
                if (cache.Documents == null)
                {
                    cache.Documents = new Dictionary<string, FileVerification>(StringComparer.OrdinalIgnoreCase);
                }

                return cache;
            }
            catch
            {
                // Any failure, such as an unreadable file or malformed JSON, is swallowed and
                // gives an empty cache. Save, by contrast, lets exceptions propagate.
                return new CacheData();
            }
        }

        public void Save(CacheData cache)
        {
            if (cache == null)
            {
                return;
            }

            Directory.CreateDirectory(VerifyFolder);
            string tempPath = CacheFilePath + ".tmp";
            string json = JsonSerializer.Serialize(cache, ScaffoldJsonSerializerOptions);
            // The cache is written fully to the .tmp file first, so a failure during serialization
            // or writing leaves the existing cache file untouched.
            File.WriteAllText(tempPath, json, System.Text.Encoding.UTF8);
            File.Copy(tempPath, CacheFilePath, true);
            File.Delete(tempPath);
        }

        public string BuildFingerprint()
        {
            // Each entry is label:signature. A missing file or folder contributes an empty
            // signature, but its label is still hashed.
            List<string> entries = new List<string>
            {
                $"verify-cache-version:{CurrentDocumentSnapshotVersion}",
                $"suite-version:{typeof(VerifyCacheService).Assembly.GetName().Version?.ToString()}",
                $"project-settings:{BuildFileSignature(ProjectSettingsHandler.ProjectSettingsPath)}",
                $"project-info:{BuildFileSignature(Paths.ProjectInfoPath)}",
                $"tags:{BuildDirectorySignature(Paths.TagsPath)}",
                $"datatypes:{BuildDirectorySignature(Paths.UDTPath)}",
                $"tag-groups:{BuildDirectorySignature(Paths.TagsGroupPath)}",
                $"templates:{BuildDirectorySignature(Paths.TemplatesPath)}",
                $"function-library:{BuildDirectorySignature(Paths.FunctionLibraryPath)}",
                $"services:{BuildDirectorySignature(Paths.ServicePath)}",
                $"events:{BuildDirectorySignature(Paths.EventsPath)}"
            };

            // A null reference map counts as empty. The references are sorted by key, ignoring
            // case, so dictionary ordering cannot change the hash.
            Dictionary<string, string> references = ProjectSettingsHandler.ScriptReferences ?? new Dictionary<string, string>();
            IEnumerable<string> refs = references
                .OrderBy(item => item.Key, StringComparer.OrdinalIgnoreCase)
                .Select(item => $"{item.Key}={item.Value}");
            entries.Add("script-references:" + string.Join("|", refs));

            return ComputeFingerprint(string.Join("\n", entries));
        }

        public FileVerification BuildSnapshot(IEditor document, string relativePath, string codeText, bool success)
        {
            // Checksum is the document file's length:ticks signature, not a hash of its content.
            // It is empty when the document is null or its file is missing.
            string normalizedRelativePath = NormalizeRelativePath(relativePath);

            return new FileVerification
            {
                AbsolutePath = document?.DocDirectory ?? string.Empty,
                RelativePath = normalizedRelativePath,
                Checksum = BuildFileSignature(GetDocumentPath(document, normalizedRelativePath)),
                ErrorMessage = codeText ?? string.Empty,
                Success = success,
                VerifiedAt = DateTimeOffset.UtcNow
            };
        }

        public static string BuildDocumentKey(IEditor document, string relativePath)
        {
            // For example, DocDirectory "D:\Docs" with relativePath "/a/b" gives the key
            // "D:\Docs|a\b".
            return (document?.DocDirectory ?? string.Empty) + "|" + NormalizeRelativePath(relativePath);
        }

        public static string NormalizeRelativePath(string relativePath)
        {
            if (string.IsNullOrWhiteSpace(relativePath))
            {
                return string.Empty;
            }

            // Blank input gives an empty string. For example, "/scripts/Main" becomes
            // "scripts\Main".
            return relativePath.Replace('/', '\\').TrimStart('\\');
        }

        public static string GetDocumentPath(IEditor document, string relativePath)
        {
            if (document == null)
            {
                return string.Empty;
            }

            string normalizedRelativePath = NormalizeRelativePath(relativePath);
            string extension = document.Extention;
            // The editor's extension is appended after a dot, so "scripts\Main" with extension
            // "ext" becomes "scripts\Main.ext" before it is combined with document.Path.
            string fileName = normalizedRelativePath + "." + extension;
            string combinedPath = Paths.FormPath(document.Path, fileName);
            return combinedPath;
        }

        private static string BuildDirectorySignature(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            // Files are enumerated recursively and sorted case-insensitively, which keeps the text
            // fed to the hash in a stable order.
            foreach (string filePath in Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).OrderBy(item => item, StringComparer.OrdinalIgnoreCase))
            {
                FileInfo file = new FileInfo(filePath);
                // The root prefix is removed so that only the relative part is hashed; moving the
                // whole folder leaves the signature unchanged.
                sb.Append(filePath.Substring(path.Length).TrimStart(System.IO.Path.DirectorySeparatorChar));
                sb.Append('|');
                sb.Append(file.Length);
                sb.Append('|');
                sb.Append(file.LastWriteTimeUtc.Ticks);
                sb.AppendLine();
            }

            return ComputeFingerprint(sb.ToString());
        }

        private static string BuildFileSignature(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return string.Empty;
            }

            FileInfo file = new FileInfo(path);
            // This is not hashed. For example, a 1024-byte file gives "1024:" followed by its UTC
            // write-time ticks.
            return file.Length + ":" + file.LastWriteTimeUtc.Ticks;
        }

        private static string ComputeFingerprint(string value)
        {
            using SHA256 sha = SHA256.Create();
            byte[] data = Encoding.UTF8.GetBytes(value ?? string.Empty);
            // The result is the 64-character uppercase hex form of the SHA-256 digest of the UTF-8
            // bytes. A null input hashes as empty text.
            return Convert.ToHexString(sha.ComputeHash(data));
        }

        public VerifyCacheService()
        {
        }
    }
}

namespace VerifyCacheModel
{
    /// <summary>
    /// The root object of the cache JSON: a format version, the stored fingerprint, and the
    /// verification results, keyed case-insensitively.
    /// </summary>
    internal sealed class CacheData
    {
        public int Version { get; set; }
        public string Fingerprint { get; set; }
        public Dictionary<string, FileVerification> Documents { get; set; }

        /// <summary>
        /// Properties absent from the JSON keep these defaults after deserialization, so a file
        /// without Documents still yields an empty dictionary.
        /// </summary>
        public CacheData()
        {
            Version = VerifyCache.VerifyCacheService.CurrentDocumentSnapshotVersion;
            Fingerprint = string.Empty;
            Documents = new Dictionary<string, FileVerification>(StringComparer.OrdinalIgnoreCase);
        }
    }
}
