/*
 * Exposes recipe operations as static methods, each carrying a DrasaLin signature string and
 * identifier. Every method routes its call the same way: when
 * RuntimeConfiguration.Program.IsRemote is true it goes to RecipeClientHelper, otherwise to
 * RecipeUtil. The class holds no state, so the flag is read again on each call and a change to it
 * affects the next call. Results from the chosen helper are returned unchanged. The wrappers add
 * only defaults for tags, relative paths and save mode, and limit an integer save mode to a
 * defined value.
 */
using System.Collections.Generic;
using RecipeEditor;
using RecipeEditor.Utils;
using Kernel.AppClient;
using ConfigSuite;

namespace ZentaDex.Libs
{

    /// <summary>
    /// Members are all static and reached through the type name. The BriteDex attribute sits on the
    /// class, while each method has its own DrasaLin entry.
    /// </summary>
    [BriteDex]
    public class SVRecipe
    {
        #region Recipe


        /// <summary>
        /// The Recipe 'Save' function Saves a Recipe File.
        /// </summary>
        [DrasaLin("void Save(string RecipeFile)", "ZentaDex_PHIRecipe_Save1")]
        public static void Save(string RecipeFile)
        {
            // The flag is read on every call rather than cached, so two saves in a row can take
            // different routes if it changes in between. RecipeFile is passed on without any
            // check.
            if(RuntimeConfiguration.Program.IsRemote)
                RecipeClientHelper.Save(RecipeFile);
            else
                RecipeUtil.Save(RecipeFile);
        }

        /// <summary>
        /// In this Path overload the remote side uses a separately named helper, SaveEx, while the
        /// local side reuses an overload of RecipeUtil.Save. Both sides keep the order RecipeFile
        /// then Path.
        /// </summary>
        [DrasaLin("void Save(string RecipeFile, string Path)", "ZentaDex_PHIRecipe_Save2")]
        public static void Save(string RecipeFile, string Path)
        {
            if (RuntimeConfiguration.Program.IsRemote)
                RecipeClientHelper.SaveEx(RecipeFile, Path);
            else
                RecipeUtil.Save(RecipeFile, Path);
        }

        /// <summary>
        /// Mirrors Save(string): it makes the same flag test and passes the file name unchanged to
        /// whichever loader is chosen.
        /// </summary>
        [DrasaLin("void Load(string RecipeFile)", "ZentaDex_PHIRecipe_Load1")]
        public static void Load(string RecipeFile)
        {
            if (RuntimeConfiguration.Program.IsRemote)
                RecipeClientHelper.Load(RecipeFile);
            else
                RecipeUtil.Load(RecipeFile);
        }

        /// <summary>
        /// As with the two-argument Save, the remote branch switches to the LoadEx name while
        /// RecipeUtil keeps a Load overload.
        /// </summary>
        [DrasaLin("void Load(string RecipeFile, string Path)", "ZentaDex_PHIRecipe_Load2")]
        public static void Load(string RecipeFile, string Path)
        {
            if (RuntimeConfiguration.Program.IsRemote)
                RecipeClientHelper.LoadEx(RecipeFile, Path);
            else
                RecipeUtil.Load(RecipeFile, Path);
        }

        /// <summary>
        /// Saves a Recipe File 
        /// </summary>
        [DrasaLin("bool SaveAndWait(string RecipeFile)", "ZentaDex_PHIRecipe_SaveAndWait1")]
        public static bool SaveAndWait(string RecipeFile)
        {
            // The boolean comes straight from the helper, with no retry or conversion here, so
            // callers must check it themselves.
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.SaveSync(RecipeFile);
            else
                return RecipeUtil.SaveAndWait(RecipeFile);
        }

        /// <summary>
        /// Saves a Recipe File 
        /// </summary>
        [DrasaLin("bool SaveAndWait(string RecipeFile, string Path)", "ZentaDex_PHIRecipe_SaveAndWait2")]
        public static bool SaveAndWait(string RecipeFile, string Path)
        {
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.SaveExSync(RecipeFile, Path);
            else
                return RecipeUtil.SaveAndWait(RecipeFile, Path);
        }

        /// <summary>
        /// Loads a Recipe File 
        /// </summary>
        [DrasaLin("bool LoadAndWait(string RecipeFile)", "ZentaDex_PHIRecipe_LoadAndWait1")]
        public static bool LoadAndWait(string RecipeFile)
        {
            // Method names differ across the branches here. The local branch calls
            // RecipeUtil.LoadSync rather than a LoadAndWait method, and the path overload below
            // uses LoadExSync on both sides.
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.LoadSync(RecipeFile);
            else
                return RecipeUtil.LoadSync(RecipeFile);
        }

        /// <summary>
        /// Loads a Recipe File 
        /// </summary>
        [DrasaLin("bool LoadAndWait(string RecipeFile, string Path)", "ZentaDex_PHIRecipe_LoadAndWait2")]
        public static bool LoadAndWait(string RecipeFile, string Path)
        {
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.LoadExSync(RecipeFile, Path);
            else
                return RecipeUtil.LoadExSync(RecipeFile, Path);
        }

