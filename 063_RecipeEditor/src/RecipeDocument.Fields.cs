using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using Kernel.Engine;
using RecipeEditor.Objects.Properties;
using WPFHelpers.Collections;

namespace RecipeEditor
{
    public partial class RecipeDocument
    {
        /// <summary>The text a smart recipe is read into and written from (LoadSaveSmart).</summary>
        private RichTextBox BackupText
        {
            get => _richTextBox;
            set => _richTextBox = value;
        }

        /// <summary>A smart load found its file: LoadResult.</summary>
        private bool IsBackupEnabled
        {
            get => _loadResult == true;
            set => _loadResult = value;
        }

        /// <summary>A smart save found its file and wrote it: SaveResult.</summary>
        private bool IsBackupValid
        {
            get => _saveResult == true;
            set => _saveResult = value;
        }

        /// <summary>
        /// The first listener of UpdateMTVDynamicEvent (the initial value of its handler list). The
        /// document shows no dynamic vector itself, so it has nothing to refresh; the views that
        /// show one register their own handlers.
        /// </summary>
        private static void UpdateDynamic(string tagName)
        {
        }
    }
}
