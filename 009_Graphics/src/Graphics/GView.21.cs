using AlarmsEditor;
using ConfigSuite.Configuration;
using Editors;
using Graphics.Dialogs;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using ICSharpCode.AvalonEdit.Document;
using Kernel.Helpers;
using ScottPlot.PlotStyles;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView
    {
        #region Privated Methods
        /// <summary>
        /// Various objects can have children, such as groupings and screens.
        /// The developer can create functions that are used in the script editor.
        /// This method gets all the functions of the given graphic object and adds them to the collection of
        /// the script editor
        /// </summary>
        /// <param name="graphicObject"></param>
        private void InsertObjectToAutoComplete(IGraphicObject graphicObject)
        {
            if (graphicObject == null) return;

            if (graphicObject is GViewElement) return;

            // Entries are keyed by item name, so an object whose name is already present is
            // skipped, and so are its children. Its existing list is kept unchanged.
            if (ConfigSuite.Configuration.ConfigHelper.AutoCompleteObjectsFunctions.ContainsKey(graphicObject.ItemName))
                return;

            List<string> c = new List<string>();

            // Members come from the script object found by name, not from graphicObject itself. If
            // nothing is found, the type-specific names below are still registered.
            IAbstractGObject obj = _document.getScriptGraphicObjectByName(graphicObject.ItemName);

            if (obj != null)
            {

                Type[] Ins = obj.GetType().GetInterfaces();

                foreach (Type item in Ins)
                {
                    // Only interfaces listed in ObjectsType contribute members.
                    if (!ObjectsType.Contains(item))
                        continue;

                    MemberInfo[] a = item.GetMembers();

                    foreach (MemberInfo d in a)
                    {
                        // Property accessors are skipped. The property itself is still returned by
                        // GetMembers, so it appears once under its own name.
                        if (d.Name.StartsWith("get_"))
                        {
                            continue;
                        }

                        if (d.Name.StartsWith("set_"))
                        {
                            continue;
                        }

                        // Overloads, and members shared by several interfaces, are listed once.
                        if (c.Contains(d.Name))
                            continue;

                        if (d.Name.Equals("ChangeSeriesThickness"))
                        {
                            continue;
                        }

                        if (d.Name.Equals("Screen"))
                        {
                            continue;
                        }

                        // These three object types do not offer the action and e-sign get/set
                        // methods in the editor.
                        if (graphicObject is GBrowserCtrl || graphicObject is GDashboard || graphicObject is GVideoPlayer)
                        {
                            if (d.Name.Equals("GetCanDoAction"))
                            {
                                continue;
                            }
                            if (d.Name.Equals("SetCanDoAction"))
                            {
                                continue;
                            }

                            if (d.Name.Equals("GetCanESign"))
                            {
                                continue;
                            }
                            if (d.Name.Equals("SetCanESign"))
                            {
                                continue;
                            }
                        }

                        c.Add(d.Name);
                    }
                }
            }

            // A group screen always offers SetScreen and ClearScreen, even when reflection did not
            // find them.
            if (graphicObject is GGroupScreen)
            {
                if (!c.Contains("SetScreen"))
                    c.Add("SetScreen");

                if (!c.Contains("ClearScreen"))
                    c.Add("ClearScreen");
            }
            else if (graphicObject is GUserObject)
            {
                if (c.Contains("Children"))
                    c.Remove("Children");
            }
            else if (graphicObject is MultiTagViewer)
            {
                //Do not use the Collection Add and Remove 
                if (c.Contains("Add")) c.Remove("Add");
                if (c.Contains("Remove")) c.Remove("Remove");
            }
            else if (graphicObject is GAlarm)
            {
                if (c.Contains("AddFilter")) c.Remove("AddFilter");
                if (c.Contains("RemoveFilter")) c.Remove("RemoveFilter");
            }

            //Must not allow dispose() from Scripteditor, by Design
            if (c.Contains("Dispose"))
                c.Remove("Dispose");

            // Sorting happens after all additions and removals, so the stored list is ordered.
            c.Sort();

            //Update the dictionary
            ConfigSuite.Configuration.ConfigHelper.AutoCompleteObjectsFunctions.Add(graphicObject.ItemName, c);

            // Each child is registered under its own name, and nested groupings are walked
            // recursively.
            if (graphicObject is GGrouping)
            {
                GGrouping g = graphicObject as GGrouping;
                if (g.Children != null)
                {
                    foreach (IGraphicObject item in g.Children)
                        InsertObjectToAutoComplete(item);
                }
            }
        }
        #endregion

        #region New Load / Save method
        ///<Summary>
        /// Due to adding new custom property on Object definition
        /// MAJ on GraphicItem with the Graphicobject name
        /// </Summary>
        public void UpdateGraphicItemName(IGraphicObject obj)
        {
            if (obj == null) return;
            if (m_oGraphicObjects.Count > 0)
            {
                // The lookup always starts from the first root item. With no root items, the name
                // is not updated.
                GraphicItem objectItem = m_oGraphicObjects[0].FindItem(obj);
                if (objectItem != null)
                    objectItem.Name = obj.Name.Text;
            }
        }
        #endregion

        #region MEF external content Netcontrol, WPF Usercontrol, WPF User window
        public void NetControlWrapperHelper(GNetControl netControl)
        {
            if (netControl == null)
                return;
            NetControlWrapper host = netControl.ContentControlComponent as NetControlWrapper;
            if (host == null)
                return;
            // At runtime the live Forms control is shown, and the design snapshot and label are
            // hidden.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                host.wfHost.Visibility = System.Windows.Visibility.Visible;
                host.oBorder.BorderThickness = new System.Windows.Thickness(0);
                host.oTextBlock.Visibility = System.Windows.Visibility.Collapsed;
                host.Image.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            host.wfHost.Visibility = System.Windows.Visibility.Collapsed;
            host.oBorder.BorderThickness = new System.Windows.Thickness(2);
            host.oTextBlock.Visibility = System.Windows.Visibility.Visible;
            // In design mode the label shows the object name on one line and the hosted control's
            // type on the next.
            host.oTextBlock.Text = string.Format("{0}\r\n{1}", netControl.Name.Text, host.FormsControl.GetType().ToString());
            host.Image.Visibility = System.Windows.Visibility.Visible;

            // The snapshot is taken only once, while Source is null. That first call stretches the
            // image and returns without sizing it. Later calls only resize the image to the object
            // size.
            if (host.Image.Source == null)
            {
                var screen = WPFHelpers.WPFHelper.GetScreen(host.wfHost.Child);
                host.Image.Source = screen;
                host.Image.Stretch = System.Windows.Media.Stretch.Fill;
                return;
            }

            host.Image.Width = netControl.Size._Width;
            host.Image.Height = netControl.Size._Height;
        }
        #endregion

        /// <summary>
        /// This handler is used to draw the NetControl if the Image source is null
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_document != null)
                foreach (var item in _document.Items)
                {
                    // Items that are not GNetControl become null, and the helper ignores null.
                    NetControlWrapperHelper(item as GNetControl);
                }
        }

        /// <summary>
        /// Allow relative undo/redo for multiple edit properties
        /// </summary>
        private void GViewSelectedItems_CanCleanTempMemento(bool canClean)
        {
            m_oUndoRedoHistory.CanCleanTempMemento = canClean;
        }

#if false // repeat of GView.13.2.cs
        /// <summary>
        /// Allow relative undo/redo for multiple edit properties
        /// </summary>
        private void GViewSelectedItems_BeginPropertiesChangedEvent()
        {
            if (m_oUndoRedoHistory != null)
            {
                // The history always starts a compound step. The common properties start one only
                // when more than one item is selected.
                m_oUndoRedoHistory.BeginCompoundDo();
                if (m_oCommonProperties != null)
                {
                    if (m_oCommonProperties.SelectedItems != null)
                    {
                        if (m_oCommonProperties.SelectedItems.Count > 1)
                            m_oCommonProperties.BeginCompoundDo();
                    }

                }
                // Temporary mementos are kept until the CanCleanTempMemento handler allows
                // cleaning again.
                m_oUndoRedoHistory.CanCleanTempMemento = false;
            }
        }
#endif
    }


}
