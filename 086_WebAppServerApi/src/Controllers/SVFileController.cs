/*
 * Exposes file and directory operations over HTTP POST, mostly by reading fields from a JSON
 * request body and passing them straight to the static SVFile methods. The results come back as a
 * bool, an int or a plain string, and any string array is turned into JSON text with JsonHelper
 * first. Several actions (LineCount, ReadBuffer, ReadLine, Write, WriteLine, CopyFile, Move) take
 * no file path from the request, so which file they act on is settled inside SVFile and not by the
 * caller. Only ReadAllLines and GetGifPlayTime do their own work, reading the disk directly
 * through System.IO and System.Drawing.
 */
using Microsoft.AspNetCore.Mvc;
using ZentaDex.Libs;
using System;
using System.IO;
using System.Linq;
using WebAppServerApi.Helpers;
using WebAppServerApi.Models;

namespace WebAppServerApi.Controllers
{
    /// <summary>
    /// Routed under the controller name, so every action answers at
    /// SVFileController/&lt;ActionName&gt;. Numbered variants such as ReadLine2 or CopyFile4 call
    /// another overload of the same SVFile method, because routes cannot differ by parameters
    /// alone.
    /// </summary>
    [ApiController]
    [Route("[controller]")]
    public class SVFileController : ControllerBase
    {

        /// <summary>
        /// Checks the path held in ReadWriteModel.FilePath, unlike Open, which reads PathName from
        /// the same model.
        /// </summary>
        [HttpPost("FileExists")]
        public bool FileExists([FromBody] ReadWriteModel model)
        {

            return SVFile.FileExists(model.FilePath);
        }

        [HttpPost("Open")]
        public bool Open([FromBody] ReadWriteModel model)
        {

            return SVFile.Open(model.PathName, model.Overwrite);
        }

        /// <summary>
        /// Takes no body, so the count comes from whatever file SVFile has in hand when the request
        /// arrives.
        /// </summary>
        [HttpPost("LineCount")]
        public int LineCount()
        {

            return SVFile.LineCount();
        }

        [HttpPost("LineCount2")]
        public int LineCount2([FromBody] ReadWriteModel model)
        {

            return SVFile.LineCount(model.FilePath);
        }

        [HttpPost("ReadBuffer")]
        public string ReadBuffer()
        {

            return SVFile.ReadBuffer();
        }

        [HttpPost("ReadBuffer2")]
        public string ReadBuffer2([FromBody] ReadWriteModel model)
        {

            return SVFile.ReadBuffer(model.FilePath);
        }

        /// <summary>
        /// Passes only the Line value with no path, which leaves SVFile to choose the file, unlike
        /// ReadLine2.
        /// </summary>
        [HttpPost("ReadLine")]
        public string ReadLine([FromBody] ReadWriteModel model)
        {

            return SVFile.ReadLine(model.Line);
        }

        [HttpPost("ReadLine2")]
        public string ReadLine2([FromBody] ReadWriteModel model)
        {

            return SVFile.ReadLine(model.FilePath, model.Line);
        }

        /// <summary>
        /// Reads the file here with System.IO rather than through SVFile, and sends the lines back
        /// as one JSON string.
        /// </summary>
        [HttpPost("ReadAllLines")]
        public string ReadAllLines([FromBody] ReadWriteModel model)
        {
            string[] lines;
            // A missing path gives an empty array rather than an exception, so the caller gets an
            // empty list.
            if (System.IO.File.Exists(model.FilePath))
            {
                lines = System.IO.File.ReadAllLines(model.FilePath);

                for (int i = 0; i < lines.Length; i++)
                {
                    // Turns any null entry into an empty string so that every element in the JSON
                    // output is a string.
                    if (lines[i] == null)
                        lines[i] = "";
                }

            }
            else
                lines = new string[0];

            return JsonHelper.ConvertToJsonString(lines);
        }

        [HttpPost("Write")]
        public void Write([FromBody] ReadWriteModel model)
        {
            SVFile.Write(model.Text);

        }

        [HttpPost("Write2")]
        public void Write2([FromBody] ReadWriteModel model)
        {
            SVFile.Write(model.FilePath, model.Text);

        }

        [HttpPost("WriteLine")]
        public void WriteLine([FromBody] ReadWriteModel model)
        {
            SVFile.WriteLine(model.Text);

        }

        [HttpPost("WriteLine2")]
        public void WriteLine2([FromBody] ReadWriteModel model)
        {
            SVFile.WriteLine(model.FilePath, model.Text);

        }

