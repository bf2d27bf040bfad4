/*
 * Static wrappers around the gRPC Recipes service that save, load, create and remove recipes and
 * manage their tags and names. Every wrapper reaches the service through the Client property,
 * which builds a client on a channel from GrpcCertificateHelper when the shared mClient field is
 * null. Most wrappers clear mClient after the call, so the next call builds a new client. Every
 * exception is caught and logged, and the caller gets a fallback value (nothing, false, an empty
 * list or null) instead.
 */
using ConfigSuite.ProjectSettings;
using GrpcProto.Protos;
using Grpc.Core;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Grpc.Net;
using Grpc.Net.Client;
using GrpcProto;
using System.Threading;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
using Logger = Kernel.Helpers.Logger;

namespace Kernel.AppClient
{
    /// <summary>
    /// Abstract with only static members, so callers use it as RecipeClientHelper.Save(...) and
    /// never create an instance.
    /// </summary>
    public abstract class RecipeClientHelper
    {
        /// <summary>
        /// Cached client shared by all methods; null means the next read of Client builds a fresh
        /// one.
        /// </summary>
        static Recipes.RecipesClient mClient;
        public static Recipes.RecipesClient Client
        {
            get {
                // Built on first use and again after any method resets mClient to null.
                if (mClient == null)
                    mClient = new Recipes.RecipesClient(GrpcCertificateHelper.CreateGrpcChannel(false));
                return mClient;
            }
        }
        public static void Save(string recipe)
        {
            try
            {
                // Blocks the calling thread for 150 ms before the request; SaveEx, SaveSync and
                // SaveExSync wait the same way, the load methods do not.
                Thread.Sleep(150);
                // The deadline is 60000 ms from now in UTC; if the service has not answered by
                // then, the call throws, which lands in the catch below.
                Client.Save(
                    new() { Recipe = recipe },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                // Dropping the cached client after success makes the next call go through the
                // Client getter and build a new client and channel.
                mClient = null;
            }
            catch (Exception e)
            {
                // Reset on failure as well, so a client whose call threw is not reused; the error
                // is only logged, so Save gives the caller no sign of failure.
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.Save");
            }
        }
        /// <summary>
        /// Same as Save, plus an explicit path sent with the recipe.
        /// </summary>
        public static void SaveEx(string recipe, string path)
        {
            try
            {
                Thread.Sleep(150);
                Client.SaveEx(
                    new() { Recipe = recipe, Path = path },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.SaveEx");
            }
        }
        /// <summary>
        /// Fire-and-forget load: any failure is logged and swallowed; LoadSync reports the outcome
        /// instead.
        /// </summary>
        public static void Load(string recipe)
        {
            try
            {
                Client.Load(
                    new() { Recipe = recipe },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.Load");
            }
        }
        public static void LoadEx(string recipe, string path)
        {
            try
            {
                Client.LoadEx(
                    new() { Recipe = recipe, Path = path },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.LoadEx");
            }
        }
        public static bool SaveSync(string recipe)
        {
            try
            {
                Thread.Sleep(150);
                var ans = Client.SaveSync(
                    new() { Recipe = recipe },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
                // Returns the service's HasSaved flag; the catch path also yields false, so false
                // covers both a refusal and an error.
                return ans.HasSaved;
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.SaveSync");
            }
            return false;
        }
        public static bool SaveExSync(string recipe, string path)
        {
            try
            {
                Thread.Sleep(150);
                var ans = Client.SaveExSync(
                    new() { Recipe = recipe, Path = path },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
                return ans.HasSaved;
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.SaveExSync");
            }
            return false;
        }
        public static bool LoadSync(string recipe)
        {
            var isLoaded = false;
            try
            {
                var ans = Client.LoadSync(
                    new() { Recipe = recipe },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
                // Waits 10 ms after the reply arrives and before reading HasLoaded.
                Thread.Sleep(10);
                isLoaded = ans.HasLoaded;
            }
            catch (Exception e)
            {
                mClient = null;
                // Stated explicitly for the failure path; isLoaded keeps its initial false if the
                // call itself threw.
                isLoaded = false;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.LoadSync");
            }
            return isLoaded;
        }
        public static bool LoadExSync(string recipe, string path)
        {
            var isLoaded = false;
            try
            {
                var ans = Client.LoadExSync(
                    new() { Recipe = recipe, Path = path },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
                Thread.Sleep(10);
                isLoaded = ans.HasLoaded;
            }
            catch (Exception e)
            {
                mClient = null;
                isLoaded = false;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.LoadExSync");
            }
            return isLoaded;
        }
        /// <summary>
        /// saveMode is passed through as a raw int; the tags array is copied into the request's
        /// repeated field, and a failure anywhere, including while building the request, returns
        /// false.
        /// </summary>
        public static bool CreateRecipe(
            string recipeName, string rpfPath, int saveMode
            , string[] tags, bool isRelativePath)
        {
            var hasCreated = false;
            try
            {
                var ans = Client.CreateRecipe(
                    new()
                    {
                        RecipeName = recipeName,
                        RpfPath = rpfPath,
                        SaveMode = saveMode,
                        Tags = { tags },
                        IsRelativePath = isRelativePath,
                    },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
                hasCreated = ans.HasCreated;
            }
            catch (Exception e)
            {
                mClient = null;
                hasCreated = false;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.CreateRecipe");
            }
            return hasCreated;
        }
        public static bool RemoveRecipe(string recipeName)
        {
            var hasRemoved = false;
            try
            {
                var ans = Client.RemoveRecipe(
                    new() { RecipeName = recipeName },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
                hasRemoved = ans.HasRemoved;
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.RemoveRecipe");
            }
            return hasRemoved;
        }
        /// <summary>
        /// Copies the reply's tags into a new list; an empty list comes back both when the recipe
        /// has no tags and when the call fails.
        /// </summary>
        public static List<string> GetRecipeTags(string recipeName)
        {
            try
            {
                var ans = Client.GetRecipeTags(
                    new() { RecipeName = recipeName },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
                return new List<string>(ans.Tags);
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.GetRecipeTags");
            }
            return new List<string>();
        }
        public static void AppendTagsToRecipe(string recipeName, string tagName)
        {
            // A null tagName is filtered out by the overload below, so no request is sent for it.
            AppendTagsToRecipe(recipeName, new List<string> { tagName });
        }
        public static void AppendTagsToRecipe(string recipeName, List<string> tagNames)
        {
            try
            {
                // Protobuf repeated string fields reject null elements, so nulls are dropped
                // first; a null tagNames list gives null here.
                var tags = tagNames?.Where(tag => tag != null)?.ToList();
                // Only a non-empty filtered list is sent: ["a", null] sends ["a"], while [null],
                // an empty list or a null list sends nothing.
                if (tags is {Count:>0})
                    Client.AppendTagsToRecipe(
                        new() { RecipeName = recipeName, Tags = { tags } },
                        deadline: DateTime.UtcNow.AddMilliseconds(60000));
                // Runs whether or not a request was sent, so the cached client is always dropped
                // here.
                mClient = null;
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.AppendTagsToRecipe");
            }
        }
        public static void RemoveTagsFromRecipe(string recipeName, string tagName)
        {
            RemoveTagsFromRecipe(recipeName, new List<string> { tagName });
        }
        public static void RemoveTagsFromRecipe(string recipeName, List<string> tagNames)
        {
            try
            {
                var tags = tagNames?.Where(tag => tag != null)?.ToList();
                if (tags is {Count:>0})
                {
                    Client.RemoveTagsFromRecipe(
                        new() { RecipeName = recipeName, Tags = { tags } },
                        deadline: DateTime.UtcNow.AddMilliseconds(60000));
                    // Unlike AppendTagsToRecipe, the cached client is kept when no tags survive
                    // filtering and nothing was sent.
                    mClient = null;
                }
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.RemoveTagsFromRecipe");
            }
        }
        /// <summary>
        /// The list is sent unfiltered; an empty list is still sent, and a null list or null
        /// element throws while the request is built and is logged.
        /// </summary>
        public static void ReplaceTagsFromRecipe(string recipeName, List<string> tagNames)
        {
            try
            {
                Client.ReplaceTagsFromRecipe(
                    new() { RecipeName = recipeName, Tags = {tagNames} },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.ReplaceTagsFromRecipe");
            }
        }
        public static List<string> GetRecipeNames(string folderName)
        {
            try
            {
                var ans = Client.GetRecipeNames(
                    new() {  FolderName = folderName },
                    deadline: DateTime.UtcNow.AddMilliseconds(60000));
                mClient = null;
                // Wraps the reply's names in a new list; a failed call falls through to an empty
                // list.
                return new List<string>(ans.Names);
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.GetRecipeNames");
            }
            return new List<string>();
        }
        /// <summary>
        /// Only forgets the cached client; the next method call builds a new one through Client.
        /// </summary>
        public static void Close()
        {
            mClient = null;
        }
        public static List<string> GetRecipeHeader(string recipeName)
        {
            try
            {
                // Sent without a deadline and, on success, keeps the cached client; the header
                // lines come back as a new list.
                return Client.GetRecipeHeader(
                    new() { RecipeName = recipeName }).HeaderRecipe.ToList();
            }
            catch (Exception e)
            {
                mClient = null;
                Logger.Log(MessageSeverity.Error, e, "RecipeClientHelper.GetRecipeHeader");
            }
            // Returns null on failure, unlike GetRecipeNames and GetRecipeTags, so callers must
            // check for null.
            return null;
        }
    }
}
