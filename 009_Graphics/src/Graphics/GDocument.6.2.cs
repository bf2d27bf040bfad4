/*
 * Builds, for each graphic object, a sorted list of the member names that scripts may call on it
 * for autocomplete, and attaches the document's and its items' containers to the view element.
 * CollectAutoCompleteNames reflects over the runtime interfaces of the script object found by the
 * item's name. It keeps only members of a fixed set of graphic interfaces, drops accessors and
 * per-type exclusions, and caches the list in ConfigHelper.AutoCompleteObjectsFunctions under
 * ItemName. It then recurses into grouping children. LoadAllContainers loads the document
 * container first, then cleans and reloads each item's container, optionally validating the item
 * first.
 */
using System;
using Editors;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Kernel.Tag;
using Kernel.Messages;
using ConfigSuite.Security;
using ConfigSuite.Configuration;
using Kernel.Helpers;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        private void CollectAutoCompleteNames(IGraphicObject graphicObject)
        {
            List<Type> objectsList = new List<Type>()
            {
                typeof(IAbstractGObject),
                typeof(IAbstractGObjectRotatable),
                typeof(IBitmap),
                typeof(IButton),
                typeof(IChart),
                typeof(ICheckBox),
                typeof(IComboBox),
                typeof(IEllipse),
                typeof(IGAlarmViewer),
                typeof(IGroupbox),
                typeof(IGrouping),
                typeof(IGroupScreen),
                typeof(IGTrend),
                typeof(IGWindow),
                typeof(ILabel),
                typeof(ILine),
                typeof(IMatrixGrid),
                typeof(IMenu),
                typeof(IMultitagViewer),
                typeof(INetControl),
                typeof(IPolygon),
                typeof(IPolyLine),
                typeof(IRadioButton),
                typeof(IRectangle),
                typeof(IScatterGraph),
                typeof(ISymbol),
                typeof(ITab),
                typeof(ITextBox),
                typeof(IUserObject),
                typeof(IGDataGrid),
                typeof(IGDashboard),
                typeof(ISlider),
                typeof(IBrowser),
                typeof(IVideoPlayer),
                typeof(IListBox),
                typeof(IDateTimePicker),
                typeof(IGridChart)
            };

            objectsList.Sort(CompareTypeNames);

            // View elements get no entry, and because this returns before the recursion, nothing
            // under them is visited.
            if (graphicObject is GViewElement)
                return;

            // An already cached name returns early, which also keeps the Add below from meeting a
            // duplicate key; two objects sharing an ItemName share the first list, and a cached
            // grouping's children are not revisited.
            if (ConfigHelper.AutoCompleteObjectsFunctions.ContainsKey(graphicObject.ItemName))
                return;

            // Members come from the runtime type of the script object resolved by name, not from
            // graphicObject itself.
            IAbstractGObject o = getScriptGraphicObjectByName(graphicObject.ItemName);
            var methods = new List<string>();

            Type[] interfaces = o.GetType().GetInterfaces();

            for (int i = 0; i < interfaces.Length; i++)
            {
                Type type = interfaces[i];

                // Interfaces outside the fixed list contribute no members.
                if (!objectsList.Contains(type))
                    continue;
                
                MemberInfo[] listOfMembers = type.GetMembers();

                for (int j = 0; j < listOfMembers.Length; j++)
                {
                    MemberInfo m = listOfMembers[j];

                    // GetMembers also returns property names, so skipping the get_/set_ accessor
                    // methods leaves each property listed once by its own name.
                    if (m.Name.StartsWith("get_") || m.Name.StartsWith("set_"))
                        continue;

                    // Overloads and members repeated across several interfaces are listed once.
                    if (methods.Contains(m.Name))
                        continue;

                    if (m.Name.Equals("ChangeSeriesThickness"))
                        continue;

                    if (m.Name.Equals("Screen"))
                        continue;

                    // Browser, dashboard and video player objects do not offer the action and
                    // e-sign permission getters and setters.
                    if (graphicObject is GBrowserCtrl || graphicObject is GDashboard || graphicObject is GVideoPlayer)
                    {
                        if (m.Name.Equals("GetCanDoAction"))
                            continue;

                        if (m.Name.Equals("SetCanDoAction"))
                            continue;

                        if (m.Name.Equals("GetCanESign"))
                            continue;

                        if (m.Name.Equals("SetCanESign"))
                            continue;
                    }

                    methods.Add(m.Name);
                }
            }

            // Group screens always offer SetScreen and ClearScreen, even when no listed interface
            // declares them.
            if (graphicObject is GGroupScreen)
            {
                if (!methods.Contains("SetScreen"))
                    methods.Add("SetScreen");

                if (!methods.Contains("ClearScreen"))
                    methods.Add("ClearScreen");
            }

            if (graphicObject is GUserObject)
            {
                methods.Remove("Children");
            }
            else if (graphicObject is MultiTagViewer)
            {
                methods.Remove("Add");
                methods.Remove("Remove");
            }
            else if (graphicObject is GTab)
            {
                methods.Remove("KeepOwnerNull");
            }
            else if (graphicObject is GAlarm)
            {
                methods.Remove("AddFilter");
                methods.Remove("RemoveFilter");
            }

            // Sorted so the cached list is alphabetical.
            methods.Sort();

            ConfigHelper.AutoCompleteObjectsFunctions.Add(graphicObject.ItemName, methods);

            // Each child is cached under its own ItemName, and nested groupings recurse further.
            if (graphicObject is GGrouping grouping && grouping.Children != null)
            {
                foreach (IGraphicObject child in grouping.Children)
                    CollectAutoCompleteNames(child);
            }
        }

        /// <summary>
        /// Compares simple type names only, ignoring namespaces.
        /// </summary>
        private static int CompareTypeNames(Type a, Type b)
        {
            return a.Name.CompareTo(b.Name);
        }

        public void LoadAllContainers(bool validateObj = false)
        {
            // The document's own container is loaded before any item's.
            LoadContainer();

            for (int i = 0; i < Items.Count; i++)
            {
                IGraphicObject g = Items[i];
                if (validateObj)
                {
                    var errors = new List<MessageData>();

                    // Validation runs before the item's container is reset, using the item's
                    // parent name and the document path.
                    g.Validate(ref errors, g.ParentName, Path);
                }
                // The old container is cleared before the item loads a new one.
                g.CleanContainer();
                g.LoadContainer();
            }
        }

        public void LoadContainer()
        {
            // Containers are not loaded on the HTML-save thread.
            if (Thread.CurrentThread.Name == SAVE_HTML_THREAD_NAME)
                return;

            // Without a live view element nothing is loaded, and the window and title tags keep
            // their previous containers.
            if (viewElement == null || viewElement.Disposed)
                return;

            viewElement.LoadContainer();

            // The window size, location and title expression tags resolve against the view
            // element.
            windowSize._HeightTag.Container = viewElement;
            windowSize._WidthTag.Container = viewElement;
            windowLocation._LeftTag.Container = viewElement;
            windowLocation._TopTag.Container = viewElement;
            titleExpr.Container = viewElement;

            // Screen tag events are hooked only after the tag containers above are set.
            SetScreenTagsItemsEvents();
        }
    }
}