        [HttpPost("Create")]
        public void Create([FromBody] FileInfoModel model)
        {
            SVFile.Create(model.Path);
        }

        /// <summary>
        /// The out flag from SVFile.Create becomes the response body, giving the caller a success
        /// value that Create does not return.
        /// </summary>
        [HttpPost("Create2")]
        public bool Create2([FromBody] FileInfoModel model)
        {
            bool result;
            SVFile.Create(model.Path, out result);
            return result;

        }

        [HttpPost("DeleteFile")]
        public void DeleteFile([FromBody] FileInfoModel model)
        {
            SVFile.Delete(model.Path);
        }

        [HttpPost("DeleteFile2")]
        public bool DeleteFile2([FromBody] FileInfoModel model)
        {
            bool result;
            SVFile.Delete(model.Path, out result);
            return result;

        }



        /// <summary>
        /// Sends only the source name, so any destination is decided inside SVFile.
        /// </summary>
        [HttpPost("CopyFile")]
        public void CopyFile([FromBody] FileInfoModel model)
        {
            SVFile.Copy(model.SourceFileName);
        }

        [HttpPost("CopyFile2")]
        public void CopyFile2([FromBody] FileInfoModel model)
        {
            // Param holds either an overwrite flag or a second string. " TRUE " is lowered and
            // trimmed to "true", which parses, so the overwrite overload runs with true.
            // "backup.txt" does not parse, so the original untrimmed Param goes to the two-string
            // overload. A null Param throws at ToLower before any copy.
            if (bool.TryParse(model.Param.ToLower().Trim(), out bool overwrite))
                SVFile.Copy(model.SourceFileName, overwrite);
            else
                SVFile.Copy(model.SourceFileName, model.Param);
        }

        [HttpPost("CopyFile3")]
        public void CopyFile3([FromBody] FileInfoModel model)
        {
            SVFile.Copy(model.SourceFileName, model.DestFileName, model.Overwrite);
        }

        [HttpPost("CopyFile4")]
        public bool CopyFile4([FromBody] FileInfoModel model)
        {
            bool result;
            SVFile.Copy(model.SourceFileName, model.DestFileName, model.Overwrite, out result);
            return result;
        }

        /// <summary>
        /// Sends only DestFileName; the source file is whatever SVFile already holds.
        /// </summary>
        [HttpPost("Move")]
        public void Move([FromBody] FileInfoModel model)
        {
            SVFile.Move(model.DestFileName);
        }

        [HttpPost("Move2")]
        public void Move2([FromBody] FileInfoModel model)
        {
            SVFile.Move(model.SourceFileName, model.DestFileName);
        }
        [HttpPost("Move3")]
        public bool Move3([FromBody] FileInfoModel model)
        {

            SVFile.Move(model.SourceFileName, model.DestFileName, out bool result);
            return result;
        }
        [HttpPost("CreateDirectory")]
        public void CreateDirectory([FromBody] FileInfoModel model)
        {
            SVFile.CreateDirectory(model.Path);
        }
        [HttpPost("CreateDirectory2")]
        public bool CreateDirectory2([FromBody] FileInfoModel model)
        {

            SVFile.CreateDirectory(model.Path, out bool result);
            return result;
        }

        [HttpPost("DeleteDirectory")]
        public void DeleteDirectory([FromBody] FileInfoModel model)
        {
            SVFile.DeleteDirectory(model.Path);
        }

        [HttpPost("DeleteDirectory2")]
        public bool DeleteDirectory2([FromBody] FileInfoModel model)
        {

            SVFile.DeleteDirectory(model.Path, out bool result);
            return result;
        }

        /// <summary>
        /// DeleteSub is passed on to choose whether subdirectories go as well; the 4 variant also
        /// returns the out flag.
        /// </summary>
        [HttpPost("DeleteDirectory3")]
        public void DeleteDirectory3([FromBody] FileInfoModel model)
        {
            SVFile.DeleteDirectory(model.Path, model.DeleteSub);
        }

        [HttpPost("DeleteDirectory4")]
        public bool DeleteDirectory4([FromBody] FileInfoModel model)
        {

            SVFile.DeleteDirectory(model.Path, model.DeleteSub, out bool result);
            return result;
        }

