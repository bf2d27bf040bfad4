using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;

namespace Graphics.Objects
{
    /// <summary>
    /// The group of objects: the members its pieces and GView/GDocument use and none declares, written
    /// from them: its element (a canvas holding its members' elements at their places within
    /// the group), the loading of its members (parent, style, place), the members at its four edges that
    /// fix its bounds (GGrouping.6.cs names the top one firstMember, the right one rightItem), the lists
    /// of its members for the designer, the script editor and the compiled screen logic (the members are
    /// reached as Group.Children[i]), the renaming of pasted members and the lock notice. The members,
    /// background and lock are GGrouping.Core.cs's.
    /// </summary>
    [DataContract(Name = "GGrouping", Namespace = "Graphics.Objects")]
    public partial class GGrouping
    {
        private Canvas canvas;
        private IGraphicObject firstMember;
        private IGraphicObject bottomItem;
        private IGraphicObject leftItem;
        private IGraphicObject rightItem;

        /// <summary>
        /// Whether the group's width may be set: only while its size is not being kept to its members
        /// (CanChangeSizeLocation). Dispose takes it off the width.
        /// </summary>
        private bool CanSetWidth()
        {
            return CanChangeSizeLocation;
        }

        #region Component

        protected override FrameworkElement CreateComponent()
        {
            if (disposed)
                return null;
            if (canvas == null)
            {
                canvas = new Canvas { Background = backgroundBrush.SelectedBrush, ClipToBounds = false };
                LoadGroupChildren();
            }
            return canvas;
        }

        /// <summary>
        /// Puts each member's element on the group's canvas at its place within the group, with the group
        /// as its parent, on the group's document and with the group's styles. Throws
        /// InvalidOperationException off the canvas's thread (Validate then calls it on that thread).
        /// </summary>
        public void LoadGroupChildren()
        {
            if (childObjects == null)
                return;
            foreach (IGraphicObject child in childObjects.ToList())
            {
                if (child is AbstractGObject member)
                {
                    member.ParentGroup = this;
                    member.ParentDocument = ParentDocument;
                }
                child.UnregisterGetObjectStyle(Gobj_GetObjectStyleEvent);
                child.RegisterGetObjectStyle(Gobj_GetObjectStyleEvent);
                if (child is GGrouping group)
                    group.LoadGroupChildren();

                FrameworkElement element = child.Component;
                if (canvas == null || element == null)
                    continue;
                canvas.VerifyAccess();
                if (element.Parent is Panel oldParent && oldParent != canvas)
                    oldParent.Children.Remove(element);
                if (!canvas.Children.Contains(element))
                    canvas.Children.Add(element);
                Canvas.SetLeft(element, child.Location._Left);
                Canvas.SetTop(element, child.Location._Top);
            }
            UpdateHelpers();
        }

        private void OnLoadGroupChildrenFailed()
        {
            ReloadChildren();
        }

        /// <summary>
        /// A member asks for a style: the group's own style handler (the screen's) answers.
        /// </summary>
        private System.Windows.Style Gobj_GetObjectStyleEvent(string styleName)
        {
            return GetObjectStyle(styleName);
        }

        // The canvas lets go of the members' elements (queued on its thread by Dispose).
        private void ClearCanvas()
        {
            canvas?.Children.Clear();
        }

        /// <summary>
        /// The canvas takes the group's size and the designer's markers follow it.
        /// </summary>
        private void UpdateHelpers()
        {
            if (canvas == null)
                return;
            canvas.Width = Size._Width;
            canvas.Height = Size._Height;
            MoveMarkers();
        }

