using System;
using System.IO;
using System.Xml.Serialization;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace RecipeEditor
{
    public partial class RecipeDocument
    {
        /// <summary>
        /// The recipe of the text file Save_Text wrote (its extension made ".rpf" as Save_Text
        /// does); null when the file can't be read.
        /// </summary>
        private Recipe ReadRecipeText(string path)
        {
            try
            {
                Recipe recipe = new Recipe();
                foreach (string line in File.ReadAllLines(System.IO.Path.ChangeExtension(path, "rpf")))
                {
                    RecipeItem item = RecipeItem.ReadFromFile(line);
                    if (item != null)
                        recipe.Items.Add(item);
                }
                return recipe;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RECIPE_EDITOR, StringTable.RecipeDocument_ErrorFileNotFound, ex);
                return null;
            }
        }

        /// <summary>
        /// The recipe of the XML file SaveRecipe(path, recipe) wrote (its extension made ".xml" as
        /// SaveRecipe does); null when the file can't be read.
        /// </summary>
        private Recipe ReadRecipeXml(string path)
        {
            try
            {
                using (FileStream stream = new FileStream(System.IO.Path.ChangeExtension(path, "xml"), FileMode.Open, FileAccess.Read))
                {
                    return (Recipe)new XmlSerializer(typeof(Recipe)).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.RECIPE_EDITOR, StringTable.RecipeDocument_ErrorFileNotFound, ex);
                return null;
            }
        }

        /// <summary>The recipe document as a whole, for the messages about it.</summary>
        public override EditorReference GetEditorReference()
        {
            return new RecipeEditorReference(FullNameDocument);
        }

        /// <summary>A part of the document ("TriggerSave", "TriggerLoad", ...), for the messages about it.</summary>
        public EditorReference GetEditorReference(string info)
        {
            return GetEditorReference(FullNameDocument, info);
        }
    }
}
