using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Logic;

namespace Graphics.Objects
{
    /// <summary>
    /// The members of an object with actions that its pieces use and none declares, written from their callers
    /// (the pieces, GButton, GView, the web export): the mouse scripts (down, up, while pressed, right down/up,
    /// double click) kept as GLogic with the object, run by the handlers that Subscribe hangs on the component
    /// at run time, and the object's hot key. MouseDown and MouseUpHandler stand in AbstractGObjectWithAction.4.
    /// </summary>
    [DataContract(Name = "AbstractGObjectWithAction", Namespace = "Graphics.Objects")]
    public abstract partial class AbstractGObjectWithAction
    {
        /// <summary>
        /// While the left button is held, the MouseWhile script runs every WHILE_PERIOD milliseconds.
        /// </summary>
        public const int WHILE_PERIOD = 100;

        [DataMember(Name = "MouseDown")]
        protected GLogic MouseDownLogic;

        [DataMember(Name = "MouseUp")]
        protected GLogic MouseUpLogic;

        [DataMember(Name = "MouseWhile")]
        protected GLogic MouseWhileLogic;

        [DataMember(Name = "MouseRightDown")]
        protected GLogic MouseRightDownLogic;

        [DataMember(Name = "MouseRightUp")]
        protected GLogic MouseRightUpLogic;

        [DataMember(Name = "MouseDoubleClick")]
        protected GLogic MouseDoubleClickLogic;

        [DataMember(Name = "HotKey")]
        private GHotKeys hotKey;

        protected IEngine _engine;
        private MouseButtonEventHandler _downHandler;
        private MouseButtonEventHandler _upHandler;
        private MouseButtonEventHandler _rightDownHandler;
        private MouseButtonEventHandler _rightUpHandler;
        private MouseButtonEventHandler _doubleClickHandler;

        // The MouseWhile repetition (holdTimer) and the timers a button's press and release set.
        protected Timer pressTimer;
        protected Timer holdTimer;
        protected Timer releaseTimer;

        // The element under this one that a fall-through mouse event goes on to.
        private HitTestResult hitResult;

        [AttributeCategory("Category_Script")]
        [OrderCategory((short)12)]
        [AttributeDisplayName("DisplayName_MouseUp")]
        [AttributeDescription("Description_MouseUp")]
        [AttributeTooltip("PropertyGrid_Script_MouseUp")]
        public GLogic MouseUp
        {
            get { return Name == null ? null : RetrieveLogic(ref MouseUpLogic, string.Format("{0}_{1}", Name.Text, "MouseUp")); }
            set { MouseUpLogic = value; }
        }

        [AttributeCategory("Category_Script")]
        [OrderCategory((short)12)]
        [AttributeDisplayName("DisplayName_MouseWhile")]
        [AttributeDescription("Description_MouseWhile")]
        [AttributeTooltip("PropertyGrid_Script_MouseWhile")]
        public GLogic MouseWhile
        {
            get { return Name == null ? null : RetrieveLogic(ref MouseWhileLogic, string.Format("{0}_{1}", Name.Text, "MouseWhile")); }
            set { MouseWhileLogic = value; }
        }

        [AttributeCategory("Category_Script")]
        [OrderCategory((short)12)]
        [AttributeDisplayName("DisplayName_MouseRightDown")]
        [AttributeDescription("Description_MouseRightDown")]
        [AttributeTooltip("PropertyGrid_Script_MouseRightDown")]
        public GLogic MouseRightDown
        {
            get { return Name == null ? null : RetrieveLogic(ref MouseRightDownLogic, string.Format("{0}_{1}", Name.Text, "MouseRightDown")); }
            set { MouseRightDownLogic = value; }
        }

        [AttributeCategory("Category_Script")]
        [OrderCategory((short)12)]
        [AttributeDisplayName("DisplayName_MouseRightUp")]
        [AttributeDescription("Description_MouseRightUp")]
        [AttributeTooltip("PropertyGrid_Script_MouseRightUp")]
        public GLogic MouseRightUp
        {
            get { return Name == null ? null : RetrieveLogic(ref MouseRightUpLogic, string.Format("{0}_{1}", Name.Text, "MouseRightUp")); }
            set { MouseRightUpLogic = value; }
        }

        [AttributeCategory("Category_Script")]
        [OrderCategory((short)12)]
        [AttributeDisplayName("DisplayName_MouseDoubleClick")]
        [AttributeDescription("Description_MouseDoubleClick")]
        [AttributeTooltip("PropertyGrid_Script_MouseDoubleClick")]
        public GLogic MouseDoubleClick
        {
            get { return Name == null ? null : RetrieveLogic(ref MouseDoubleClickLogic, string.Format("{0}_{1}", Name.Text, "MouseDoubleClick")); }
            set { MouseDoubleClickLogic = value; }
        }