        /// <summary>
        /// The corners of a turned member in the group's coordinates: the four x values, then the four
        /// y values, turned by the angle about the member's centre of rotation.
        /// </summary>
        private static List<double> CalculateVisualValue(IGraphicObject child, double angle)
        {
            double left = child.Location._Left, top = child.Location._Top;
            double width = child.Size._Width, height = child.Size._Height;
            double cx = 0.5, cy = 0.5;
            if (child is AbstractGObjectWithActionRotatable rotatable && rotatable.CenterMarker != null)
            {
                cx = rotatable.CenterMarker.CenterX;
                cy = rotatable.CenterMarker.CenterY;
            }
            double originX = left + width * cx, originY = top + height * cy;
            double radians = angle * Math.PI / 180d, cos = Math.Cos(radians), sin = Math.Sin(radians);

            Point[] corners = { new Point(left, top), new Point(left + width, top), new Point(left + width, top + height), new Point(left, top + height) };
            List<double> xs = new List<double>(), ys = new List<double>();
            foreach (Point corner in corners)
            {
                double dx = corner.X - originX, dy = corner.Y - originY;
                xs.Add(originX + dx * cos - dy * sin);
                ys.Add(originY + dx * sin + dy * cos);
            }
            xs.AddRange(ys);
            return xs;
        }

