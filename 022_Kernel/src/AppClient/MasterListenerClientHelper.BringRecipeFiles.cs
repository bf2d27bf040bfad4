/*
 * Streams recipe files from the server and writes each one to disk, putting relative paths under
 * Paths.ProjectPath. It runs as async void, so callers cannot await it or see its errors, and any
 * failure clears _masterClient.
 */
#define CLIENT
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.IO;
using Grpc.Core;
using Kernel.Helpers;

namespace Kernel.AppClient
{
    public partial class MasterListenerClientHelper
    {
        public async void BringRecipeFilesAsync(List<string> paths)
        {
            try
            {
                var req = new GrpcProto.Protos.DownloadRecipeFilesRequest();
                req.Paths.Add(paths);
                // The using declaration disposes the streaming call when the method exits, whether
                // all files were written or a step failed.
                using var call = Client.DownloadRecipeFilesStream(req);
                try
                {
                    await foreach (var item in call.ResponseStream.ReadAllAsync())
                    {
                        string r = "";
                        // Relative paths are joined under the project path, and absolute paths are
                        // used as given.
                        if(item.IsRelativePath)
                            r = Path.Combine(Paths.ProjectPath, item.Path);
                        else
                            r = item.Path;

                        string directoryPath = Path.GetDirectoryName(r);
                        // Missing folders are created first so that the file can be opened.
                        if (Directory.Exists(directoryPath) == false)
                            Directory.CreateDirectory(directoryPath);

                        if (File.Exists(r))
                            File.Delete(r);

                        byte[] arr = item.FileContent.ToByteArray();

                        // The stream is disposed at the end of each loop iteration, so each file
                        // is closed before the next reply is read.
                        using var file = new FileStream(r, FileMode.Create); 
                        file.Write(arr, 0, arr.Length);
                    }
                }
                catch (Exception e)
                {
                    // A failure partway through leaves the files already written in place.
                    _masterClient = null;
                }
            }
            catch (Exception error)
            {
                _masterClient = null;
            }
        }
    }
}