        [HttpPost("DirectoryExists")]
        public bool DirectoryExists([FromBody] FileInfoModel model)
        {
            return SVFile.DirectoryExists(model.Path);
        }
        /// <summary>
        /// Both listing endpoints return JSON text rather than a typed array, so the client has to
        /// parse the string.
        /// </summary>
        [HttpPost("GetDirectories")]
        public string GetDirectories([FromBody] FileInfoModel model)
        {
            string[] ss = SVFile.GetDirectories(model.Path);

            return JsonHelper.ConvertToJsonString(ss);
        }
        [HttpPost("GetFiles")]
        public string GetFiles([FromBody] FileInfoModel model)
        {
            string[] ss = SVFile.GetFiles(model.Path);

            return JsonHelper.ConvertToJsonString(ss);
        }
        [HttpPost("GetDirectoryRoot")]
        public string GetDirectoryRoot([FromBody] FileInfoModel model)
        {
            return SVFile.GetDirectoryRoot(model.Path);
        }

        /// <summary>
        /// Unlike the other directory calls, it reads SourceDirName and DestDirName, not Path.
        /// </summary>
        [HttpPost("MoveDirectory")]
        public bool MoveDirectory([FromBody] FileInfoModel model)
        {
            return SVFile.MoveDirectory(model.SourceDirName, model.DestDirName);
        }
     
       
        [HttpPost("GetFileName")]
        public string GetFileName([FromBody] FileInfoModel model)
        {
            return SVFile.GetFileName(model.Path);
        }

        [HttpPost("GetFileNameWithoutExtension")]
        public string GetFileNameWithoutExtension([FromBody] FileInfoModel model)
        {
            return SVFile.GetFileNameWithoutExtension(model.Path);
        }
        /// <summary>
        /// Reads FolderPath; the 2 variant adds Filter and passes both on.
        /// </summary>
        [HttpPost("FindFilesName")]
        public string FindFilesName([FromBody] FileInfoModel model)
        {
            var ss = SVFile.FindFilesName(model.FolderPath);

            return JsonHelper.ConvertToJsonString(ss);
        }

        [HttpPost("FindFilesName2")]
        public string FindFilesName2([FromBody] FileInfoModel model)
        {
            var ss = SVFile.FindFilesName(model.FolderPath, model.Filter);

            return JsonHelper.ConvertToJsonString(ss);
        }

        /// <summary>
        /// Returns the total time of one pass of an animated GIF in milliseconds, and returns 0 for
        /// every case it cannot measure.
        /// </summary>
        [HttpPost("GetGifPlayTime")]
        public int GetGifPlayTime([FromBody] GifPlayTimeModel model)
        {
            string imgFile = model.GifFilePath;


            if (imgFile != null)
            {
                // The test is case-sensitive, so "a.GIF" ends with 0 without ever opening the
                // file.
                if (imgFile.EndsWith(".gif"))
                {
                    if (!System.IO.File.Exists(imgFile))
                    {
                        // If the path does not exist as given, it is tried again as a name
                        // relative to the Images folder under the default web folder, and used
                        // only if that file exists.
                        string webImgFile = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DefaultWebFolder + "\\Images\\" + imgFile;
                        if (System.IO.File.Exists(webImgFile))
                            imgFile = webImgFile;
                    }
                    if (System.IO.File.Exists(imgFile))
                    {
                        using (System.Drawing.Image i = System.Drawing.Image.FromFile(imgFile))
                        {
                            // Checks the decoded format as well as the file name, so a file named
                            // .gif that holds another format returns 0.
                            if (!i.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Gif))
                                return 0;
                            // A still, single-frame GIF cannot animate and falls through to return
                            // 0.
                            if (System.Drawing.ImageAnimator.CanAnimate(i))
                            {
                                // Frame delay tag: one 4-byte integer for each frame, in
                                // hundredths of a second.
                                const Int32 PropertyTagFrameDelay = 0x5100;
                                if (!i.PropertyIdList.Contains(PropertyTagFrameDelay))
                                    return 0;
                                System.Drawing.Imaging.PropertyItem propItem = i.GetPropertyItem(PropertyTagFrameDelay);
                                byte[] vals = propItem.Value;

                                // Each group of four bytes becomes one int, and BlockCopy uses the
                                // machine's byte order. Any bytes left over after the last full
                                // group of four are ignored.
                                int length = vals.Length / 4;
                                int[] times = new int[length];
                                Buffer.BlockCopy(vals, 0, times, 0, length * 4);
                                int result = 0;
                                for (int j = 0; j < times.Length; j++)
                                {
                                    result = result + times[j];
                                }

                                // Converts hundredths to milliseconds. For example, delays of 10,
                                // 10 and 20 add up to 40, which gives 400 ms.
                                return result * 10;

                            }
                            return 0;
                        }
                    }


                }
            }
            return 0;
        }

    }
}
