/*
 * Shows a tag's properties in an editable window and writes accepted edits back to the tag. The
 * constructor picks the properties marked by ShowOnTagViewerAttribute, clones the tag and builds
 * one TagViewerItem per shown property as the DataContext. Each grid edit is validated, copied
 * onto the clone by ChangePropertyValue, and then every row is reread from the clone. Add_Clicked
 * copies the changed rows onto the original tag and saves the tag manager if OpenTagViewer set
 * one. It then notifies handlers held in a static event shared by all viewers and closes the
 * window.
 */
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Data;
using ConfigSuite.Internationalization;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using ConfigSuite.Configuration;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Alarm;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for TagViewer.xaml
    /// </summary>
    public partial class TagViewer : Window
    {

        /// <summary>
        /// Handlers receive the tag the changes were written to and the rows that were marked as
        /// changed.
        /// </summary>
        public delegate void UpdateView(ITag tag, System.Collections.IEnumerable enumerator);

        /// <summary>
        /// Backing field of UpdateViewEvent; it is static, so one registration is called by
        /// whichever TagViewer applies changes.
        /// </summary>
        static TagViewer.UpdateView updateViewHandler;
        public static event UpdateView UpdateViewEvent
        {
            add
            {
                TagViewer.UpdateView origHandler, newHandler, curHandler;
                // Lock-free add: the handler is combined onto a snapshot, which is published only
                // if no other thread changed the field meanwhile; otherwise the loop retries with
                // the new value.
                do
                {
                    origHandler = updateViewHandler;
                    newHandler = (TagViewer.UpdateView)System.Delegate.Combine(origHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange(ref updateViewHandler, newHandler, origHandler);
                } while (curHandler != origHandler);
            }
            remove
            {
                TagViewer.UpdateView origHandler, newHandler, curHandler;
                // Same retry loop as the add accessor, so a concurrent add or remove is not lost.
                do
                {
                    origHandler = updateViewHandler;
                    newHandler = (TagViewer.UpdateView)System.Delegate.Remove(origHandler, value);
                    curHandler = System.Threading.Interlocked.CompareExchange(ref updateViewHandler, newHandler, origHandler);
                } while (curHandler != origHandler);
            }
        }
        /// <summary>
        /// Any entries with the same method and target are removed first, so registering an equal
        /// handler again leaves one registration, not two.
        /// </summary>
        public static void RegisterUpdateView(TagViewer.UpdateView handler)
        {
            // remove the handler if it is already registered
            if (updateViewHandler != null)
            {
                UnregisterUpdateView(handler);
            }

            UpdateViewEvent += handler;
        }

        public static void UnregisterUpdateView(TagViewer.UpdateView handler)
        {
            System.Delegate[] delegates;
            if (updateViewHandler != null)
            {
                // Loops over a snapshot of the invocation list, so removing entries inside the
                // loop does not disturb it. Matching is by method and target, not by delegate
                // instance, so a freshly created delegate for the same method still removes the
                // old one.
                delegates = updateViewHandler.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    System.Delegate del = delegates[i];

                    // the Delegate.Target is null if the delegate refers to a static methdod.
                    if (del.Method == handler.Method && del.Target == handler.Target)
                        UpdateViewEvent -= (TagViewer.UpdateView)del;
                }
            }
            return;
        }

        /// <summary>
        /// Saved from the tag's Name at construction so Add_Clicked can still look the tag up if
        /// Name is null.
        /// </summary>
        string tagName = "";
        /// <summary>
        /// The tag that receives the changes when Add is pressed.
        /// </summary>
        ITag m_oTag;
        /// <summary>
        /// Clone that takes every accepted edit at once and feeds the rows and server list.
        /// </summary>
        ITag m_oTempTag;
        /// <summary>
        /// Names of the properties that get a row in the grid.
        /// </summary>
        List<string> propertiesToShow;
        List<TagViewerItem> m_oTagItems;
        /// <summary>
        /// Set by OpenTagViewer and saved after changes are applied; it stays null when the viewer
        /// is opened another way.
        /// </summary>
        Kernel.Tag.TagManager m_oTagManager;
        System.Collections.ObjectModel.ObservableCollection<string> m_strValidServerTypes;

        public TagViewer(ITag oTag)
        {
            tagName = "";
            propertiesToShow = new List<string>();
            m_oTagItems = new List<TagViewerItem>();
            m_strValidServerTypes = new System.Collections.ObjectModel.ObservableCollection<string>();

            InitializeComponent();
            try
            {
                propertiesToShow = new List<string>();

                // Only public instance properties of the tag's runtime type are considered, and
                // attributes are also looked up on inherited declarations.
                System.Reflection.PropertyInfo[] fieldInfos = oTag.GetType().GetProperties(
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

                foreach(System.Reflection.PropertyInfo fi in fieldInfos)
                {
                    // Check property to show
                    ConfigSuite.AttributeHelper.ShowOnTagViewerAttribute attr =
                        WPFHelpers.Controls.AttibuteHelpers.GetCustomAttribute<
                            ConfigSuite.AttributeHelper.ShowOnTagViewerAttribute >(
                            oTag.GetType(), fi, true);
                    // Properties without the attribute, or with Show false, get no row, although
                    // InitializeTagViewer still reads their values.
                    if (attr == null)
                        continue;
                    if (attr.Show)
                        propertiesToShow.Add(fi.Name);
                }

                m_oTag = oTag;
                tagName = m_oTag.Name.ValueString;
                // Edits go to this clone, so the original tag is untouched until Add is pressed.
                m_oTempTag = (ITag)m_oTag.Clone();

                InitializeTagViewer();

                DataContext = m_oTagItems;

                foreach (var item in Kernel.Helpers.CommURI.Servers)
                {
                    m_strValidServerTypes.Add(item);
                }
            }
            catch (System.Exception e)
            {
            }
            // Runs even when the setup above threw, because that exception is swallowed.
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        /// <summary>
        /// open the tag viewer
        /// </summary>
        public void OpenTagViewer(TagManager tm)
        {
            if (tm != null)
            {
                this.m_oTagManager = tm;
                // The owner is used as an IViewContainer to find an open view of this manager's
                // .tg file under the tags path.
                IView view = (base.Owner as IViewContainer).IsViewOpened(Kernel.Helpers.Paths.AppendTagsPath(tm.Name + ".tg"));
                if (view != null)
                {
                    // If that tags file has unsaved edits, a message is shown and the dialog is
                    // not opened.
                    if (view.Document.IsDirty)
                    {
                        CustomMessageBox.Show(string.Format(StringTable.TagsGrid_TagsModifiedError, tm.Name));
                        return;
                    }
                }
                // The modal display goes through MockHelper.Mock.notification rather than
                // ShowDialog on the window.
                MockHelper.Mock.notification.genericWindow = this;
                MockHelper.Mock.notification.GenericShowDialog();
            }
        }

        #region Initialization
        public void InitializeTagViewer()
        {
            try
            {
                ObjectReflector reflector = new ObjectReflector(m_oTempTag);

                var properties = reflector.GetPropertyNames();

                //reorder the properties
                properties.RemoveAt(properties.IndexOf("AtomicName"));
                // After both moves Name comes first and AtomicName second, e.g. [A, Name, B,
                // AtomicName] becomes [AtomicName, A, Name, B] and then [Name, AtomicName, A, B].
                properties.Insert(0, "AtomicName");
                properties.RemoveAt(properties.IndexOf("Name"));
                properties.Insert(0, "Name");

                foreach (string propertyName in properties)
                {
                    TagViewerItem oTagViewerItem = new TagViewerItem(propertyName);
                    try
                    {
                        // A failed read is swallowed; the item keeps its default value and is
                        // still added below if it is shown.
                        oTagViewerItem.Value = reflector.GetPropertyValue<object>(propertyName);

                        // Range checks through OnAcceptValue are hooked only for the four limit
                        // properties and, on numeric tags, InitialValue.
                        if (propertyName.Equals("MaxValue") || propertyName.Equals("MinValue") ||
                            propertyName.Equals("MaxEng") || propertyName.Equals("MinEng") ||
                            (m_oTempTag is ITagNumeric && propertyName.Equals("InitialValue")))
                        {
                            oTagViewerItem.AcceptValueEvent += new AcceptValueHandler(OnAcceptValue);
                        }
                    }
                    catch (System.Exception e)
                    {
                    }

                    if (!propertiesToShow.Contains(propertyName))
                        continue;

                    m_oTagItems.Add(oTagViewerItem);
                }
            }
            catch (System.Exception e)
            {
            }

        }

        private void TagViewewItem_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // The event is raised by an element inside a grid cell, and the cell's DataContext is
            // the edited row; events from outside a cell are ignored.
            DataGridCell gridCell = WPFHelper.GetVisualParent<DataGridCell>(sender as System.Windows.Media.Visual);
            if (gridCell == null)
                return;
            TagViewerItem tagViewerItem = gridCell.DataContext as TagViewerItem;
            if (tagViewerItem.Value is TagProperty _)
            {
                // TagProperty values are validated from their script text before AcceptValue is
                // read below.
                tagViewerItem.ValidateValue((tagViewerItem.Value as TagProperty).ValueScript);
            }

            if (tagViewerItem.AcceptValue)
            {
                // Only accepted values reach the clone. Rejected rows are still marked changed, so
                // Add_Clicked finds them through AcceptValue and refuses to save.
                ChangePropertyValue(tagViewerItem, m_oTempTag);
            }
            //change the flag
            tagViewerItem.HasChanged = true;
            // Rereads all rows so each one reflects the clone's current state.
            RefreshTagViewer();
        }

        /// <summary>
        /// Refresh the view of the viewer
        /// </summary>
        private void RefreshTagViewer()
        {
            try
            {
                ObjectReflector reflector = new ObjectReflector(m_oTempTag);
                var properties = reflector.GetPropertyNames();
                foreach (TagViewerItem tagViewerItem in m_oTagItems)
                {
                    try
                    {
                        tagViewerItem.Value = reflector.GetPropertyValue<object>(tagViewerItem.Property);
                    }
                    catch (System.Exception e)
                    { }
                }
                // Assigning the same list again would not change the property, so it is cleared
                // first to make the bindings reread the rows.
                DataContext = null;
                DataContext = m_oTagItems;
            }
            catch (System.Exception e)
            { }
        }

        /// <summary>
        /// Copies one row's value onto the matching property of the given tag. Script-based, URI
        /// and alarm values are copied field by field into the object the tag already holds, not by
        /// replacing it.
        /// </summary>
        public static void ChangePropertyValue(TagViewerItem oItem, ITag oTag)
        {
            ObjectReflector glue = new ObjectReflector(oTag);
            if (oItem.Value is TagProperty _)
            {
                glue.GetPropertyValue<TagProperty>(oItem.Property).ValueScript = (oItem.Value as TagProperty).ValueScript;
                return;
            }
            // Only the URI text is copied; the CommURI object on the tag stays the same.
            if (oItem.Value is CommURI)
            {
                glue.GetPropertyValue<CommURI>(oItem.Property).Uri = (oItem.Value as CommURI).Uri;
                return;
            }
            // Every alarm gets its message and priority; the typed checks below then copy the
            // fields of that kind.
            if (oItem.Value is Kernel.Alarm.AbstractAlarm)
            {
                glue.GetPropertyValue<AbstractAlarm>(oItem.Property).Message.ValueString = (oItem.Value as AbstractAlarm).Message.ValueString;
                glue.GetPropertyValue<AbstractAlarm>(oItem.Property).Priority.ValueInt = (oItem.Value as AbstractAlarm).Priority.ValueInt;

                if (oItem.Value is Kernel.Alarm.WatchDogAlarm)
                {
                    glue.GetPropertyValue<WatchDogAlarm>(oItem.Property).Time.ValueScript = (oItem.Value as WatchDogAlarm).Time.ValueScript;
                    return;
                }
                if (oItem.Value is Kernel.Alarm.DeviationAlarm)
                {
                    glue.GetPropertyValue<DeviationAlarm>(oItem.Property).Variance.ValueScript = (oItem.Value as DeviationAlarm).Variance.ValueScript;
                    glue.GetPropertyValue<DeviationAlarm>(oItem.Property).TimeToLevelUp.ValueScript = (oItem.Value as DeviationAlarm).TimeToLevelUp.ValueScript;
                    return;
                }
                if (oItem.Value is Kernel.Alarm.LimitAlarm)
                {
                    glue.GetPropertyValue<LimitAlarm>(oItem.Property).Limit.ValueScript = (oItem.Value as LimitAlarm).Limit.ValueScript;
                    return;
                }
                if (oItem.Value is Kernel.Alarm.FreezeAlarm)
                {
                    glue.GetPropertyValue<FreezeAlarm>(oItem.Property).DeadBand.ValueScript = (oItem.Value as FreezeAlarm).DeadBand.ValueScript;
                    glue.GetPropertyValue<FreezeAlarm>(oItem.Property).Time.ValueScript = (oItem.Value as FreezeAlarm).Time.ValueScript;
                    return;
                }
                // Alarm types other than the four above get only message and priority.
                return;
            }
            //install the types handling in the generic way
            System.Reflection.MethodInfo exeInfo = typeof(ObjectReflector).GetMethod("SetPropertyValue").MakeGenericMethod(
                new System.Type[] { oItem.Value.GetType() });
            // All other values are written whole through ObjectReflector.SetPropertyValue, closed
            // over the value's runtime type. Value must therefore be non-null, since its GetType
            // picks that type.
            if (exeInfo != null)
                exeInfo.Invoke(glue, new object[] { oItem.Property, oItem.Value });
        }
        #endregion

        #region Control events

        private void Add_Clicked(object a, RoutedEventArgs b)
        {
            // Any rejected row blocks saving, and only the first error message is shown.
            IEnumerable<TagViewerItem> errorItems = m_oTagItems.Cast<TagViewerItem>().Where(errorItem => !errorItem.AcceptValue);
            if (errorItems.Count() > 0)
            {
                CustomMessageBox.Show(this, errorItems.First().ErrorMessage);
                return;
            }

            // Deferred query: it is evaluated when enumerated below and again by whoever
            // enumerates what UpdateUI passes on, and it reads HasChanged at that time.
            IEnumerable<TagViewerItem> modifiedProperties = m_oTagItems.Cast<TagViewerItem>().Where(oItem => oItem.HasChanged);

            //Look the tag up by its name when it has none
            if (m_oTag.Name == null)
            {
                // The saved name is used without any @; m_oTag is replaced only when the first
                // match comes back without error.
                GeneralTagEnumerator generalEnumerator = new GeneralTagEnumerator(tagName.Replace("@", ""), null);
                TagEnumerator enumerator = generalEnumerator;
                if (enumerator.MoveNext() && enumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                {
                    m_oTag = generalEnumerator.FindTag(enumerator.Current) as ITag;
                }
                enumerator.Dispose();
            }
            // With no tag to write to, the method returns and the window stays open.
            if (m_oTag == null)
                return;

            // The name is normalised to one leading @; for example, "@Tank1" and "Tank1" both give
            // "@Tank1".
            TagEnumerator tagEnumerator = new TagEnumerator(
                "@" + (m_oTag.Name == null ? tagName : m_oTag.Name.ValueString).Replace("@", ""),
                null);
            if (tagEnumerator.MoveNext() && tagEnumerator.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
            {
                new ObjectReflector(m_oTag);

                //Apply the changes to the new tag
                using (System.Collections.Generic.IEnumerator<TagViewerItem> oItem = modifiedProperties.GetEnumerator())
                {
                    while (oItem.MoveNext())
                    {
                        // Each changed row is copied from its item onto the original tag, the same
                        // way edits reach the clone.
                        ChangePropertyValue(oItem.Current, m_oTag);
                    }
                }

                if (m_oTagManager != null)
                    m_oTagManager.Save();

                UpdateUI(modifiedProperties);
            }
            tagEnumerator.Dispose();

            // Closes even when the name check failed and nothing was written.
            Close();
        }

        private void Close_Clicked(object a, RoutedEventArgs b)
        {
            Close();
        }
        #endregion

        #region Validators, properties and public members

        /// <summary>
        /// Get the valid Server type list
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> ValidServerTypes
        {
            // Keeps the server list consistent with the tag kind. Numeric tags also offer
            // INTERNAL, other tags do not. The list is checked for INTERNAL so the entry is added
            // or removed only once.
            get
            {
                // A working copy of the clone's server, group and item, disposed before returning.
                CommURI uri = new CommURI("");
                uri.Server = m_oTempTag.CommUri.Server;
                uri.Group = m_oTempTag.CommUri.Group;
                uri.Item = m_oTempTag.CommUri.Item;

                if (m_oTempTag is ITagNumeric)
                {
                    if (!m_strValidServerTypes.Contains(Kernel.Helpers.ServerType.INTERNAL.ToString()))
                    {
                        m_strValidServerTypes.Add(Kernel.Helpers.ServerType.INTERNAL.ToString());
                    }
                }
                else
                {
                    if (m_strValidServerTypes.Contains(Kernel.Helpers.ServerType.INTERNAL.ToString()))
                    {
                        m_strValidServerTypes.RemoveAt(
                            m_strValidServerTypes.IndexOf(Kernel.Helpers.ServerType.INTERNAL.ToString()));

                        // The address is cleared only in the call that removes INTERNAL from the
                        // list, so a later read with INTERNAL already absent leaves Comm
                        // unchanged.
                        if (uri.Server == Kernel.Helpers.ServerType.INTERNAL.ToString())
                        {
                            CommURI emptyUri = new CommURI("");
                            m_oTempTag.Comm.Value = emptyUri.Uri;
                            ((System.IDisposable)emptyUri).Dispose();
                        }
                    }
                }

                //Remove the PI server if it isn't installed
                if (m_strValidServerTypes.Contains(Kernel.Helpers.ServerType.PI.ToString()) &&
                    !ConfigHelper.HasPIInstalled)
                    m_strValidServerTypes.RemoveAt(
                        m_strValidServerTypes.IndexOf(Kernel.Helpers.ServerType.PI.ToString()));

                ((System.IDisposable)uri).Dispose();
                // The getter edits the shared collection in place before returning it, so any
                // bound list is told of the changes through its notifications.
                return m_strValidServerTypes;
            }
            set
            {
                m_strValidServerTypes = value;
            }
        }

        /// <summary>
        /// Get group validation
        /// </summary>
        public Dictionary<string, List<string>> Groups
        {
            get
            {
                // A new dictionary on every read, keyed by each supported editor's ComboName; a
                // repeated ComboName would make Add throw.
                Dictionary<string, List<string>> dicRetorn = new Dictionary<string, List<string>>();
                foreach (IEditor editor in AbstractEditor.SupportedServers)
                {
                    dicRetorn.Add(editor.ComboName, editor.Groups.ToList());
                }
                return dicRetorn;
            }
            // Assignments are ignored.
            set { }
        }

        /// <summary>
        /// Gets the settings visibility.
        /// </summary>
        /// <value>The settings visibility.</value>
        public Visibility TagSettingsVisibility
        {
            get
            {
                // The settings area is always visible.
                return Visibility.Visible;
            }
        }

        #endregion

        #region validation events
        private void UpdateUI(System.Collections.IEnumerable tagEnumerator)
        {
            // The break makes the loop run at most once, so it acts as a null check before the
            // handlers are raised.
            while (updateViewHandler != null)
            {
                // Notify everybody that may be interested.
                updateViewHandler(m_oTag, tagEnumerator);
                break;
            }
        }

        /// <summary>
        /// Range check for the limit rows and InitialValue. It returns false and sets the row's
        /// ErrorMessage when the new value lies outside the allowed bounds. The bounds are
        /// inclusive, since only strictly greater or smaller values fail.
        /// </summary>
        bool OnAcceptValue(TagViewerItem a, object b)
        {
            bool resultado = true;
            TagProperty tp = (TagProperty)a.Value;
            ITagNumeric numericTag = (ITagNumeric)m_oTempTag;

            ScriptVar maxValue, minValue, value = (ScriptVar)b;

            // InitialValue must lie between the clone's current MinValue and MaxValue. MaxValue
            // runs from the current MinValue up to MAX_VALUE. Any other hooked property runs from
            // MIN_VALUE up to the current MaxValue.
            if (tp == m_oTempTag.InitialValue)
            {
                maxValue = (ScriptVar)numericTag.MaxValue.ValueReal;
                minValue = (ScriptVar)numericTag.MinValue.ValueReal;
            }
            else if (tp == numericTag.MaxValue)
            {
                maxValue = numericTag.MAX_VALUE;
                minValue = (ScriptVar)numericTag.MinValue.ValueReal;
            }
            else
            {
                minValue = numericTag.MIN_VALUE;
                maxValue = (ScriptVar)numericTag.MaxValue.ValueReal;
            }

            // Example: with MinValue 0 and MaxValue 100, an InitialValue of 150 fails because 150
            // > 100, and the message is formatted with the property name, 0 and 100.
            if (value > maxValue || value < minValue)
            {
                resultado = false;
                a.ErrorMessage = string.Format(StringTable.ValidationRules_ValidInterval,
                    a.Property, minValue, maxValue);
            }
            return resultado;
        }
        #endregion

    }//endOfClass
}
