/*
 * Inserts graphic objects into the document and builds the script autocomplete member lists for
 * them. InsertObjectToList places an object in the ordered graphicObjects list and the
 * objectsByName index. Before that, it hooks name validation, parent security and property-change
 * notification, and settles the object's name. CollectAutoCompleteFunctions reflects over the
 * interfaces of the script object that getScriptGraphicObjectByName returns. It keeps only members
 * of a fixed set of script interfaces, applies per-type additions and removals, and caches the
 * sorted names in ConfigHelper.AutoCompleteObjectsFunctions under the object's item name. It then
 * recurses into group children.
 */
using System.IO;
using System.ComponentModel;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.Reflection;
using System.Windows.Media.Media3D;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using Graphics.Objects.ChartObjects;
using Editors;
using Graphics.Objects.Properties;
using System.Xml.Serialization;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using ConfigSuite.Configuration;
using ConfigSuite.Security;
using Kernel.Logic;
using Graphics.Dialogs.Controls;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics
{
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {

        #region Public methods
        public void InsertObjectToList(int index, IGraphicObject graphicObject)
        {
            // A null object, or one already in the list, is ignored silently, so inserting the
            // same object twice does nothing.
            if (graphicObject == null)
                return;

            if (graphicObjects.Contains(graphicObject))
                return;

            // The name handler is registered before the object is named, so later renames are also
            // checked by AcceptGraphicObjectName.
            graphicObject.RegisterAcceptGraphicObjectNameHandler(new AcceptGraphicObjectNameHandler(AcceptGraphicObjectName));

            ((IObjectSecurity)graphicObject).ParentSecurity = this;

            // An empty name, or autoNameObjects being set, makes the document generate a name from
            // NamePrefix. Otherwise the existing name must be accepted. When it is rejected, the
            // exception leaves the handler and ParentSecurity already attached, but the object is
            // not added to the list.
            if (string.IsNullOrEmpty(graphicObject.Name.Text))
            {
                graphicObject.Name.Text = this.getNewNameForGraphicObject(graphicObject.NamePrefix, null);
            }
            else if (autoNameObjects)
            {
                graphicObject.Name.Text = this.getNewNameForGraphicObject(graphicObject.NamePrefix, null);
            }
            else if (!this.AcceptGraphicObjectName(graphicObject.Name, graphicObject))
            {
                throw new InvalidGraphicObjectNameException();
            }

            graphicObject.RegisterOnPropertyChanged(new PropertyChangedEventHandler(OnSubjectPropertyChanged));

            // Only the upper bound is clamped: with 3 objects and index 10 the object is appended
            // at position 3.
            if (index > graphicObjects.Count)
                index = graphicObjects.Count;

            graphicObjects.Insert(index, graphicObject);

            // If the name is already in objectsByName, the object stays in the list, but the index
            // keeps pointing at the earlier entry.
            if (objectsByName.ContainsKey(graphicObject.Name.Text))
                return;

            objectsByName.Add(graphicObject.Name.Text, graphicObject);
        }
        #endregion

        #region Automatically build AutocompleteObject
        private void CollectAutoCompleteFunctions(IGraphicObject graphicObject)
        {
            // Only members declared on these script interfaces reach the autocomplete list. Other
            // interfaces the script object implements are skipped.
            List<Type> scriptInterfaces = new List<Type>()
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
            scriptInterfaces.Sort(new Comparison<Type>(CompareTypesByName));

            // View elements get no entry. An item name that is already cached is not recomputed,
            // so a grouping found in the cache does not have its children revisited either.
            if (graphicObject is GViewElement)
                return;

            // The object must implement IRuntimeLoggerHelp, or this cast throws.
            string itemName = ((IRuntimeLoggerHelp)graphicObject).ItemName;
            if (ConfigHelper.AutoCompleteObjectsFunctions.ContainsKey(itemName))
                return;

            IAbstractGObject scriptObject = this.getScriptGraphicObjectByName(itemName);
            List<string> functions = new List<string>();
            Type[] interfaces = scriptObject.GetType().GetInterfaces();

            for (int interfaceIndex = 0; interfaceIndex < interfaces.Length; interfaceIndex++)
            {
                Type interfaceType = interfaces[interfaceIndex];
                if (!scriptInterfaces.Contains(interfaceType))
                    continue;

                MemberInfo[] members = interfaceType.GetMembers();
                for (int memberIndex = 0; memberIndex < members.Length; memberIndex++)
                {
                    MemberInfo member = members[memberIndex];

                    // GetMembers returns both the properties and their accessor methods. Dropping
                    // the get_/set_ methods leaves each property listed once, under its own name.
                    if (member.Name.StartsWith("get_") || member.Name.StartsWith("set_"))
                        continue;

                    // The same name can come from several interfaces or from overloads, and only
                    // the first one is kept.
                    if (functions.Contains(member.Name))
                        continue;

                    if (member.Name.Equals("ChangeSeriesThickness") || member.Name.Equals("Screen"))
                        continue;

                    // Browser, dashboard and video player objects do not offer the CanDoAction and
                    // CanESign getters and setters in autocomplete.
                    if (graphicObject is GBrowserCtrl || graphicObject is GDashboard || graphicObject is GVideoPlayer)
                    {
                        if (member.Name.Equals("GetCanDoAction") || member.Name.Equals("SetCanDoAction") ||
                            member.Name.Equals("GetCanESign") || member.Name.Equals("SetCanESign"))
                            continue;
                    }

                    functions.Add(member.Name);
                }
            }

            // Group screens always list SetScreen and ClearScreen, even when reflection did not
            // find them.
            if (graphicObject is GGroupScreen)
            {
                if (!functions.Contains("SetScreen"))
                    functions.Add("SetScreen");
                if (!functions.Contains("ClearScreen"))
                    functions.Add("ClearScreen");
            }

            // Each object type below removes the members it hides from scripts.
            if (graphicObject is GUserObject)
            {
                if (functions.Contains("Children"))
                    functions.Remove("Children");
            }
            else if (graphicObject is MultiTagViewer)
            {
                if (functions.Contains("Add"))
                    functions.Remove("Add");
                if (functions.Contains("Remove"))
                    functions.Remove("Remove");
            }
            else if (graphicObject is GTab)
            {
                if (functions.Contains("KeepOwnerNull"))
                    functions.Remove("KeepOwnerNull");
            }
            else if (graphicObject is GAlarm)
            {
                if (functions.Contains("AddFilter"))
                    functions.Remove("AddFilter");
                if (functions.Contains("RemoveFilter"))
                    functions.Remove("RemoveFilter");
            }

            // The names are sorted with the default string comparer before caching. Add is not
            // reached for a duplicate key, because of the check above.
            functions.Sort();
            ConfigHelper.AutoCompleteObjectsFunctions.Add(itemName, functions);

            // Each child is handled recursively and cached under its own item name. Nested
            // groupings are walked to any depth.
            if (graphicObject is GGrouping && ((GGrouping)graphicObject).Children != null)
            {
                foreach (IGraphicObject child in ((GGrouping)graphicObject).Children)
                    CollectAutoCompleteFunctions(child);
            }
        }
        #endregion

        #region Utility
        /// <summary>
        /// Orders types by their simple Name with culture-sensitive string comparison, ignoring
        /// namespace.
        /// </summary>
        private static int CompareTypesByName(Type a, Type b)
        {
            return a.Name.CompareTo(b.Name);
        }
        #endregion
    }
}
