/*
 * Saves a Recipe to an XML file, and loads one back into live tags. Failures are logged and
 * recorded in _saveResult or _loadResult rather than thrown. Loading first works out the real
 * path: a path starting with '@' can be looked up through a tag, and the result is made absolute
 * against Folder or the project path. It then reads the file as text or XML according to SaveMode.
 * Next it clears the dynamic vectors and calls GrabParameteres, then writes each matching item
 * value to the tags gathered from RecipeItems. All tag writes share one lazily created EngineInfo,
 * and TagManager.SaveLateManagersList runs once after them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Editors;
using Kernel.Tag;
using System.Xml.Serialization;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel;
using RecipeEditor.Utils;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;

namespace RecipeEditor
{
    public partial class RecipeDocument : AbstractDocument, IReferencedObject
    {
        #region methods

        /// <summary> serialize recipe
        /// save recipe to file 
        /// </summary>
        private void SaveRecipe(string sPath, Recipe recipe)
        {
            // Saves the recipe as XML; a null or empty path or any exception clears _saveResult,
            // and a failure is logged instead of thrown.
            FileStream fs = null;
            try
            {
                if (string.IsNullOrEmpty(sPath))
                {
                    _saveResult = false;
                    return;
                }

                // Only the last path segment is checked for an extension, so a dot in a folder
                // name does not count. For example, "C:/data/r.txt" becomes "C:/data/r.xml", and
                // "C:/v1.2/recipe" gets ".xml" appended.
                var fPath = sPath.Replace("/", "\\");

                if (fPath.Contains("\\"))
                {
                    fPath = fPath.Substring(fPath.LastIndexOf("\\"));
                }

                if (fPath.Contains('.'))
                {
                    // The check ignores case, so a name already ending in ".XML" is kept as it is.
                    if (!fPath.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sPath = sPath.Substring(0, sPath.LastIndexOf('.')) + ".xml";
                    }
                }
                else
                {
                    sPath += ".xml";
                }

                // The whole missing folder chain is created before the file is opened.
                if (!Directory.Exists(System.IO.Path.GetDirectoryName(sPath)))
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(sPath));
                }

                // FileMode.Create overwrites an existing file, and the success message is logged
                // only after Serialize returns.
                fs = new FileStream(sPath, FileMode.Create);

                new XmlSerializer(typeof(Recipe)).Serialize(fs, recipe);
                var msg = string.Format(StringTable.SVRecipe_SuccessfulSave, sPath);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.RecipeEditor, msg);
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.General, string.Format(StringTable.RecipeDocument_ErrorProcessingDocument, Name), e);
                _saveResult = false;
            }
            finally
            {
                // The stream is released in finally, so a throw from Serialize does not leave the
                // file handle open.
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                    fs = null;
                }
            }
        }

        /// <summary>
        /// Load recipe from RecipePath
        /// </summary>
        public void LoadRecipe()
        {
            // Uses RecipePath, which then goes through the same '@' lookup and path resolution as
            // any other path.
            LoadRecipe(RecipePath);
        }

        /// <summary>
        /// Load recipe from sPath
        /// </summary>
        public void LoadRecipe(string sPath)
        {
            // Any exception outside the per-tag loop is logged and clears the result here, so a
            // failed load never throws to the caller.
            try
            {
                if (!string.IsNullOrEmpty(sPath))
                {
                    char c = '@';
                    // If no tag with this name is found, the '@' string itself is carried on as
                    // the file path.
                    if (sPath.StartsWith(c.ToString()))
                    {
                        ITag atg = TagManager.GetITag(sPath);
                        if (atg != null)
                        {
                            sPath = atg.Value.ValueString;
                        }
                    }
                }

                // Set before loading and cleared on a null recipe, a failed tag write or any other error.
                _loadResult = true;

                if (IsRelativePath)
                {
                    // Uri resolution replaces the base's last segment unless it ends with a
                    // separator. "C:\proj\recipes\" with "a.xml" gives "C:\proj\recipes\a.xml",
                    // but "C:\proj\recipes" gives "C:\proj\a.xml". An absolute sPath is returned
                    // unchanged.
                    sPath = new Uri(new Uri(Folder), sPath).LocalPath;
                }
                else
                {
                    sPath = new Uri(new Uri(Paths.ProjectPath), sPath).LocalPath;
                }

                Recipe recipe = null;

                var mode = SaveMode;
                // The default mode reads text and XML mode reads XML. Any other mode leaves recipe
                // null, so the load fails below.
                if (mode == default(RecipeSaveMode))
                {
                    recipe = ReadRecipeText(sPath);
                }
                else if (mode == RecipeSaveMode.XML)
                {
                    recipe = ReadRecipeXml(sPath);
                }

                if (recipe == null)
                {
                    _loadResult = false;
                    return;
                }

                // Vectors are cleared before GrabParameteres and the tag writes, so no values are
                // left over from an earlier load.
                ClearDynamicVectors();
                GrabParameteres(recipe);

                var tags = new List<ITag>();
                foreach (var vector in RecipeItems)
                {
                    tags.AddRange(TagManager.GetAllITags(vector.TagName, null));
                }

                foreach (var tag in tags)
                {
                    var tagName = tag.Name.ValueString;
                    if (tagName.Contains('/'))
                    {
                        // Only the segment after the last '/' is matched, as Recipe.AddItems saved
                        // it: "Group/Speed" and "Area/Pump/Speed" match an item named "Speed".
                        tagName = tagName.Split('/').Last();
                    }

                    // If several items share a name, the first one wins. Tags with no matching
                    // item keep their current values.
                    var rcpItem = recipe.Items.FirstOrDefault(item => item.TagName == tagName);
                    if (rcpItem == null)
                    {
                        continue;
                    }

                    // Each tag has its own try block, so one failed write is logged and clears
                    // _loadResult while the remaining tags are still written.
                    try
                    {
                        if (tag != null)
                        {
                            // An item with a null value is skipped, and its tag keeps its current
                            // value.
                            if (rcpItem.Value != null)
                            {
                                object value = rcpItem.Value;
                                if (tag.Type == EnumTagType.DateTime)
                                {
                                    // For DateTime tags, a stored string of digits is read as a
                                    // tick count; anything else is passed on unchanged.
                                    if (long.TryParse(rcpItem.Value.ToString(), out var result))
                                    {
                                        value = new DateTime(result);
                                    }
                                }

                                if (_engineInfo == null)
                                {
                                    // The EngineInfo is created once and reused for later loads,
                                    // so its Info keeps the Name it had when first created.
                                    _engineInfo = new EngineInfo(RecipeUtil.RecipeEngine);
                                    _engineInfo.Info = Name;
                                }

                                tag.SetValueWithEngineInfo(value, _engineInfo);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.General, string.Format(StringTable.RecipeDocument_ErrorProcessingDocument, Name), e);
                        _loadResult = false;
                    }
                }

                // This runs once after all writes, including when some of them failed.
                TagManager.SaveLateManagersList();
            }
            catch (Exception e)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.General, string.Format(StringTable.RecipeDocument_ErrorProcessingDocument, Name), e);
                _loadResult = false;
            }
        }

        /// <summary>
        /// clear the dynamic vectors of all recipe items
        /// </summary>
        private void ClearDynamicVectors()
        {
            foreach (var item in RecipeItems)
            {
                // Items without a tag name are skipped, and so are names with no dynamic vector.
                if (string.IsNullOrEmpty(item.TagName))
                {
                    continue;
                }

                DynamicVector vector = TagManager.GetDynamicVector(item.TagName);
                if (vector != null)
                {
                    vector.Clear();
                }
            }
        }

        #endregion
    }
}