        /// <summary>
        /// The group's background and lock report through the group under their own names: GView follows
        /// "IsLocked" (GGrouping_IsLockedChanged) and records the undo step of each, and a new background is
        /// painted on the canvas (ApplyBackground).
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();
            backgroundBrush?.RegisterOnPropertyChanged(ProcessPropertyChanged);
            backgroundBrush?.RegisterOnPropertyChanging(ProcessPropertyChanging);
            IsLocked?.RegisterOnPropertyChanged(ProcessPropertyChanged);
            IsLocked?.RegisterOnPropertyChanging(ProcessPropertyChanging);
            return true;
        }

        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == IsLocked)
                SetChanging("IsLocked");
            else if (obj == backgroundBrush)
                SetChanging("Background");
            else
                base.ProcessPropertyChanging(obj, e);
        }

        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (obj == IsLocked)
                SetChanged("IsLocked");
            else if (obj == backgroundBrush)
            {
                if (canvas != null)
                    ApplyBackground();
                SetChanged("Background");
            }
            else
                base.ProcessPropertyChanged(obj, e);
        }

        #endregion

        #region Members

        /// <summary>
        /// Adds the objects to the group (grouping in the designer) and puts them on its canvas.
        /// </summary>
        public void AddChildren(IEnumerable<IGraphicObject> children)
        {
            if (children == null)
                return;
            foreach (IGraphicObject child in children)
                AddChild(child);
            if (canvas != null)
                LoadGroupChildren();
            else
                _ = Component; // the canvas, with the members on it, before the group takes their bounds
        }

        /// <summary>
        /// The group's members and the members of the groups in it.
        /// </summary>
        public List<IGraphicObject> GetAllChildren()
        {
            List<IGraphicObject> all = new List<IGraphicObject>();
            if (childObjects == null)
                return all;
            foreach (IGraphicObject child in childObjects)
            {
                if (child == null)
                    continue;
                all.Add(child);
                if (child is GGrouping group)
                    all.AddRange(group.GetAllChildren());
            }
            return all;
        }

        /// <summary>
        /// The members as the script editor lists a document's objects.
        /// </summary>
        public IList<object> getLogicalObjects()
        {
            List<object> list = new List<object>();
            if (childObjects != null)
                list.AddRange(childObjects.Where(x => x != null));
            return list;
        }

        /// <summary>
        /// The names of the members (and of the members of groups in it) with the type of their script
        /// wrapper, as GDocument lists its objects.
        /// </summary>
        public Dictionary<string, Type> ObjectsName()
        {
            Dictionary<string, Type> names = new Dictionary<string, Type>();
            foreach (IGraphicObject child in GetAllChildren())
            {
                if (child.Name != null && !names.ContainsKey(child.Name.Text))
                    names.Add(child.Name.Text, child.getScriptWrapper());
            }
            return names;
        }

        /// <summary>
        /// For the compiled screen logic: each member's name with its script wrapper's type and the
        /// expression that reaches it from the group (access is the group's Children list, e.g.
        /// "Group1.Children"); the members of a group in the group are reached through that group.
        /// </summary>
        public Dictionary<string, KeyValuePair<Type, string>> GetAllChildrenScriptWrapper(string access)
        {
            Dictionary<string, KeyValuePair<Type, string>> wrappers = new Dictionary<string, KeyValuePair<Type, string>>();
            if (childObjects == null)
                return wrappers;
            for (int i = 0; i < childObjects.Count; i++)
            {
                IGraphicObject child = childObjects[i];
                if (child?.Name == null)
                    continue;
                Type wrapper = child.getScriptWrapper();
                string expression = string.Format("(({0}){1}[{2}])", wrapper.FullName, access, i);
                if (!wrappers.ContainsKey(child.Name.Text))
                    wrappers.Add(child.Name.Text, new KeyValuePair<Type, string>(wrapper, expression));
                if (child is GGrouping group)
                {
                    foreach (KeyValuePair<string, KeyValuePair<Type, string>> inner in group.GetAllChildrenScriptWrapper(expression + ".Children"))
                    {
                        if (!wrappers.ContainsKey(inner.Key))
                            wrappers.Add(inner.Key, inner.Value);
                    }
                }
            }
            return wrappers;
        }

        /// <summary>
        /// A pasted group: each member whose name another object of the document (or of the group)
        /// already has gets a new one, its prefix and the first free number.
        /// </summary>
        public void UpdateChildrenNames(GDocument document)
        {
            if (document == null)
                return;
            List<IGraphicObject> members = GetAllChildren();
            HashSet<string> taken = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IGraphicObject item in document.Items)
            {
                if (item == this || item?.Name == null)
                    continue;
                taken.Add(item.Name.Text);
                if (item is GGrouping other)
                {
                    foreach (IGraphicObject member in other.GetAllChildren())
                        if (member.Name != null)
                            taken.Add(member.Name.Text);
                }
            }
            if (Name != null)
                taken.Add(Name.Text);

            foreach (IGraphicObject child in members)
            {
                if (child.Name == null)
                    continue;
                if (taken.Contains(child.Name.Text))
                {
                    string prefix = child.NamePrefix;
                    int number = 1;
                    while (taken.Contains(prefix + number))
                        number++;
                    child.Name.IsNew = true;
                    child.Name.Text = prefix + number;
                    child.Name.IsNew = false;
                }
                taken.Add(child.Name.Text);
            }
        }

        /// <summary>
        /// The tab controls among the members belong to the screen the group is on.
        /// </summary>
        public void UpdateChildrenTabsOwner(string owner)
        {
            foreach (IGraphicObject child in GetAllChildren())
            {
                if (child is GTab tab && tab.TabConfig != null)
                    tab.TabConfig.Owner = owner;
            }
        }

        public void RegisterIsLockedChanged(PropertyChangedEventHandler handler)
        {
            IsLocked?.RegisterOnPropertyChanged(handler);
        }

        public void UnregisterIsLockedChanged(PropertyChangedEventHandler handler)
        {
            IsLocked?.UnregisterOnPropertyChanged(handler);
        }

        #endregion

        #region Object

        public override Type getScriptWrapper()
        {
            return typeof(IGrouping);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new global::ScriptGroupingWrappers.ScriptGrouping(this);
        }

        public override string getIndex()
        {
            return "grouping";
        }

        public override object Clone()
        {
            GGrouping clone = (GGrouping)base.Clone();
            clone.Background = backgroundBrush.Clone() as GPropBrush;
            clone.IsLocked = IsLocked.Clone() as GPropBool;
            clone.canvas = null;
            clone.firstMember = clone.bottomItem = clone.leftItem = clone.rightItem = null;
            clone.childObjects = new WPFHelpers.Collections.PHIObservableCollectionWpf<IGraphicObject>();
            foreach (IGraphicObject child in childObjects.Where(c => c != null))
                clone.AddChild((IGraphicObject)child.Clone());
            return clone;
        }

        #endregion
    }
}
