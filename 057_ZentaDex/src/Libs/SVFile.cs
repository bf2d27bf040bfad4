/*
 * Exposes file and directory operations to scripts, resolving each path argument against
 * Paths.ProjectPath with Path.Combine, so a relative path lands in the project folder and a rooted
 * path is used as given. Most failures are caught and logged at DEBUG level through RuntimeLogger,
 * and the method then returns an empty string, 0, false or an empty collection instead of
 * throwing. The path-less overloads act on a file chosen earlier by Open, whose resolved path and
 * overwrite flag sit in static fields, while the other overloads take the path on every call.
 * Before Open has stored a path, the path-less calls log an error and do nothing. Operations
 * offered with and without a bool result share one private helper, and the out parameter receives
 * that helper's return value.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZentaDex.Libs
{
    /// <summary>
    /// Holds only static members, and the abstract modifier keeps it from being instantiated. The
    /// path-less overloads share the state below, so calls from different threads see the same
    /// chosen file and overwrite flag, even though the reader and writer fields are per thread.
    /// </summary>
    [BriteDex]
    public abstract class SVFile
    {
        /// <summary>
        /// Kept per thread, so two scripts running at the same time each use their own writer
        /// field. Each write opens the writer and closes it again before returning; no
        /// handle stays open between calls.
        /// </summary>
        [ThreadStatic]
        private static StreamWriter fileWriter = null;
        /// <summary>
        /// Per-thread reader used by the path-less read methods. Each of them assigns a new
        /// StreamReader and closes it when its loop ends, and the field then keeps the closed
        /// instance rather than being reset to null.
        /// </summary>
        [ThreadStatic]
        private static StreamReader fileReader = null;

        /// <summary>
        /// Set by Open. The path-less Write and WriteLine pass its negation as StreamWriter's
        /// append argument, so true makes each write replace the whole file instead of adding to
        /// it. It is not per thread, so one script's Open changes the mode for all of them.
        /// </summary>
        private static bool fileOverride = false;
        /// <summary>
        /// Resolved path of the file chosen by Open, or null before any Open. The path-less methods
        /// test it for null or empty first. Move, with only a destination, updates it so that later
        /// calls follow the moved file. Like fileOverride, it is shared across threads.
        /// </summary>
        private static string filePath = null;

        /// <summary>
        /// Selects the file that the path-less methods work on and records the overwrite mode. It
        /// returns true only when the file already existed. A missing file is created empty and the
        /// result is false, and false is also returned after a logged exception. Example:
        /// Open("log.txt", true) on an existing log.txt empties it and returns true, while on a
        /// missing one it creates log.txt and returns false.
        /// </summary>
        public static bool Open(string filePath, bool overwrite)
        {
            string log;
            bool ret = false;

            // Stored before anything can fail, so the mode changes even when the path later proves
            // unusable.
            SVFile.fileOverride = overwrite;

            // Runs outside the try, so a null filePath makes Path.Combine throw to the caller
            // instead of being logged. Inside this method the name filePath means the parameter,
            // which is why the shared field is always written as SVFile.filePath.
            filePath = Path.Combine(Paths.ProjectPath, filePath);
            SVFile.filePath = filePath;

            try
            {
                if (File.Exists(SVFile.filePath))
                {
                    if (overwrite)
                    {
                        // A StreamWriter opened without the append flag truncates the existing
                        // file to zero length. Closing it at once leaves no handle open.
                        fileWriter = new StreamWriter(SVFile.filePath);
                        fileWriter.Close();
                        fileWriter.Dispose();
                        fileWriter = null;
                    }

                    ret = true;
                }
                else
                {
                    // Creates the missing file empty. The result stays false in this branch.
                    fileWriter = new StreamWriter(SVFile.filePath);
                    fileWriter.Close();
                    fileWriter.Dispose();
                    fileWriter = null;
                }
            }
            catch (Exception ex)
            {
                // By this point both shared fields are already set, so later path-less calls still
                // target this path even though Open failed.
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.Open", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }

            return ret;
        }

        /// <summary>
        /// Writes text plus the writer's line terminator to the file chosen by Open. With overwrite
        /// off the line is appended. With overwrite on, each call rewrites the file, so
        /// WriteLine("a") followed by WriteLine("b") leaves only "b" and its terminator.
        /// </summary>
        public static void WriteLine(string text)
        {
            try
            {
                // Empty only until Open has run, because Open always stores a combined path.
                if (string.IsNullOrEmpty(filePath))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                    return;
                }
                else
                {
                    // The file is not recreated here. If it was deleted after Open, the call logs
                    // the same no-file error and writes nothing.
                    if (File.Exists(filePath))
                    {
                        // A fresh writer is made for each call and closed right after, so the file
                        // is not held open between script calls. The append argument is the
                        // inverse of the overwrite flag.
                        fileWriter = new StreamWriter(filePath, !fileOverride);

                        fileWriter.WriteLine(text);

                        fileWriter.Close();
                        fileWriter.Dispose();
                        fileWriter = null;
                    }
                    else
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                string log = String.Format(StringTable.SVFunction_Exception, "SVFile.WriteLine", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }
        }

        /// <summary>
        /// Appends text and a CRLF pair by reading the whole file and writing it all back, so the
        /// cost grows with file size. The file must already exist: ReadAllText throws
        /// FileNotFoundException for a missing one, which is logged and leaves nothing created.
        /// Example: a file holding "a\r\n" becomes "a\r\nb\r\n" after WriteLine(path, "b").
        /// </summary>
        [DrasaLin("void WriteLine(string filePath, string text)", "PHIFunctionLibrary_PHIFile_writeLine1")]
        public static void WriteLine(string filePath, string text)
        {
            try
            {
                // The parameter is reassigned to the resolved path. The shared path stored by Open
                // is never touched by the path-taking overloads.
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                string fileSave = File.ReadAllText(filePath) + text + "\r\n";

                File.WriteAllText(filePath, fileSave);
            }
            catch (Exception ex)
            {
                string log = String.Format(StringTable.SVFunction_Exception, "SVFile.WriteLine", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }
        }

        /// <summary>
        /// Despite its name, this ends the text with CRLF just like WriteLine. The only difference
        /// is that the terminator here is always "\r\n" rather than the writer's NewLine. Whether
        /// the file is appended to or replaced follows fileOverride exactly as in WriteLine.
        /// </summary>
        public static void Write(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                    return;
                }
                else
                {
                    if (File.Exists(filePath))
                    {
                        // Added before the writer opens, so an overwrite-mode Write leaves the
                        // file holding just text plus CRLF.
                        text += "\r\n";

                        fileWriter = new StreamWriter(filePath, !fileOverride);

                        fileWriter.Write(text);

                        fileWriter.Close();
                        fileWriter.Dispose();
                        fileWriter = null;
                    }
                    else
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                string log = String.Format(StringTable.SVFunction_Exception, "SVFile.Write", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }
        }

        /// <summary>
        /// Unlike the path-less Write, this adds no line break: Write(path, "a") followed by
        /// Write(path, "b") yields "ab". It also needs an existing file and rewrites the whole
        /// content on each call.
        /// </summary>
        [DrasaLin("void Write(string filePath, string text)", "PHIFunctionLibrary_PHIFile_write1")]
        public static void Write(string filePath, string text)
        {
            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                string fileSave = File.ReadAllText(filePath) + text;

                File.WriteAllText(filePath, fileSave);
            }
            catch (Exception ex)
            {
                string log = String.Format(StringTable.SVFunction_Exception, "SVFile.Write", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }
        }

        /// <summary>
        /// Counts lines by reading them one at a time until EndOfStream, so only one line is held
        /// in memory. An empty file gives 0, and a trailing line break adds no extra line:
        /// "a\r\nb\r\n" and "a\r\nb" both count 2. Any failure returns 0, which cannot be told
        /// apart from an empty file.
        /// </summary>
        public static int LineCount()
        {
            int cont = 0;

            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                    cont = 0;
                }
                else
                {
                    if (File.Exists(filePath))
                    {
                        fileReader = new StreamReader(filePath);

                        // EndOfStream is checked before each ReadLine, so an empty file never
                        // enters the loop.
                        while (!fileReader.EndOfStream)
                        {
                            fileReader.ReadLine();

                            cont++;
                        }

                        fileReader.Close();
                    }
                    else
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                        cont = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                string log = String.Format(StringTable.SVFunction_Exception, "SVFile.LineCount", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
                
                cont = 0;
            }

            return cont;
        }

        /// <summary>
        /// Gives the same count as the path-less version, but ReadAllLines loads every line into
        /// memory first. A missing file throws, is logged, and yields 0.
        /// </summary>
        [DrasaLin("int LineCount(string filePath)", "PHIFunctionLibrary_PHIFile_linecount1")]
        public static int LineCount(string filePath)
        {
            string log;
            int cont;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                cont = File.ReadAllLines(filePath).Length;
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.LineCount", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                cont = 0;
            }

            return cont;
        }

        /// <summary>
        /// Returns the line at zero-based index line of the file chosen by Open, reading only as
        /// far as that line. An index past the end, or below zero, matches no line and returns an
        /// empty string without any log, so it looks the same as a blank line. Example: for
        /// "x\ny\nz", 1 gives "y" and 3 gives "".
        /// </summary>
        public static string ReadLine(int line)
        {
            string buffer;
            string leitura;
            int cont = 0;

            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                    return "";
                }
                else
                {
                    if (File.Exists(filePath))
                    {
                        buffer = "";

                        fileReader = new StreamReader(filePath);

                        while (!fileReader.EndOfStream)
                        {
                            leitura = fileReader.ReadLine();

                            // The counter starts at 0, so index 0 is the first line. The break
                            // stops reading once the line is found.
                            if (cont == line)
                            {
                                buffer = leitura;
                                break;
                            }

                            cont++;
                        }

                        fileReader.Close();
                    }
                    else
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                        buffer = "";
                    }
                }
            }
            catch (Exception ex)
            {
                string log = String.Format(StringTable.SVFunction_Exception, "SVFile.ReadLine", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                buffer = "";
            }


            return buffer;
        }

        /// <summary>
        /// Loads all lines and indexes the array, so an out-of-range line throws
        /// IndexOutOfRangeException. That is logged and turned into "", the same result as the
        /// path-less version but with a log entry.
        /// </summary>
        [DrasaLin("string ReadLine(string filePath, int line)", "PHIFunctionLibrary_PHIFile_readline1")]
        public static string ReadLine(string filePath, int line)
        {
            string buffer;
            string log;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                buffer = File.ReadAllLines(filePath)[line];
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.ReadLine", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                buffer = "";
            }

            return buffer;
        }

        /// <summary>
        /// Rebuilds the file text line by line with "\n" after each line. CRLF endings therefore
        /// become LF, and a final "\n" is present even when the file lacked one: "a\r\nb" returns
        /// "a\nb\n". An empty file returns "".
        /// </summary>
        public static string ReadBuffer()
        {
            string buffer;
            string leitura;

            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                    return "";
                }
                else
                {
                    if (File.Exists(filePath))
                    {
                        buffer = "";
                        fileReader = new StreamReader(filePath);

                        while (!fileReader.EndOfStream)
                        {
                            leitura = fileReader.ReadLine();
                            buffer += leitura + "\n";
                        }

                        fileReader.Close();
                    }
                    else
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                        buffer = "";
                    }
                }
            }
            catch (Exception ex)
            {
                string log = String.Format(StringTable.SVFunction_Exception, "SVFile.ReadBuffer", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                buffer = "";
            }

            return buffer;
        }

        /// <summary>
        /// Returns the file text unchanged, line endings included, unlike the path-less version,
        /// which turns them into "\n".
        /// </summary>
        [DrasaLin("string ReadBuffer(string filePath)", "PHIFunctionLibrary_PHIFile_readbuffer1")]
        public static string ReadBuffer(string filePath)
        {
            string buffer;
            string log;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                buffer = File.ReadAllText(filePath);
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.ReadBuffer", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                buffer = "";
            }

            return buffer;
        }

        /// <summary>
        /// Checks the project-relative path first. Only when that fails and the combined path still
        /// begins with "./" does it try again with the default web folder in place of "./". That
        /// happens, for instance, when Paths.ProjectPath is empty, since Path.Combine then returns
        /// the second argument unchanged. Example: with an empty project path and web folder "www",
        /// "./img/a.png" is checked as "www/img/a.png".
        /// </summary>
        [DrasaLin("bool FileExists(string filePath)", "PHIFunctionLibrary_PHIFile_fileExists1")]
        public static bool FileExists(string filePath)
        {
            string log;
            bool buffer;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                if (File.Exists(filePath)) 
                {
                    buffer = true;
                }
                else
                {
                    if (filePath.StartsWith("./"))
                    {
                        // Replace swaps every "./" in the path, not only the leading one.
                        // Backslashes in the web folder setting become forward slashes first.
                        if (File.Exists(filePath.Replace("./", $"{ProjectSettingsHandler.DefaultWebFolder.Replace("\\", "/")}/")))
                        {
                            buffer = true;
                        }
                        else
                        {
                            buffer = File.Exists(filePath);
                        }
                    }
                    else
                    {
                        buffer = File.Exists(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.FileExists", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                buffer = false;
            }

            return buffer;
        }

        /// <summary>
        /// Lists the bare names, without directory, of files directly inside folderPath that match
        /// filter. A null or empty filter becomes "*", which matches every file. Subfolders are not
        /// searched. On any failure, such as a missing folder, the list comes back empty.
        /// </summary>
        [DrasaLin("List<string> FindFilesName(string folderPath, string filter)", "PHIFunctionLibrary_PHIFindFile")]
        public static List<string> FindFilesName(string folderPath, string filter = null)
        {
            var files = new List<string>();

            try
            {
                folderPath = Path.Combine(Paths.ProjectPath, folderPath);

                var dirInf = new DirectoryInfo(folderPath);

                var filterToUse = string.IsNullOrEmpty(filter) ? "*" : filter;

                foreach (var file in dirInf.GetFiles(filterToUse))
                {
                    files.Add(file.Name);
                }

                return files;
            }
            catch (Exception ex)
            {
                var log = String.Format(StringTable.SVFunction_Exception, "SVFile.FindFilesName", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }

            return files;
        }

        /// <summary>
        /// The result is discarded. The out overload reports whether the file exists afterwards.
        /// </summary>
        [DrasaLin("void Create(string filePath)", "PHIFunctionLibrary_PHIFile_Create1")]
        public static void Create(string filePath)
        {
            CreateFile(filePath);
        }

        [DrasaLin("void Create(string filePath, out bool ret)", "PHIFunctionLibrary_PHIFile_Create2")]
        public static void Create(string filePath, out bool ret)
        {
            ret = CreateFile(filePath);
        }

        /// <summary>
        /// Makes an empty file at the project-relative path if none is there. An existing file is
        /// left untouched and counts as success. It returns false only when creation throws, for
        /// example because a parent folder is missing, or when the file is still absent afterwards.
        /// The path arrives as object and is cast to string at each use.
        /// </summary>
        private static bool CreateFile(object _path)
        {
            string log;
            bool ret;

            try
            {
                _path = Path.Combine(Paths.ProjectPath, (string)_path);

                if (!File.Exists((string)_path))
                {
                    // File.Create returns an open FileStream. Closing it immediately keeps the new
                    // file from staying locked for later calls.
                    var fs = File.Create((string)_path);
                    fs.Close();
                    fs.Dispose();

                    if (File.Exists((string)_path))
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.Create", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                ret = false;
            }

            return ret;
        }

        [DrasaLin("void Delete(string filePath)", "PHIFunctionLibrary_PHIFile_Delete1")]
        public static void Delete(string filePath)
        {
            DeleteFile(filePath);
        }

        [DrasaLin("void Delete(string filePath, out bool ret)", "PHIFunctionLibrary_PHIFile_Delete2")]
        public static void Delete(string filePath, out bool ret)
        {
            ret = DeleteFile(filePath);
        }

        /// <summary>
        /// Looks the path up as given first and resolves it against Paths.ProjectPath only when no
        /// file exists there. A path that exists relative to the process working directory is
        /// therefore deleted without the project prefix. Returns true only when the file existed
        /// and is gone afterwards.
        /// </summary>
        private static bool DeleteFile(object _path)
        {
            string log;
            string log2;
            bool ret;

            try
            {
                // Null and empty are turned away with the no-file message and a false result.
                if (string.IsNullOrEmpty((string)_path))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);

                    ret = false;
                }
                else
                {
                    // The unresolved argument is kept for the not-found message.
                    log2 = (string)_path;

                    if (!File.Exists((string)_path))
                    {
                        _path = Path.Combine(Paths.ProjectPath, (string)_path);
                    }

                    if (File.Exists((string)_path))
                    {
                        File.Delete((string)_path);

                        if (!File.Exists((string)_path))
                        {
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        // Not-found is logged at DEBUG, not ERROR, and returns false.
                        log = string.Format(ConfigSuite.Internationalization.StringTable.SVFile_Delete_NotFound, log2);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                        ret = false;
                    }
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.Delete", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Copies the file chosen by Open to a project-relative destination, and the shared path
        /// keeps pointing at the source. With overwrite false, an existing destination makes
        /// File.Copy throw IOException, which is logged at DEBUG.
        /// </summary>
        public static void Copy(string destFileName, bool overwrite = false)
        {
            string log;

            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                    return;
                }
                else
                {
                    if (File.Exists(filePath))
                    {
                        // Only the destination is resolved here, because the source is the shared
                        // path, which Open already resolved.
                        destFileName = Path.Combine(Paths.ProjectPath, destFileName);

                        File.Copy(filePath, destFileName, overwrite);
                    }
                    else
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.Copy", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }
        }

        [DrasaLin("void Copy(string sourceFileName, string destFileName, bool overwrite)", "PHIFunctionLibrary_PHIFile_Copy2")]
        public static void Copy(string sourceFileName, string destFileName, bool overwrite = false)
        {
            CopyFile(sourceFileName, destFileName, overwrite);
        }

        [DrasaLin("void Copy(string sourceFileName, string destFileName, bool overwrite, out bool ret)", "PHIFunctionLibrary_PHIFile_Copy3")]
        public static void Copy(string sourceFileName, string destFileName, bool overwrite, out bool ret)
        {
            ret = CopyFile(sourceFileName, destFileName, overwrite);
        }

        /// <summary>
        /// Resolves both paths against Paths.ProjectPath. When overwrite is false and the
        /// destination exists, it logs an ERROR and returns false before any copy is attempted.
        /// Other failures, such as a missing source, are logged at DEBUG. Success is confirmed by
        /// checking that the destination exists afterwards.
        /// </summary>
        private static bool CopyFile(object _sourcePath, object _destPath, bool overwrite)
        {
            string log;
            bool ret;

            try
            {
                _sourcePath = Path.Combine(Paths.ProjectPath, (string)_sourcePath);

                _destPath = Path.Combine(Paths.ProjectPath, (string)_destPath);

                if (!overwrite)
                {
                    if (File.Exists((string)_destPath))
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, "The copy operation failed because the target file already exists and the 'overwrite' parameter is set to false.");
                        // Returns straight out of the try and skips File.Copy.
                        return false;
                    }
                }

                File.Copy((string)_sourcePath, (string)_destPath, overwrite);

                if (File.Exists((string)_destPath))
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.Copy", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Moves the file chosen by Open and then points the shared path at the new location, so
        /// later path-less calls on any thread follow the file. If File.Move throws, for instance
        /// because the destination exists, the shared path keeps its old value.
        /// </summary>
        public static void Move(string destFileName)
        {
            string log;

            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                    return;
                }
                else
                {
                    if (File.Exists(filePath))
                    {
                        destFileName = Path.Combine(Paths.ProjectPath, destFileName);

                        File.Move(filePath, destFileName);

                        // Assigned only after File.Move returns, so the path always names where
                        // the file actually is.
                        filePath = destFileName;
                    }
                    else
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.ERROR, RuntimeSource.SCRIPT, StringTable.SVFile_NoFileLoaded_Msg);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.Move", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }
        }

        [DrasaLin("void Move(string sourceFileName, string destFileName)", "PHIFunctionLibrary_PHIFile_Move2")]
        public static void Move(string sourceFileName, string destFileName)
        {
            MoveFile(sourceFileName, destFileName);
        }

        [DrasaLin("void Move(string sourceFileName, string destFileName, out bool ret)", "PHIFunctionLibrary_PHIFile_Move3")]
        public static void Move(string sourceFileName, string destFileName, out bool ret)
        {
            ret = MoveFile(sourceFileName, destFileName);
        }

        /// <summary>
        /// Resolves both paths against Paths.ProjectPath and returns true when the destination
        /// exists after the move. It does not change the path stored by Open, even when the moved
        /// file is that one.
        /// </summary>
        private static bool MoveFile(object _sourcePath, object _destPath)
        {
            string log;
            bool ret;

            try
            {
                _sourcePath = Path.Combine(Paths.ProjectPath, (string)_sourcePath);

                _destPath = Path.Combine(Paths.ProjectPath, (string)_destPath);

                File.Move((string)_sourcePath, (string)_destPath);

                if (File.Exists((string)_destPath))
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.Move", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                ret = false;
            }

            return ret;
        }

        [DrasaLin("void CreateDirectory(string filePath)", "PHIFunctionLibrary_PHIFile_CreateDirectory1")]
        public static void CreateDirectory(string filePath)
        {
            CreateDirectoryFolder(filePath);
        }

        [DrasaLin("void CreateDirectory(string filePath, out bool ret)", "PHIFunctionLibrary_PHIFile_CreateDirectory2")]
        public static void CreateDirectory(string filePath, out bool ret)
        {
            ret = CreateDirectoryFolder(filePath);
        }

        /// <summary>
        /// Returns false when the directory already exists, unlike CreateFile, which reports an
        /// existing file as success. Directory.CreateDirectory also builds any missing parent
        /// folders, so "a/b/c" can be created in one call.
        /// </summary>
        private static bool CreateDirectoryFolder(object _path)
        {
            string log;
            bool ret;

            try
            {
                _path = Path.Combine(Paths.ProjectPath, (string)_path);

                if (!Directory.Exists((string)_path))
                {
                    Directory.CreateDirectory((string)_path);

                    if (Directory.Exists((string)_path))
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.CreateDirectory", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                ret = false;
            }

            return ret;
        }

        [DrasaLin("void DeleteDirectory(string filePath)", "PHIFunctionLibrary_PHIFile_DeleteDirectory1")]
        public static void DeleteDirectory(string filePath)
        {
            DeleteDirectoryFolder(filePath);
        }

        [DrasaLin("void DeleteDirectory(string filePath, out bool ret)", "PHIFunctionLibrary_PHIFile_DeleteDirectory2")]
        public static void DeleteDirectory(string filePath, out bool ret)
        {
            ret = DeleteDirectoryFolder(filePath);
        }

        [DrasaLin("void DeleteDirectory(string filePath, bool deleteSub)", "PHIFunctionLibrary_PHIFile_DeleteDirectory3")]
        public static void DeleteDirectory(string filePath, bool deleteSub)
        {
            DeleteDirectoryFolder(filePath, deleteSub);
        }

        [DrasaLin("void DeleteDirectory(string filePath, bool deleteSub, out bool ret)", "PHIFunctionLibrary_PHIFile_DeleteDirectory4")]
        public static void DeleteDirectory(string filePath, bool deleteSub, out bool ret)
        {
            ret = DeleteDirectoryFolder(filePath, deleteSub);
        }

        /// <summary>
        /// Uses the same lookup order as DeleteFile: first the path as given, then the
        /// project-relative path. With deleteSub false, a directory that still holds files or
        /// subfolders makes Directory.Delete throw IOException, which is logged and returns false.
        /// Passing true removes the whole tree.
        /// </summary>
        private static bool DeleteDirectoryFolder(object _path, bool deleteSub = false)
        {
            string log;
            bool ret;

            try
            {
                // The unresolved argument is kept for the not-found message.
                string _path2 = (string)_path;

                // For a null argument, Directory.Exists returns false and the Path.Combine below
                // throws, which the catch turns into false.
                if (!Directory.Exists((string)_path))
                {
                    _path = Path.Combine(Paths.ProjectPath, (string)_path);
                }

                if (Directory.Exists((string)_path))
                {
                    Directory.Delete((string)_path, deleteSub);

                    if (!Directory.Exists((string)_path))
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                }
                else
                {
                    log = string.Format(ConfigSuite.Internationalization.StringTable.SVFile_DeleteDirectory_NotFound, _path2);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                    ret = false;
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.DeleteDirectory", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns the full paths of the immediate subdirectories. ToList runs inside the try, so
        /// errors raised while the lazy enumeration walks the folder are caught here and not in the
        /// caller. A missing folder gives an empty list.
        /// </summary>
        [DrasaLin("List<string> EnumerateDirectories(string filePath)", "PHIFunctionLibrary_PHIFile_EnumerateDirectories")]
        public static List<string> EnumerateDirectories(string filePath)
        {
            string log;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                return Directory.EnumerateDirectories(filePath)?.ToList() ?? new List<string>();
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.EnumerateDirectories", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }

            return new List<string>();
        }

        /// <summary>
        /// Same pattern for files. The entries are full paths, unlike FindFilesName, which returns
        /// bare names.
        /// </summary>
        [DrasaLin("List<string> EnumerateFiles(string filePath)", "PHIFunctionLibrary_PHIFile_EnumerateFiles")]
        public static List<string> EnumerateFiles(string filePath)
        {
            string log;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                return Directory.EnumerateFiles(filePath)?.ToList() ?? new List<string>();
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.EnumerateFiles", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
            }

            return new List<string>();
        }

        /// <summary>
        /// Directory.Exists returns false rather than throwing for unusable paths, so the catch
        /// mainly covers Path.Combine, which throws for a null argument.
        /// </summary>
        [DrasaLin("bool DirectoryExists(string filePath)", "PHIFunctionLibrary_PHIFile_DirectoryExists")]
        public static bool DirectoryExists(string filePath)
        {
            bool ret;
            string log;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                ret = Directory.Exists(filePath);
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.DirectoryExists", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);
                return false;
            }

            return ret;
        }

        /// <summary>
        /// Array counterpart of EnumerateDirectories: full paths of the immediate subdirectories,
        /// or an empty array on failure.
        /// </summary>
        [DrasaLin("string[] GetDirectories(string filePath)", "PHIFunctionLibrary_PHIFile_GetDirectories")]
        public static string[] GetDirectories(string filePath)
        {
            string[] ret;
            string log;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                ret = Directory.GetDirectories(filePath) ?? new List<string>().ToArray();
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.GetDirectories", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                return new List<string>().ToArray();
            }

            return ret;
        }

        /// <summary>
        /// Full paths of the files directly inside the folder, or an empty array on failure.
        /// </summary>
        [DrasaLin("string[] GetFiles(string filePath)", "PHIFunctionLibrary_PHIFile_GetFiles")]
        public static string[] GetFiles(string filePath)
        {
            string[] ret;
            string log;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                ret = Directory.GetFiles(filePath) ?? new List<string>().ToArray();
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.GetFiles", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                return new List<string>().ToArray();
            }

            return ret;
        }

        /// <summary>
        /// Returns the root of the resolved path, such as "C:\" on Windows. A relative argument
        /// therefore gives the root of the drive holding the project path.
        /// </summary>
        [DrasaLin("string GetDirectoryRoot(string filePath)", "PHIFunctionLibrary_PHIFile_GetDirectoryRoot")]
        public static string GetDirectoryRoot(string filePath)
        {
            string log;
            string ret;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                ret = Directory.GetDirectoryRoot(filePath) ?? "";
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.GetDirectoryRoot", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                return "";
            }

            return ret;
        }

        /// <summary>
        /// Unlike the file operations, this returns its bool directly. Both names are
        /// project-relative. Directory.Move throws when the destination already exists or lies on
        /// another volume, and that is logged and returns false.
        /// </summary>
        [DrasaLin("bool MoveDirectory(string sourceDirName, string destDirName)", "PHIFunctionLibrary_PHIFile_MoveDirectory")]
        public static bool MoveDirectory(string sourceDirName, string destDirName)
        {
            string log;
            bool ret;

            try
            {
                sourceDirName = Path.Combine(Paths.ProjectPath, sourceDirName);
                destDirName = Path.Combine(Paths.ProjectPath, destDirName);

                Directory.Move(sourceDirName, destDirName);

                if (Directory.Exists(destDirName))
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.MoveDirectory", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Combining with the project path leaves the last segment of a non-empty argument
        /// unchanged, so "data/a.txt" gives "a.txt". An empty argument returns the name of the
        /// project folder itself, or "" when Paths.ProjectPath ends with a separator.
        /// </summary>
        [DrasaLin("string GetFileName(string filePath)", "PHIFunctionLibrary_PHIFile_GetFileName")]
        public static string GetFileName(string filePath)
        {
            string log;
            string ret;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                ret = Path.GetFileName(filePath);
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.GetFileName", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                return "";
            }

            return ret;
        }

        /// <summary>
        /// Strips only the last extension, so "logs/a.tar.gz" gives "a.tar".
        /// </summary>
        [DrasaLin("string GetFileNameWithoutExtension(string filePath)", "PHIFunctionLibrary_PHIFile_GetFileNameWithoutExtension")]
        public static string GetFileNameWithoutExtension(string filePath)
        {
            string ret;
            string log;

            try
            {
                filePath = Path.Combine(Paths.ProjectPath, filePath);

                ret = Path.GetFileNameWithoutExtension(filePath);
            }
            catch (Exception ex)
            {
                log = String.Format(StringTable.SVFunction_Exception, "SVFile.GetFileNameWithoutExtension", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.DEBUG, RuntimeSource.SCRIPT, log);

                return "";
            }

            return ret;
        }
    }
}
