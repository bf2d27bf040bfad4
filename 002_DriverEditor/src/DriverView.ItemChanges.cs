/*
 * Keeps a driver document view in step with edits to its items. The PropertyChanged event is
 * stored in a shared handler field that both accessors update with a compare-and-swap loop rather
 * than a lock. CanSaveDocuments gathers the current and previous tags of live and removed items,
 * finds each tag's manager and refuses to save while that manager's tag editor is open and dirty.
 * The item callbacks mark the document dirty, publish changes, call ShouldKeepItem and copy
 * property values into their password boxes.
 */
using ConfigSuite.Internationalization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WPFHelpers;
using WPFHelpers.Collections;

namespace DriverEditor
{
    /// <summary>
    /// Vista del documento de driver
    /// </summary>
    public partial class DriverView : ScrollViewer, Editors.IView, Editors.ISelectable, IDisposable, Editors.ICommunicationView, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Reads a snapshot of the handler, builds the combined delegate from it, and
                // installs it only if the field still holds that snapshot; if another thread
                // changed it meanwhile, CompareExchange returns the newer value and the loop
                // retries with it, so no subscription is lost.
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove, which yields null once the last
                // handler is gone.
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler removed = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, removed, previous);
                }
                while (current != previous);
            }
        }

        /// <summary>
        /// lista con los elementos del driver
        /// </summary>
        public PHIObservableCollectionWpf<Kernel.Helpers.Drivers.IDriverItem> Items => driverItems2;

        /// <summary>
        /// Si podemos guardar los documentos (no hay ninguna variable en edicion abierta)
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        public bool CanSaveDocuments(Editors.IViewContainer container)
        {
            //reunir nombres actuales y anteriores de los elementos
            System.Collections.Generic.List<string> lstRep = new System.Collections.Generic.List<string>();
            // Both Tag and OldTag are collected, so a renamed item still checks the editor of its
            // former tag; Contains keeps each name only once.
            foreach (Kernel.Helpers.Drivers.IDriverItem oItem in driverItems2)
            {
                if (!lstRep.Contains(oItem.Tag))
                {
                    lstRep.Add(oItem.Tag);
                }
                if (!lstRep.Contains(oItem.OldTag))
                {
                    lstRep.Add(oItem.OldTag);
                }
            }

            //incluir tambien los elementos eliminados
            foreach (Kernel.Helpers.Drivers.IDriverItem oItem in removedItems)
            {
                if (!lstRep.Contains(oItem.Tag))
                {
                    lstRep.Add(oItem.Tag);
                }
                if (!lstRep.Contains(oItem.OldTag))
                {
                    lstRep.Add(oItem.OldTag);
                }
            }

            //buscar en tabs abiertos que pertenezcan a un tagdriver
            foreach (string sTag in lstRep)
            {
                // Items without a tag or previous tag add null or empty entries, which are skipped
                // here.
                if (string.IsNullOrEmpty(sTag))
                {
                    continue;
                }
                //verificar si está abierto un tag que pertenezca a este driver
                Kernel.Tag.TagEnumerator tenum = new Kernel.Tag.TagEnumerator("@" + sTag);
                try
                {
                    // Only the first result of the enumerator is used to resolve the tag manager.
                    if (tenum.MoveNext())
                    {
                        Kernel.Tag.TagManager tm = Kernel.Tag.TagManager.GetManagerFromTagName(tenum.Current.MainTag);
                        // If no manager matches the name with its leading "@", the lookup is
                        // retried without it.
                        if (tm == null && tenum.Current.MainTag.StartsWith("@"))
                        {
                            tm = Kernel.Tag.TagManager.GetManagerFromTagName(tenum.Current.MainTag.Substring(1));
                        }
                        //verificar si está modificado
                        if (tm != null)
                        {
                            // The editor is located by its file path: the tags path plus the
                            // manager name and ".tg".
                            Editors.IView tabed = container.IsViewOpened(Kernel.Helpers.Paths.AppendTagsPath(tm.Name + ".tg"));
                            if (tabed != null)
                            {
                                if (tabed.Document.IsDirty)
                                {
                                    // Stops at the first dirty editor found, after notifying which
                                    // manager blocks the save.
                                    WPFHelpers.MockHelper.Mock.notification.Show(string.Format(StringTable.TagsGrid_TagsModifiedError, tm.Name));
                                    return false;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on every path, including the early return false, so each enumerator is
                    // disposed.
                    tenum.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// Callback ante el cambio de propiedad de un driver
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // TemplateItems changes are ignored entirely: no dirty flag, no ShouldKeepItem call
            // and no password refresh.
            if (e.PropertyName == "TemplateItems")
            {
                return;
            }
            // While the combobox is locked, changes are ignored in the same way.
            if (this.IsComboboxLocked)
            {
                return;
            }
            bool changed = true;
            // A Tag change marks the document dirty only if ValidateItemTag returns true; any
            // other property always marks it dirty.
            if (e.PropertyName == "Tag")
            {
                if (sender is Kernel.Helpers.Drivers.IDriverItem)
                {
                    changed = ValidateItemTag(sender as Kernel.Helpers.Drivers.IDriverItem);
                }
            }
            if (changed)
            {
                m_oDocument.IsDirty = true;
            }
            // Runs whether or not the document was marked dirty.
            ShouldKeepItem(null);
            // Senders that are not a DriverDocumentProperty become null here, and
            // UpdatePasswordBoxes then returns at once.
            UpdatePasswordBoxes(sender as Objects.Properties.DriverDocumentProperty);
        }

        /// <summary>
        /// Callback ante el cambio de propiedad de un driver
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Fires before the value changes: a document property publishes itself, while any
            // other sender publishes the current cell selection.
            if (sender is Objects.Properties.DriverDocumentProperty)
            {
                PublishPropertyChanged(sender as Objects.Properties.DriverDocumentProperty);
            }
            else
            {
                PublishSelectedCells();
            }
        }

        /// <summary>
        /// Actualizamos las contraseñas
        /// </summary>
        /// <param name="oDP"></param>
        private void UpdatePasswordBoxes(Objects.Properties.DriverDocumentProperty oDP)
        {
            if (oDP == null)
            {
                return;
            }

            // The map may be null or lack this property; either way no box is touched.
            if (passwordBoxesByProperty != null)
            {
                if (passwordBoxesByProperty.ContainsKey(oDP))
                {
                    foreach (System.Windows.Controls.PasswordBox oItem in passwordBoxesByProperty[oDP])
                    {
                        // Writes only when the text differs, so boxes already showing the value
                        // are left alone.
                        if (oItem.Password != oDP.Value)
                        {
                            oItem.Password = oDP.Value;
                        }
                    }
                }
            }
        }
    }
}
