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
        // The pieces read the fields of RecipeDocument.cs under these names.
        private ref bool? bRS5XoJFp2w => ref _saveResult;
        private ref bool? fIX5Xsa0biv => ref _loadResult;
        private ref EngineInfo f9j5XyGiZCS => ref _engineInfo;
        private ref List<Block> ikn5BHBTKU3 => ref _blocks;
        private ref FillView gJX5XMLkBBc => ref _fillView;
        private ref List<RcpItem> bsj5X4GKMfH => ref _recipeItems;
        private ref string Ikk5XzJoWyi => ref _recipePath;
        private ref string ehp5BaNaIoF => ref _triggerSave;
        private ref string KgH5BUNOFf7 => ref _triggerLoad;
        private ref bool B1d5BNwOw21 => ref _isRelativePath;
        private ref int ccH5Bw0nqjO => ref _typeIndex;
        private ref SmartConfig trR5BQVSn1F => ref _smartConfig;
        private ref PHIObservableCollectionWpf<RcpItem> sqM5Bu60JTn => ref _recipeViewItems;
        private ref bool GdC5B8nBkXN => ref _documentFlag;
        private static ref UpdateMTVDynamicHandler GmR5Bjb1uD2 => ref _updateDynamicHandler;
        private static ref char[] Ius5XkjaAoy => ref _nullChars;
        private static ref char[] rQd5XnWZ2Yk => ref _controlChars;

        // ... and its methods.
        private void xPq5XGu0Brs(Recipe recipe) => GrabParameteres(recipe);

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
