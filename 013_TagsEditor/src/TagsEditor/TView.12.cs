using System;
using System.Collections.Generic;
using System.Linq;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Editors;
using Editors.Controls;
using WPFHelpers.DataVirtualization;
using System.Windows;
using Microsoft.Win32;
using TagsEditor.Controls.TagsList;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using ConfigSuite.Internationalization;

namespace TagsEditor
{
    /// <summary>
    /// Логика взаимодействия для TView.xaml
    /// </summary>
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {
        /// <summary>
        /// Asks to save only when this view's document matches name; a Cancel answer aborts the
        /// caller's operation by throwing NewTagException.
        /// </summary>
        private void PromptSaveIfDirty(string name)
        {
            string sPath;
            sPath = Paths.GetParcialPath(Document.FullName);
            if (String.IsNullOrEmpty(sPath))
            {
                // With no partial path, tab separators in name become '/' so it can be compared
                // with a path.
                sPath = name.Replace('\t', '/');
            }
            if (!String.IsNullOrEmpty(sPath))
            {
                // The comparison ignores case, so names differing only in letter case count as the
                // same document.
                if (!sPath.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return;
                }                              
                if (Document.IsDirty)
                {
                    if (document != null)
                    {
                        MessageBoxResult result = WPFHelpers.Dialogs.CustomMessageBox.Show(
                            String.Format(StringTable.TagDirty_Question, document.Name), StringTable.Notification, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                        if (result == MessageBoxResult.No)
                            return;
                        if (result == MessageBoxResult.Cancel)
                            throw new NewTagException();
                        if (result == MessageBoxResult.Yes)
                            MenuCommand("Save");
                    }
                }
            }
        }

        /// <summary>
        /// Обработчик события выделения группы тегов
        /// </summary>
        private void RefreshSelectedTag(Controls.TagsList.TagWrapper sender, string sError)
        {
            SelectedTag();
            FindResource("tale");
        }

        /// <summary>
        /// Links a copied wrapper back to the changed-tag entry for its original tag object, so the
        /// entry follows the copy.
        /// </summary>
        private void HandleTagClone(Controls.TagsList.TagWrapper sender, object hTag)
        {
            if ((sender == null) || (hTag == null))
            {
                throw new ArgumentException();
            }
           
            // Unregistering first means each wrapper relinks on its first clone only.
            sender.UnregisterOnCloneTag(HandleTagClone);
  
            // A clone of an object that is not in tagObjects, or has no matching entry in
            // indexTagWrappers, is ignored.
            int index = tagObjects.IndexOf(hTag);  
            if(index < 0)
            {
                return;
            }
            int pos = indexTagWrappers.FindIndex((x) => x != null && x.Index == index);
            if((pos < 0) || (indexTagWrappers[pos] == null))
            {
                return;
            }
            indexTagWrappers[pos].Wrapper = sender;
            // Index becomes the position in indexTagWrappers, not the index in tagObjects.
            sender.Index = pos;

            return;
        }
    }
}
