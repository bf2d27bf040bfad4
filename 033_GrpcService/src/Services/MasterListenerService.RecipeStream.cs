/*
 * Streams every recipe file that RecipeUtil lists for syncing, one reply per file carrying its
 * whole content, and silently skips listed files that no longer exist. Paths under the project
 * folder are sent relative to it with IsRelativePath true; any other path is sent unchanged with
 * IsRelativePath false.
 */
using Grpc.Core;
using GrpcProto.Protos;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace GrpcService.Services
{
    public partial class MasterListenerService : MasterListener.MasterListenerBase
    {
        public override async Task DownloadRecipeFilesStream(DownloadRecipeFilesRequest request,
            IServerStreamWriter<DownloadRecipeFilesReply> responseStream, ServerCallContext context)
        {
            List<string> files = RecipeEditor.Utils.RecipeUtil.GetRecipesFilesToSync();
            foreach (string file in files)
            {
                if (!File.Exists(file))
                    continue;

                string filePath = file;
                byte[] fileContent = File.ReadAllBytes(file);
                bool isRelativePath = true;
                if (filePath.StartsWith(Kernel.Helpers.Paths.ProjectPath))
                {
                    // Replace removes every occurrence of the project path, not only the leading
                    // one, and keeps the separator after it: project C:\P and file C:\P\r\a.rcp
                    // send \r\a.rcp.
                    filePath = file.Replace(Kernel.Helpers.Paths.ProjectPath, "");
                }
                else
                {
                    isRelativePath = false;
                }
                await responseStream.WriteAsync(new DownloadRecipeFilesReply
                {
                    Path = filePath,
                    FileContent = Google.Protobuf.ByteString.CopyFrom(fileContent),
                    IsRelativePath = isRelativePath
                });
            }
        }
    }
}
