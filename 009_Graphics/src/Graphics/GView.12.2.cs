/*
 * Builds autocomplete member lists for graphic objects by reflecting over the interfaces of each
 * object's script counterpart, then stores each list in ConfigHelper.AutoCompleteObjectsFunctions
 * under the object's item name and recurses into groupings. It also renames an object's entry in
 * m_oGraphicObjects, and switches hosted Windows Forms controls between a live display in runtime
 * and a bordered placeholder with a snapshot in the editor. That display is refreshed for every
 * document item when the scroll viewer resizes. A selection event passes its temp-memento flag to
 * the undo/redo history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Graphics.Dialogs;
using ConfigSuite.Configuration;
using Graphics.Common;
using Graphics.Utilities;
using System.Windows.Threading;
using Graphic.Commands;
using Graphics.Objects;
using Utilities.Scroller;
using Graphic;
using System.Windows.Forms;
using System.Reflection;
using ConfigSuite.Configuration.AutoComplete;
using Graphics.Translations;
using System.Windows.Media.TextFormatting;
using Kernel.Helpers;
using Graphics.Resolvers;
using Graphics.Objects.ScriptObjects;
using Editors;
using Memento;
using WPFHelpers;
using Graphics.Mementos;

namespace Graphics
{
    public partial class GView : Grid, IView
    {
        #region Set autocomple
        private void InsertObjectToAutoComplete(Objects.IGraphicObject graphicObject)
        {
            if (graphicObject == null)
                return;

            if (graphicObject is GViewElement)
                return;

            // An object whose item name is already registered is skipped entirely, so the Add at
            // the end cannot hit a duplicate key; a registered grouping's children are not
            // revisited either.
            if (ConfigHelper.AutoCompleteObjectsFunctions.ContainsKey(((IRuntimeLoggerHelp)graphicObject).ItemName))
                return;

            List<string> list = new List<string>();
            // Fonctions d'autocompletion

            var scriptObject = _document.getScriptGraphicObjectByName(((IRuntimeLoggerHelp)graphicObject).ItemName);

            if (scriptObject != null)
            {
                var interfaces = scriptObject.GetType().GetInterfaces();
                foreach (Type type in interfaces)
                {
                    // Only interfaces that also appear in ObjectsType contribute members.
                    if (!ObjectsType.Contains(type))
                        continue;

                    MemberInfo[] members = type.GetMembers();

                    foreach (MemberInfo member in members)
                    {
                        // Property accessors show up as get_/set_ methods in GetMembers and are
                        // dropped; the list.Contains check keeps one entry per name when overloads
                        // or several interfaces share a name.
                        if (member.Name.StartsWith("get_") || member.Name.StartsWith("set_") || list.Contains(member.Name) ||
                                        member.Name.Equals("ChangeSeriesThickness") || member.Name.Equals("Screen"))
                            continue;

                        // For these three object types the action and e-sign getters and setters
                        // are excluded as well.
                        if (graphicObject is GBrowserCtrl || graphicObject is GDashboard || graphicObject is GVideoPlayer)
                        {
                            if (member.Name.Equals("GetCanDoAction") || member.Name.Equals("SetCanDoAction") || member.Name.Equals("GetCanESign") || member.Name.Equals("SetCanESign"))
                                continue;
                        }

                        list.Add(member.Name);
                    }
                }
            }

            // A GGroupScreen always ends up with SetScreen and ClearScreen, even when no script
            // object was found and the list started empty.
            if (graphicObject is GGroupScreen)
            {
                if (!list.Contains("SetScreen"))
                    list.Add("SetScreen");
                if (!list.Contains("ClearScreen"))
                    list.Add("ClearScreen");
            }
            else if (graphicObject is GUserObject)
            {
                if (list.Contains("Children"))
                    list.Remove("Children");
            }
            else if (graphicObject is MultiTagViewer)
            {
                if (list.Contains("Add"))
                    list.Remove("Add");
                if (list.Contains("Remove"))
                    list.Remove("Remove");
            }
            else if (graphicObject is GAlarm)
            {
                if (list.Contains("AddFilter"))
                    list.Remove("AddFilter");
                if (list.Contains("RemoveFilter"))
                    list.Remove("RemoveFilter");
            }

            // Dispose is removed for every object type, after the type-specific adjustments.
            if (list.Contains("Dispose"))
                list.Remove("Dispose");

            // Sorted so the stored list is alphabetical, e.g. SetScreen comes before Show.
            list.Sort();
            ConfigHelper.AutoCompleteObjectsFunctions.Add(((IRuntimeLoggerHelp)graphicObject).ItemName, list);

            // Children are processed only after the parent's list is stored, each under the same
            // rules, so nested groupings recurse to any depth.
            if (graphicObject is GGrouping)
            {
                GGrouping gGrouping = ((GGrouping)graphicObject);
                if (gGrouping.Children == null)
                    return;

                foreach (IGraphicObject child in gGrouping.Children)
                {
                    InsertObjectToAutoComplete(child);
                }
            }
        }
        #endregion

        public void UpdateGraphicItemName(IGraphicObject obj)
        {
            if (m_oGraphicObjects.Count <= 0 || obj is null)
                return;

            // The lookup runs only from the first entry of m_oGraphicObjects; if nothing matches,
            // no name is changed.
            var element = m_oGraphicObjects[0].FindItem(obj);
            if (element != null)
            {
                element.Name = obj.Name.Text;
            }
        }

        public void NetControlWrapperHelper(GNetControl netControl)
        {
            if (netControl == null)
                return;

            NetControlWrapper nfc = netControl.ContentControlComponent as NetControlWrapper;
            if (nfc == null)
                return;

            // In runtime the live Windows Forms host is shown without a border; otherwise a
            // 2-pixel border, a caption with the object name and control type, and a snapshot
            // image stand in for it.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                nfc.wfHost.Visibility = Visibility.Visible;
                nfc.oBorder.BorderThickness = new Thickness(0);
                nfc.oTextBlock.Visibility = Visibility.Collapsed;
                nfc.Image.Visibility = Visibility.Collapsed;
            }
            else
            {
                nfc.wfHost.Visibility = Visibility.Collapsed;
                nfc.oBorder.BorderThickness = new Thickness(2);
                nfc.oTextBlock.Visibility = Visibility.Visible;
                nfc.oTextBlock.Text = $"{netControl.Name.Text}\r\n{nfc.FormsControl.GetType().ToString()}";
                nfc.Image.Visibility = Visibility.Visible;

                // The snapshot is taken from the hosted control once; later calls only resize the
                // existing image to the object's width and height.
                if (nfc.Image.Source == null)
                {
                    nfc.Image.Source = WPFHelpers.WPFHelper.GetScreen(nfc.wfHost.Child);
                    nfc.Image.Stretch = Stretch.Fill;
                }
                else
                {
                    nfc.Image.Width = netControl.Size._Width;
                    nfc.Image.Height = netControl.Size._Height;
                }
            }
        }

        #region ScrollViewer

        private void scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_document != null)
            {
                foreach (IGraphicObject obj in _document.Items)
                {
                    // Items that are not GNetControl cast to null, which NetControlWrapperHelper
                    // returns on immediately.
                    NetControlWrapperHelper(obj as GNetControl);
                }
            }
        }

        #endregion

        #region SelectedItems
        private void GViewSelectedItems_CanCleanTempMemento(bool canClean)
        {
            // The flag is stored as is in the undo/redo history.
            m_oUndoRedoHistory.CanCleanTempMemento = canClean;
        }
        #endregion
    }
}