        /// <summary>
        /// Creates a Recipe
        /// </summary>
        [DrasaLin("bool CreateRecipe(string recipeName, string filePath)", "ZentaDex_PHIRecipe_CreateRecipe")]
        public static bool CreateRecipe(string recipeName, string pathRpf)
        {
            // This is the shortest CreateRecipe form. It fills in File save mode, an empty tag
            // array and true for isRelative. The remote helper takes the mode as an int, so the
            // enum is cast, while RecipeUtil takes the enum itself.
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.CreateRecipe(recipeName, pathRpf, (int)RecipeSaveMode.File, new string[] { }, true);
            else
                return RecipeUtil.CreateRecipe(recipeName, pathRpf, RecipeSaveMode.File, new string[] { }, true);
        }

        /// <summary>
        /// Tags are copied into an array with ToArray. A null tags list throws
        /// NullReferenceException before either helper is reached, while an empty list gives the
        /// same empty array as the overload above.
        /// </summary>
        [DrasaLin("bool CreateRecipe(string recipeName, string filePath, List<string> tags)", "ZentaDex_PHIRecipe_CreateRecipe1")]
        public static bool CreateRecipe(string recipeName, string pathRpf, List<string> tags)
        {
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.CreateRecipe(recipeName, pathRpf, (int)RecipeSaveMode.File, tags.ToArray(), true);
            else
                return RecipeUtil.CreateRecipe(recipeName, pathRpf, RecipeSaveMode.File, tags.ToArray(), true);
        }

        /// <summary>
        /// Works like the first CreateRecipe but lets the caller choose isRelative. Save mode stays
        /// fixed to File and tags stay empty.
        /// </summary>
        [DrasaLin("bool CreateRecipe(string recipeName, string filePath, bool isRelative)", "ZentaDex_PHIRecipe_CreateRecipe2")]
        public static bool CreateRecipe(string recipeName, string pathRpf, bool isRelative)
        {
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.CreateRecipe(recipeName, pathRpf, (int)RecipeSaveMode.File, new string[] { }, isRelative);
            else
                return RecipeUtil.CreateRecipe(recipeName, pathRpf, RecipeSaveMode.File, new string[] { }, isRelative);
        }

        [DrasaLin("bool CreateRecipe(string recipeName, string filePath, List<string> tags, bool isRelative)", "ZentaDex_PHIRecipe_CreateRecipe3")]
        public static bool CreateRecipe(string recipeName, string pathRpf, List<string> tags, bool isRelative)
        {
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.CreateRecipe(recipeName, pathRpf, (int)RecipeSaveMode.File, tags.ToArray(), isRelative);
            else
                return RecipeUtil.CreateRecipe(recipeName, pathRpf, RecipeSaveMode.File, tags.ToArray(), isRelative);
        }

        /// <summary>
        /// Creates a Recipe
        /// </summary>
        [DrasaLin("bool CreateRecipe(string recipeName, string filePath, List<string> tags, bool isRelative, int saveMode)", "ZentaDex_PHIRecipe_CreateRecipe4")]
        public static bool CreateRecipe(string recipeName, string pathRpf, List<string> tags, bool isRelative, int saveMode)
        {
            //protect from bad value bottom of range
            if (saveMode != (int)RecipeSaveMode.XML)
            {
                // Any value other than XML, including negatives or numbers past the enum,
                // becomes File, so the enum cast below always yields a defined member.
                // Example: 7 becomes File, and only the exact XML value survives.
                saveMode = (int)RecipeSaveMode.File;
            }
            // By this point saveMode holds either the XML value or the File value. The remote side
            // receives the int as is, and the local side casts it back to RecipeSaveMode. For
            // example, passing the XML value gives an XML recipe on either side, and any other
            // number gives File.
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.CreateRecipe(recipeName, pathRpf, saveMode, tags.ToArray(), isRelative);
            else
                return RecipeUtil.CreateRecipe(recipeName, pathRpf, (RecipeSaveMode)saveMode, tags.ToArray(), isRelative);
        }
        /// <summary>
        /// Removes a Recipe
        /// </summary>
        [DrasaLin("bool RemoveRecipe(string recipeName)", "ZentaDex_PHIRecipe_RemoveRecipe")]
        public static bool RemoveRecipe(string recipeName)
        {
            // The recipe is removed by name only, with no path, and the helper's boolean is passed
            // back unchanged.
            if (RuntimeConfiguration.Program.IsRemote)
                return RecipeClientHelper.RemoveRecipe(recipeName);
            else
                return RecipeUtil.RemoveRecipe(recipeName);
        }

