/*
 * Exposes recipe save, load, create, remove, tag and lookup operations over gRPC by passing
 * request fields straight to static RecipeUtil methods and wrapping what they return in reply
 * messages. The plain Save/Load calls return empty replies. The Sync variants return a success
 * flag and, on Linux, skip the call and report failure through LinuxHelper. Most other handlers
 * catch every exception, log it under RuntimeSource.SVRpc, and reply with false or an empty list,
 * so the client sees an ordinary reply rather than an RPC error.
 */
using Google.Protobuf;
using Grpc.Core;
using GrpcProto.Protos;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Extensions.Logging;
using RecipeEditor;
using RecipeEditor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace GrpcService.Services
{
    /// <summary>
    /// Holds no recipe state of its own; all recipe data lives behind RecipeUtil, so concurrent
    /// calls share whatever state that class keeps.
    /// </summary>
    public class RecipeService : Recipes.RecipesBase
    {
        private readonly ILogger<RecipeService> _logger;
        public RecipeService(ILogger<RecipeService> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns an empty reply once RecipeUtil.Save returns; there is no try/catch, so an
        /// exception from Save reaches the client as an RPC error status instead of a reply.
        /// </summary>
        public override Task<SaveReply> Save(SaveRequest request, ServerCallContext context)
        {
            RecipeUtil.Save(request.Recipe);
            return Task.FromResult(new SaveReply { });
        }

        /// <summary>
        /// Same as Save but passes the caller's path, so the recipe is saved to that location.
        /// </summary>
        public override Task<SaveExReply> SaveEx(SaveExRequest request, ServerCallContext context)
        {
            RecipeUtil.Save(request.Recipe, request.Path);
            return Task.FromResult(new SaveExReply { });
        }

        /// <summary>
        /// Empty reply on return; exceptions from RecipeUtil.Load surface as an RPC error.
        /// </summary>
        public override Task<LoadReply> Load(LoadRequest request, ServerCallContext context)
        {
            RecipeUtil.Load(request.Recipe);
            return Task.FromResult(new LoadReply { });
        }

        public override Task<LoadExReply> LoadEx(LoadExRequest request, ServerCallContext context)
        {
            RecipeUtil.Load(request.Recipe, request.Path);
            return Task.FromResult(new LoadExReply { });
        }

        public override Task<SaveSyncReply> SaveSync(SaveSyncRequest request, ServerCallContext context)
        {
            bool hasSaved = false;
            try
            {
                // If we're on linux, the next function will throw StackOverflowException
                // https://stackoverflow.com/questions/8152130/can-we-catch-a-stack-overflow-exception-and-keep-running
                // https://github.com/dotnet/runtime/blob/main/docs/design/coreclr/botr/xplat-minidump-generation.md
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    throw new NotImplementedException();

                // HasSaved is exactly the value SaveAndWait returns, and the call blocks this
                // handler until it does.
                hasSaved = RecipeUtil.SaveAndWait(request.Recipe);
            }
            catch (NotImplementedException ex)
            {
                hasSaved = false;
                // The string names the operation for LinuxHelper's handling; the reply still goes
                // out with HasSaved false. Only NotImplementedException is caught here, so any
                // other exception from SaveAndWait becomes an RPC error.
                LinuxHelper.HandleLinuxNotImplementedException("SVRecipe.SaveSync()");
            }
            return Task.FromResult(new SaveSyncReply { HasSaved = hasSaved});
        }

        public override Task<SaveExSyncReply> SaveExSync(SaveExSyncRequest request, ServerCallContext context)
        {
            bool hasSaved = false;
            try
            {
                // If we're on linux, the next function will throw StackOverflowException
                // https://stackoverflow.com/questions/8152130/can-we-catch-a-stack-overflow-exception-and-keep-running
                // https://github.com/dotnet/runtime/blob/main/docs/design/coreclr/botr/xplat-minidump-generation.md
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    throw new NotImplementedException();

                // Same as SaveSync but with the caller's path passed through.
                hasSaved = RecipeUtil.SaveAndWait(request.Recipe, request.Path);
            }
            catch (NotImplementedException ex)
            {
                // This catch must stay above the general Exception catch, since C# rejects a catch
                // clause made unreachable by an earlier, more general one.
                LinuxHelper.HandleLinuxNotImplementedException("SVRecipe.SaveExSync()");
                hasSaved = false;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and turned into HasSaved false, so the client gets a
                // normal reply.
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
                hasSaved = false;
            }
            return Task.FromResult(new SaveExSyncReply() { HasSaved = hasSaved });
        }

        public override Task<LoadSyncReply> LoadSync(LoadSyncRequest request, ServerCallContext context)
        {
            bool hasLoaded = false;
            try
            {
                // If we're on linux, the next function will throw StackOverflowException
                // https://stackoverflow.com/questions/8152130/can-we-catch-a-stack-overflow-exception-and-keep-running
                // https://github.com/dotnet/runtime/blob/main/docs/design/coreclr/botr/xplat-minidump-generation.md
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    throw new NotImplementedException();

                // HasLoaded mirrors RecipeUtil.LoadSync's result; on Linux this line is never
                // reached.
                hasLoaded = RecipeUtil.LoadSync(request.Recipe);
            }
            catch (NotImplementedException ex)
            {
                LinuxHelper.HandleLinuxNotImplementedException("SVRecipe.LoadSync()");
                hasLoaded = false;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
                hasLoaded = false;
            }
            return Task.FromResult(new LoadSyncReply() { HasLoaded = hasLoaded });
        }

        public override Task<LoadExSyncReply> LoadExSync(LoadExSyncRequest request, ServerCallContext context)
        {
            bool hasLoaded = false;
            try
            {
                // If we're on linux, the next function will throw StackOverflowException
                // https://stackoverflow.com/questions/8152130/can-we-catch-a-stack-overflow-exception-and-keep-running
                // https://github.com/dotnet/runtime/blob/main/docs/design/coreclr/botr/xplat-minidump-generation.md
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    throw new NotImplementedException();

                // Same as LoadSync but loads from the caller's path.
                hasLoaded = RecipeUtil.LoadExSync(request.Recipe, request.Path);
            }
            catch (NotImplementedException ex)
            {
                LinuxHelper.HandleLinuxNotImplementedException("SVRecipe.LoadExSync()");
                hasLoaded = false;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
                hasLoaded = false;
            }
            return Task.FromResult(new LoadExSyncReply() { HasLoaded = hasLoaded });
        }

        public override Task<CreateRecipeReply> CreateRecipe(CreateRecipeRequest request, ServerCallContext context)
        {
            bool hasCreated;
            try
            {
                // Converts the proto enum to RecipeSaveMode by member name: ToString gives the
                // proto member's name, and Enum.Parse looks up that name in RecipeSaveMode. A name
                // missing from RecipeSaveMode throws, which the catch turns into HasCreated false.
                // An undefined numeric value prints as digits, which Enum.Parse accepts as a
                // number.
                RecipeSaveMode recipeSaveMode = (RecipeSaveMode)Enum.Parse(typeof(RecipeSaveMode), request.SaveMode.ToString());
                // The repeated Tags field is copied to an array with LINQ; IsRelativePath is
                // passed through so RecipeUtil can decide how to treat RpfPath.
                hasCreated = RecipeUtil.CreateRecipe(request.RecipeName, request.RpfPath, recipeSaveMode, request.Tags.ToArray(), request.IsRelativePath);
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
                hasCreated = false;
            }
            return Task.FromResult(new CreateRecipeReply() { HasCreated = hasCreated });
        }

        public override Task<RemoveRecipeReply> RemoveRecipe(RemoveRecipeRequest request, ServerCallContext context)
        {
            bool hasRemoved;
            try
            {
                // Any failure, whether thrown or returned as false, reaches the client only as
                // HasRemoved false.
                hasRemoved = RecipeUtil.RemoveRecipe(request.RecipeName);
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
                hasRemoved = false;
            }
            return Task.FromResult(new RemoveRecipeReply() { HasRemoved = hasRemoved });
        }

        public override Task<GetRecipeTagsReply> GetRecipeTags(GetRecipeTagsRequest request, ServerCallContext context)
        {
            // Starts as an empty list so that a failed lookup still replies with no tags instead
            // of an error.
            List<string> tags = new List<string>();
            try
            {
                tags = RecipeUtil.GetRecipeTags(request.RecipeName);
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
            }
            // The collection initializer adds every element of the list to the reply's repeated
            // Tags field.
            return Task.FromResult(new GetRecipeTagsReply() { Tags = { tags } });
        }

        public override Task<AppendTagsToRecipeReply> AppendTagsToRecipe(AppendTagsToRecipeRequest request, ServerCallContext context)
        {
            try
            {
                // The repeated field is copied into a new List because RecipeUtil takes a
                // List<string>. The reply is empty either way, so the client cannot tell whether
                // the append succeeded.
                RecipeUtil.AppendTagsToRecipe(request.RecipeName, new List<string>(request.Tags));
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
            }
            return Task.FromResult(new AppendTagsToRecipeReply() );
        }

        public override Task<RemoveTagsFromRecipeReply> RemoveTagsFromRecipe(RemoveTagsFromRecipeRequest request, ServerCallContext context)
        {
            try
            {
                // Same copy and silent failure as AppendTagsToRecipe; only the log records an
                // error.
                RecipeUtil.RemoveTagsFromRecipe(request.RecipeName, new List<string>(request.Tags));
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
            }
            return Task.FromResult(new RemoveTagsFromRecipeReply() );
        }

        public override Task<ReplaceTagsFromRecipeReply> ReplaceTagsFromRecipe(ReplaceTagsFromRecipeRequest request, ServerCallContext context)
        {
            try
            {
                // Same pattern again, with the list handed to ReplaceTagsFromRecipe.
                RecipeUtil.ReplaceTagsFromRecipe(request.RecipeName, new List<string>(request.Tags));
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
            }
            return Task.FromResult(new ReplaceTagsFromRecipeReply() );
        }

        public override Task<GetRecipeNamesReply> GetRecipeNames(GetRecipeNamesRequest request, ServerCallContext context)
        {
            // The empty default means a failed lookup returns no names rather than an RPC error.
            List<string> recipeNames = new List<string>();
            try
            {
                recipeNames = RecipeUtil.GetRecipeNames(request.FolderName);
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.SVRpc, ex);
            }
            return Task.FromResult(new GetRecipeNamesReply() { Names = { recipeNames } });
        }

        public override Task<GetRecipeHeaderReply> GetRecipeHeader(GetRecipeHeaderRequest request, ServerCallContext context)
        {
            // Unlike the other lookups, there is no try/catch here, so an exception from
            // GetRecipeHeader reaches the client as an RPC error rather than an empty header.
            List<string> header = RecipeUtil.GetRecipeHeader(request.RecipeName);
            return Task.FromResult(new GetRecipeHeaderReply() { HeaderRecipe = { header } });
        }
    }
}