        [AttributeCategory("Category_Script")]
        [AttributeDisplayName("DisplayName_HotKey")]
        [AttributeDescription("Description_HotKey")]
        [AttributeTooltip("PropertyGrid_Script_HotKey")]
        public GHotKeys HotKey
        {
            get { return hotKey ?? (hotKey = new GHotKeys()); }
            set { hotKey = value; }
        }

        /// <summary>
        /// The script of one mouse event, created on first use with this object as its container; the
        /// function name (object_event) is what the script editor and the web export call it.
        /// </summary>
        public GLogic RetrieveLogic(ref GLogic l, string sName)
        {
            if (l != null)
                return l;
            l = new GLogic();
            InitLogic(l);
            l.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
            if (!IsSubscribed)
                l.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
            l.FunctionName = sName;
            return l;
        }

        /// <summary>
        /// True when any of the object's mouse scripts has code.
        /// </summary>
        public virtual bool hasCode()
        {
            return HasCode(MouseDownLogic) || HasCode(MouseUpLogic) || HasCode(MouseWhileLogic) || HasCode(MouseRightDownLogic)
                || HasCode(MouseRightUpLogic) || HasCode(MouseDoubleClickLogic);
        }

        private static bool HasCode(GLogic l)
        {
            return l != null && l.HasCode;
        }

        private bool parentWithLogic;

        /// <summary>
        /// True when a group holding this object has mouse scripts of its own, or a user object holding it
        /// has (the user object sets it on the objects of its template).
        /// </summary>
        public bool HasParentWithLogic
        {
            get
            {
                if (parentWithLogic)
                    return true;
                for (GGrouping g = ParentGroup; g != null; g = g.ParentGroup)
                {
                    if (g.hasCode())
                        return true;
                }
                return false;
            }
            set { parentWithLogic = value; }
        }

        /// <summary>
        /// The button action's part of the web export's mouse-up function; only buttons have one.
        /// </summary>
        public virtual string GetButtonActionScript(string ident)
        {
            return string.Empty;
        }

        /// <summary>
        /// Runs a mouse script on the engine the object is subscribed to.
        /// </summary>
        private void RunLogic(GLogic l)
        {
            if (l == null || l.LogicalUnit == null)
                return;
            if (!ConfigSuite.ProjectSettings.ProjectSettingsHandler.IsUnitTest && !l.LogicalUnit.IsSubscribed)
                l.LogicalUnit.Subscribe(_engine, this, GetLogicID(l.LogicalUnit), true);
            l.LogicalUnit.Execute(l.LogicalUnit);
        }

        /// <summary>
        /// Left button down: the MouseDown script runs, and while the button is held the MouseWhile script
        /// runs every WHILE_PERIOD milliseconds on the component's thread until the button is released.
        /// </summary>
        protected virtual void MouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                return;
            RunLogic(MouseDownLogic);
            if (MouseWhileLogic != null && MouseWhileLogic.LogicalUnit != null && holdTimer == null)
            {
                Dispatcher dispatcher = DispatcherObject;
                holdTimer = new Timer(_ =>
                {
                    dispatcher?.BeginInvoke(new Action(() =>
                    {
                        if (holdTimer != null && Mouse.LeftButton == MouseButtonState.Pressed)
                            RunLogic(MouseWhileLogic);
                        else if (holdTimer != null)
                        {
                            holdTimer.Dispose();
                            holdTimer = null;
                        }
                    }));
                }, null, WHILE_PERIOD, WHILE_PERIOD);
            }
        }

        protected void MouseRightDownHandler(object sender, MouseButtonEventArgs e)
        {
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                return;
            RunLogic(MouseRightDownLogic);
        }

        protected void MouseRightUpHandler(object sender, MouseButtonEventArgs e)
        {
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                return;
            RunLogic(MouseRightUpLogic);
        }

        /// <summary>
        /// The second click of a double click runs the MouseDoubleClick script.
        /// </summary>
        protected void MouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2 || !Kernel.Security.PermissionHandler.CanEditDoAction(this))
                return;
            RunLogic(MouseDoubleClickLogic);
        }

        /// <summary>
        /// Hit-test filter of the fall-through: the first element under the pointer that belongs to another
        /// object with actions.
        /// </summary>
        private HitTestResultBehavior MouseUpHitTestResult(HitTestResult result)
        {
            if (result.VisualHit is FrameworkElement element && element.Tag is AbstractGObjectWithAction other && other != this)
            {
                hitResult = result;
                return HitTestResultBehavior.Stop;
            }
            return HitTestResultBehavior.Continue;
        }

        /// <summary>
        /// The object with actions right below this one in the screen's z-order, if any.
        /// </summary>
        private AbstractGObjectWithAction GetObjectBelow()
        {
            if (ParentDocument == null)
                return null;
            AbstractGObjectWithAction below = null;
            foreach (IGraphicObject o in ParentDocument.Items)
            {
                if (o is AbstractGObjectWithAction a && a != this && a.ZIndex < ZIndex && (below == null || a.ZIndex > below.ZIndex))
                    below = a;
            }
            return below;
        }
    }
}