        /// <summary>
        /// Gets the Recipe Tags
        /// </summary>
        [DrasaLin("List<string> GetRecipeTags(string recipeName)", "ZentaDex_PHIRecipe_GetRecipeTags")]
        public static List<string> GetRecipeTags(string recipeName)
        {
            // The wrapper returns whatever list the helper gives, including null or empty, without
            // copying or filtering it.
            if (RuntimeConfiguration.Program.IsRemote)
            {
                return RecipeClientHelper.GetRecipeTags(recipeName);
            }
            else
            {
                return RecipeUtil.GetRecipeTags(recipeName);
            }
        }

        /// <summary>
        /// Adds tag(s) to an existing recipe.
        /// </summary>
        [DrasaLin("void AppendTagsToRecipe(string recipeName, string tagName)", "ZentaDex_PHIRecipe_AppendTagsToRecipes")]
        public static void AppendTagsToRecipe(string recipeName, string tagName)
        {
            // This is the single-tag overload, and a List overload follows. Each forwards to the
            // same-named helper method, chosen by C# overload resolution on the argument type.
            if (RuntimeConfiguration.Program.IsRemote)
            {
                RecipeClientHelper.AppendTagsToRecipe(recipeName, tagName);
            }
            else
            {
                RecipeUtil.AppendTagsToRecipe(recipeName, tagName);
            }
        }

        /// <summary>
        /// Adds tag(s) to an existing recipe.
        /// </summary>
        [DrasaLin("void AppendTagsToRecipe(string recipeName, List<string> tagNames)", "ZentaDex_PHIRecipe_AppendTagsToRecipes1")]
        public static void AppendTagsToRecipe(string recipeName, List<string> tagNames)
        {
            // The list is passed on as a List, not converted to an array as CreateRecipe does, so
            // the helpers receive the caller's own list object.
            if (RuntimeConfiguration.Program.IsRemote)
            {
                RecipeClientHelper.AppendTagsToRecipe(recipeName, tagNames);
            }
            else
            {
                RecipeUtil.AppendTagsToRecipe(recipeName, tagNames);
            }
        }

        /// <summary>
        /// Removes tag(s) from an existing recipe.
        /// </summary>
        [DrasaLin("void RemoveTagsFromRecipe(string recipeName, string tagName)", "ZentaDex_PHIRecipe_RemoveTagsFromRecipe")]
        public static void RemoveTagsFromRecipe(string recipeName, string tagName)
        {
            // Removal mirrors AppendTagsToRecipe: it takes one string or a list and uses the same
            // remote/local split. No result is returned here.
            if (RuntimeConfiguration.Program.IsRemote)
            {
                RecipeClientHelper.RemoveTagsFromRecipe(recipeName, tagName);
            }
            else
            {
                RecipeUtil.RemoveTagsFromRecipe(recipeName, tagName);
            }
        }

        /// <summary>
        /// Removes tag(s) from an existing recipe.
        /// </summary>
        [DrasaLin("void RemoveTagsFromRecipe(string recipeName, List<string> tagNames)", "ZentaDex_PHIRecipe_RemoveTagsFromRecipe1")]
        public static void RemoveTagsFromRecipe(string recipeName, List<string> tagNames)
        {
            if (RuntimeConfiguration.Program.IsRemote)
            {
                RecipeClientHelper.RemoveTagsFromRecipe(recipeName, tagNames);
            }
            else
            {
                RecipeUtil.RemoveTagsFromRecipe(recipeName, tagNames);
            }
        }

        /// <summary>
        /// Replaces tag(s) from an existing recipe.
        /// </summary>
        [DrasaLin("void ReplaceTagsFromRecipe(string recipeName, List<string> tagNames)", "ZentaDex_PHIRecipe_ReplaceTagsFromRecipe")]
        public static void ReplaceTagsFromRecipe(string recipeName, List<string> tagNames)
        {
            // Replacement has only a list overload. The list is passed through without a null or
            // empty check, so the helper decides what an empty list means.
            if (RuntimeConfiguration.Program.IsRemote)
            {
                RecipeClientHelper.ReplaceTagsFromRecipe(recipeName, tagNames);
            }
            else
            {
                RecipeUtil.ReplaceTagsFromRecipe(recipeName, tagNames);
            }
        }

        [DrasaLin("List<string> GetRecipeNames(string folderName)", "ZentaDex_PHIRecipe_GetRecipeNames")]
        public static List<string> GetRecipeNames(string folderName)
        {
            if (RuntimeConfiguration.Program.IsRemote)
            {
                return RecipeClientHelper.GetRecipeNames(folderName);
            }
            else
            {
                return RecipeUtil.GetRecipeNames(folderName);
            }
        }

        /// <summary>
        /// The header comes back from the helper as a list of strings, with no further parsing
        /// here.
        /// </summary>
        [DrasaLin("List<string> GetRecipeHeader(string recipeName)", "ZentaDex_GetRecipeHeader")]
        public static List<string> GetRecipeHeader(string recipeName)
        {
            if (RuntimeConfiguration.Program.IsRemote)
            {
                return RecipeClientHelper.GetRecipeHeader(recipeName);
            }
            else
            {
                return RecipeUtil.GetRecipeHeader(recipeName);
            }
        }

        #endregion
    }
}
