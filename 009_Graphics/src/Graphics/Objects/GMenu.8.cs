/*
 * Part of the GMenu class that connects its property wrappers (background, foreground and pressed
 * brushes with their expressions, font, menu configuration and orientation combo) to change
 * notification, fills in defaults after deserialization, refreshes language text for menu items
 * and maintains the shared hotkey table. SetNotificationChange registers ProcessPropertyChanging
 * and ProcessPropertyChanged on those wrappers. ProcessPropertyChanging then turns the sender into
 * a property name for SetChanging. GetRegisteredHotKeys rebuilds the hotKeyItems field through
 * RegisterHotKeyItem, and RemoveRegisteredHotKeys takes this menu back out of the table it filled.
 */
#region Imports

using Graphics.Objects.Properties;
using Kernel.Logic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.Serialization;
using ConfigSuite.AttributeHelper;
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.Internationalization;
using Kernel.Helpers;

#endregion

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        /// <summary>
        /// Senders are matched by reference. Each brush branch accepts either the wrapper or its
        /// Expression, because SetNotificationChange registers this handler on both. Any sender not
        /// listed here is passed to the base implementation.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == menuConfig)
            {
                SetChanging("MenuConfig");
            }
            else if (obj == backgroundBrush || obj == backgroundBrush.Expression)
            {
                SetChanging("MBackground");
            }
            else if (obj == foregroundBrush || obj == foregroundBrush.Expression)
            {
                SetChanging("MForeground");
            }
            else if (obj == pressedBrush || obj == pressedBrush.Expression)
            {
                SetChanging("MPressedBrush");
            }
            else if (obj == font)
            {
                SetChanging("MFormat");
            }
            else if (obj == orientationCombo)
            {
                SetChanging("Orientation");
            }
            else
            {
                base.ProcessPropertyChanging(obj, e);
            }
        }

        #region Methods

        public override void SetObjectInitValues()
        {
            // The base initialization runs first, and then the foreground wrapper's InitialValue
            // is copied into its selected brush.
            base.SetObjectInitValues();
            //Set foreground relaient
            foregroundBrush.SelectedBrush = foregroundBrush.InitialValue;
        }

        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            // When the object is already subscribed or the program is at runtime, only the
            // AcceptExpression handlers are removed. The changing handlers and AcceptExpression
            // handlers are added only when neither condition holds.
            if (IsSubscribed || Program.IsRuntime)
            {
                foregroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                pressedBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
            }
            else
            {
                // Changing handlers are not registered while LogicalCompiler.ValidatingApplication
                // is set.
                if (!LogicalCompiler.ValidatingApplication)
                {
                    backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    foregroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    foregroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    pressedBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    pressedBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    font.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    menuConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    orientationCombo.RegisterOnPropertyChanging(ProcessPropertyChanging);
                }

                foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                pressedBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
            }

            // Changed handlers are registered in both branches above, unless the application is
            // being validated.
            if (!LogicalCompiler.ValidatingApplication)
            {
                backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foregroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                foregroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                pressedBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
                pressedBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
                font.RegisterOnPropertyChanged(ProcessPropertyChanged);
                menuConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
                orientationCombo.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }

            // Only the three brushes and menuConfig receive the IsSubscribed flag; font and
            // orientationCombo do not.
            backgroundBrush.SetNotificationChanges(IsSubscribed);
            foregroundBrush.SetNotificationChanges(IsSubscribed);
            pressedBrush.SetNotificationChanges(IsSubscribed);
            menuConfig.SetNotificationChanges(IsSubscribed);

            // The result is true on every path.
            return true;
        }

        public override string getIndex()
        {
            // A fixed key is returned, whatever the menu's state.
            return "menu";
        }

        public override void UpdateLanguageExpression()
        {
            // When language support is on, the text of every menu item with a non-null Value is
            // added to the language dictionary before the base update runs.
            if (LanguageHelper.IsLanguageEnabled)
            {
                foreach (GTreeItem item in MenuConfig.AllGTreeItems)
                {
                    if (item.Value != null)
                    {

                        LanguageHelper.UpdateLanguageDictionary(item.Value.ToString());
                    }
                }
            }
            base.UpdateLanguageExpression();
        }

        public override void UpdateLanguageChanged()
        {
            // When language support is off, nothing happens, including the base call. When it is
            // on, the menu is rebuilt from the tree items so their translated text is used.
            if (LanguageHelper.IsLanguageEnabled)
            {
                FromGTree(menuConfig.TreeViewItems);
                base.UpdateLanguageChanged();
            }
        }

        #endregion Methods

        #region Serialization
        /// <summary>
        /// Runs after the fields have been read from the stream. A wrapper missing from the stream
        /// is still null here, so it gets a default: white background, black foreground or gray
        /// pressed brush.
        /// </summary>
        [OnDeserialized]
        private void InitializeAfterDeserialization(StreamingContext context)
        {
            if (backgroundBrush == null) backgroundBrush = new GPropBrush() { SelectedBrush = Brushes.White };
            if (foregroundBrush == null) foregroundBrush = new GPropBrush() { SelectedBrush = Brushes.Black };
            // The image option is hidden on the foreground and pressed wrappers even when they
            // were deserialized, not only when they are newly created.
            foregroundBrush.ShowImage = Visibility.Collapsed;
            if (pressedBrush == null) pressedBrush = new GPropBrush() { SelectedBrush = Brushes.Gray };
            pressedBrush.ShowImage = Visibility.Collapsed;


            // A new combo gets two localized options, with index 0 (horizontal) selected.
            if (orientationCombo == null)
            {
                orientationCombo = new GPropCombo();
                List<string> lsOptions = new List<string>();
                lsOptions.Add(StringTable.GMenuOrientation_Horizontal);
                lsOptions.Add(StringTable.GMenuOrientation_Vertical);
                orientationCombo.Options = lsOptions;
                orientationCombo.SelectedIndex = 0;
            }

            // menuConfig has no null fallback, so it must have come from the stream for this call
            // to succeed.
            menuConfig.AssociateParents();
        }

        #endregion Serialization

        public Menu GetPreviewObject()
        {
            // m_oMenu is returned only when Component is non-null; otherwise the result is null.
            if (Component != null)
            {
                return m_oMenu;
            }
            return null;
        }

        /// <summary>
        /// Get the shortcuts keys from the child graphic items and push the combination and the
        /// the method to the parent windows
        /// </summary>
        public override void GetRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
            // hotKeyItems is replaced on every call and uses HotKeyComparer for key equality.
            // Example: two items of this menu both use Ctrl+S and the shared table has no such
            // key. The first item adds the entry [this] and sets hotKeyItems[Ctrl+S] to [item1].
            // The second item finds the key, does not add this again if IsThisObject matches an
            // element, and appends item2 to the existing list.
            hotKeyItems = new Dictionary<GHotKeys, List<GTreeItem>>(new HotKeyComparer());
            foreach (GTreeItem item in MenuConfig.AllGTreeItems)
            {
                try
                {
                    //Get Shortcut
                    if (item.HotKey != null && !string.IsNullOrEmpty(item.HotKey.HKKey))
                    {
                        if (!registeredHotKeys.ContainsKey(item.HotKey))
                        {
                            List<IGraphicObject> lstPermissions = new List<IGraphicObject>();
                            lstPermissions.Add(this);
                            registeredHotKeys.Add(item.HotKey, lstPermissions);

                            // The key was absent from the shared table, so the item starts a new
                            // list in hotKeyItems.
                            RegisterHotKeyItem(item);
                        }
                        else
                        {
                            if (!registeredHotKeys[item.HotKey].Exists(IsThisObject))
                            {
                                registeredHotKeys[item.HotKey].Add(this);
                            }
                            //Update dictionary
                            if (hotKeyItems.ContainsKey(item.HotKey))
                            {
                                hotKeyItems[item.HotKey].Add(item);
                            }
                            else
                            {
                                // Another object registered this key first, so the menu's own list
                                // for the key starts here.
                                RegisterHotKeyItem(item);
                            }
                        }
                    }
                }
                catch (ArgumentException)
                {
                }
            }
        }

        private void RegisterHotKeyItem(GTreeItem treeItem)
        {
            // A one-element list is created for the item. Adding it throws ArgumentException if
            // hotKeyItems already holds the key, which the callers' catch blocks absorb.
            List<GTreeItem> keyList = new List<GTreeItem>();
            keyList.Add(treeItem);
            hotKeyItems.Add(treeItem.HotKey, keyList);
        }

        public override void RemoveRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
            // A shortcut used by several items of this menu is visited once per item. After the
            // entry is removed, later visits fail ContainsKey. After this menu is removed from a
            // shared list, List.Remove on later visits changes nothing.
            foreach (GTreeItem item in MenuConfig.AllGTreeItems)
            {
                try
                {
                    if (item.HotKey != null
                        && !string.IsNullOrEmpty(item.HotKey.HKKey)
                        && registeredHotKeys.ContainsKey(item.HotKey))
                    {
                        // When this menu is the single user, the whole entry is dropped. Otherwise
                        // only this menu is taken out of the list.
                        if (registeredHotKeys[item.HotKey].Count == 1
                            && registeredHotKeys[item.HotKey].Exists(IsThisObject))
                        {//only 1 user has this shortcut
                            registeredHotKeys.Remove(item.HotKey);
                        }
                        else if (registeredHotKeys[item.HotKey].Count > 1)
                        {
                            // An entry whose only user is another object matches neither branch
                            // and stays as it is.
                            registeredHotKeys[item.HotKey].Remove(this);
                        }
                    }
                }
                catch (ArgumentException)
                {
                }
            }
        }
    }
}
