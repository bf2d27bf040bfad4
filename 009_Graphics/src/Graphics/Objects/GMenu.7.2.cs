/*
 * Connects a menu graphic object's brushes, font, orientation and menu tree to its change
 * notifications, fills in defaults after deserialization, and keeps a caller-supplied hot-key
 * registry in step with the menu's items. SetNotificationChange subscribes ProcessPropertyChanging
 * and ProcessPropertyChanged to those sub-properties. ProcessPropertyChanging then maps each
 * sender back to the menu property it belongs to. The language methods walk the menu tree's items.
 * GetRegisteredHotKeys rebuilds hotKeyItems, which maps each hot key to this menu's items that use
 * it, while adding this menu to the registry. RemoveRegisteredHotKeys withdraws the menu from that
 * registry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.GraphicsTypeConverters;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;

namespace Graphics.Objects
{
    public partial class GMenu : AbstractObjectWithItems, ICloneable
    {
        #region events and event handlers

        /// <summary>
        /// Translates a change in a sub-property object into a change of the menu property that
        /// owns it. The checks run in order and the first match wins; any sender not listed here
        /// goes to the base class.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == menuConfig)
            {
                SetChanging("MenuConfig");
                return;
            }
            // A brush and its Expression both count as the same menu property, so editing the
            // brush directly or through its expression reports the same name.
            if (obj == backgroundBrush || obj == backgroundBrush.Expression)
            {
                SetChanging("MBackground");
                return;
            }
            if (obj == foregroundBrush || obj == foregroundBrush.Expression)
            {
                SetChanging("MForeground");
                return;
            }
            if (obj == m_oPressedBrush || obj == m_oPressedBrush.Expression)
            {
                SetChanging("MPressedBrush");
                return;
            }
            if (obj == font)
            {
                SetChanging("MFormat");
                return;
            }
            if (obj == orientationCombo)
            {
                SetChanging("Orientation");
                return;
            }
            // Senders that are not menu-specific are handled by the base implementation.
            base.ProcessPropertyChanging(obj, e);
        }

        #endregion

        #region functions

        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();
            // Starts the text colour from the brush's own InitialValue rather than whatever it
            // held after the base initialisation.
            foregroundBrush.SelectedBrush = foregroundBrush.InitialValue;
        }


        /// <summary>
        /// Decides which handlers are attached, based on subscription and runtime mode. It always
        /// returns true.
        /// </summary>
        public override bool SetNotificationChange()
        {
            base.SetNotificationChange();

            // When subscribed or running, only the accept-expression handlers are detached.
            // Changing handlers are neither added nor removed on this path.
            if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                foregroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(
                    new AcceptExpressionValueHandler(AcceptExpression));
                backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(
                    new AcceptExpressionValueHandler(AcceptExpression));
                m_oPressedBrush.Expression.UnregisterOnAcceptExpressionValueEvent(
                    new AcceptExpressionValueHandler(AcceptExpression));
            }
            else
            {
                // Changing events are wired only outside application validation, and only when not
                // subscribed and not at runtime.
                if (!LogicalCompiler.ValidatingApplication)
                {
                    backgroundBrush.RegisterOnPropertyChanging(
                        new PropertyChangingEventHandler(ProcessPropertyChanging));
                    backgroundBrush.Expression.RegisterOnPropertyChanging(
                        new PropertyChangingEventHandler(ProcessPropertyChanging));
                    foregroundBrush.RegisterOnPropertyChanging(
                        new PropertyChangingEventHandler(ProcessPropertyChanging));
                    foregroundBrush.Expression.RegisterOnPropertyChanging(
                        new PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_oPressedBrush.RegisterOnPropertyChanging(
                        new PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_oPressedBrush.Expression.RegisterOnPropertyChanging(
                        new PropertyChangingEventHandler(ProcessPropertyChanging));
                    font.RegisterOnPropertyChanging(
                        new PropertyChangingEventHandler(ProcessPropertyChanging));
                    menuConfig.RegisterOnPropertyChanging(
                        new PropertyChangingEventHandler(ProcessPropertyChanging));
                    orientationCombo.RegisterOnPropertyChanging(
                        new PropertyChangingEventHandler(ProcessPropertyChanging));
                }

                // Accept-expression handlers are attached only on the non-subscribed, non-runtime
                // path, so each of the three brushes routes its accepted expression values to
                // AcceptExpression.
                foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(
                    new AcceptExpressionValueHandler(AcceptExpression));
                backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(
                    new AcceptExpressionValueHandler(AcceptExpression));
                m_oPressedBrush.Expression.RegisterOnAcceptExpressionValueEvent(
                    new AcceptExpressionValueHandler(AcceptExpression));
            }

            // Changed handlers are attached in every mode except validation, independent of the
            // branch above.
            if (!LogicalCompiler.ValidatingApplication)
            {
                backgroundBrush.RegisterOnPropertyChanged(
                    new PropertyChangedEventHandler(ProcessPropertyChanged));
                backgroundBrush.Expression.RegisterOnPropertyChanged(
                    new PropertyChangedEventHandler(ProcessPropertyChanged));
                foregroundBrush.RegisterOnPropertyChanged(
                    new PropertyChangedEventHandler(ProcessPropertyChanged));
                foregroundBrush.Expression.RegisterOnPropertyChanged(
                    new PropertyChangedEventHandler(ProcessPropertyChanged));
                m_oPressedBrush.RegisterOnPropertyChanged(
                    new PropertyChangedEventHandler(ProcessPropertyChanged));
                m_oPressedBrush.Expression.RegisterOnPropertyChanged(
                    new PropertyChangedEventHandler(ProcessPropertyChanged));
                font.RegisterOnPropertyChanged(
                    new PropertyChangedEventHandler(ProcessPropertyChanged));
                menuConfig.RegisterOnPropertyChanged(
                    new PropertyChangedEventHandler(ProcessPropertyChanged));
                orientationCombo.RegisterOnPropertyChanged(
                    new PropertyChangedEventHandler(ProcessPropertyChanged));
            }

            // Only the three brushes and menuConfig receive the subscription flag. The font and
            // orientation combo do not.
            backgroundBrush.SetNotificationChanges(IsSubscribed);
            foregroundBrush.SetNotificationChanges(IsSubscribed);
            m_oPressedBrush.SetNotificationChanges(IsSubscribed);
            menuConfig.SetNotificationChanges(IsSubscribed);

            return true;
        }

        /// <summary>
        /// Returns the fixed key "menu" for every instance.
        /// </summary>
        public override string getIndex()
        {
            return "menu";
        }

        public override void UpdateLanguageExpression()
        {
            // When language support is off, no items are added and only the base update runs.
            if (LanguageHelper.IsLanguageEnabled)
            {
                foreach (GTreeItem item in MenuConfig.AllGTreeItems)
                {
                    // Items with a null Value are skipped. Every other item's text goes into the
                    // language dictionary.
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
            // Both the rebuild and the base call happen only when language support is enabled.
            if (LanguageHelper.IsLanguageEnabled)
            {
                // Rebuilds the menu from the current tree items so that their displayed text can
                // pick up the new language.
                FromGTree(menuConfig.TreeViewItems);
                base.UpdateLanguageChanged();
            }
        }

        /// <summary>
        /// Runs after deserialization and creates any property missing from older data: black
        /// foreground, white background, gray pressed brush, and an orientation combo. Image
        /// display is hidden for foreground and pressed brushes whether they were loaded or
        /// created.
        /// </summary>
        [OnDeserialized()]
        void defaultValues(StreamingContext context)
        {
            //fallback for older configs
            if (foregroundBrush==null)
            {
                foregroundBrush = new GPropBrush
                {
                    SelectedBrush = Brushes.Black
                };
            }
            foregroundBrush.ShowImage = Visibility.Collapsed;
            if (backgroundBrush==null)
            {
                backgroundBrush = new GPropBrush
                {
                    SelectedBrush = Brushes.White
                };
            }
            if (orientationCombo==null)
            {
                orientationCombo = new GPropCombo();
                List<string> options = null;
                options = new List<string>();
                // Option order matters: horizontal comes first, so index 0 below selects
                // horizontal.
                options.Add(StringTable.GMenuOrientation_Horizontal);
                options.Add(StringTable.GMenuOrientation_Vertical);
                orientationCombo.Options = options;
                orientationCombo.SelectedIndex = 0;
            }
            if (m_oPressedBrush==null)
            {
                m_oPressedBrush = new GPropBrush
                {
                    SelectedBrush = Brushes.Gray
                };
            }
            m_oPressedBrush.ShowImage = Visibility.Collapsed;

            // menuConfig gets no fallback here. AssociateParents is called on the deserialized
            // instance to relink tree items to their parents.
            menuConfig.AssociateParents();
        }

        /// <summary>
        /// Returns the m_oMenu field as it stands.
        /// </summary>
        public Menu GetPreviewObject()
        {
            return m_oMenu;
        }

        /// <summary>
        /// Adds this menu to the registry under every non-empty hot key of its items and rebuilds
        /// hotKeyItems from scratch. Example: two items share Ctrl+S. The first creates the
        /// registry entry [this] and a local list [item1]. The second finds the entry, sees this
        /// already listed, and appends item2 to give [item1, item2].
        /// </summary>
        public override void GetRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
            // Recreated on every call with HotKeyComparer, so items from a previous registration
            // do not carry over.
            hotKeyItems = new Dictionary<GHotKeys, List<GTreeItem>>(new HotKeyComparer());

            foreach (GTreeItem item in MenuConfig.AllGTreeItems)
            {
                // Dictionary.Add throws ArgumentException on a duplicate key. The catch skips only
                // that item and the loop continues with the rest.
                try
                {
                    // Items without a hot key or with an empty HKKey are not registered.
                    if (item.HotKey != null && !string.IsNullOrEmpty(item.HotKey.HKKey))
                    {
                        if (!registeredHotKeys.ContainsKey(item.HotKey))
                        {
                            var objects = new List<IGraphicObject>();
                            objects.Add(this);
                            registeredHotKeys.Add(item.HotKey, objects);

                            AddHotKeyEntry(item);
                        }
                        else
                        {
                            // Keeps this menu listed at most once per key, even when several of
                            // its items share the key.
                            if (!registeredHotKeys[item.HotKey].Exists(delegate (IGraphicObject obj) { return obj == this; }))
                            {
                                registeredHotKeys[item.HotKey].Add(this);
                            }

                            // The registry can already hold the key from another object while
                            // hotKeyItems does not, so the local list is created on demand.
                            if (hotKeyItems.ContainsKey(item.HotKey))
                            {
                                hotKeyItems[item.HotKey].Add(item);
                            }
                            else
                            {
                                AddHotKeyEntry(item);
                            }
                        }
                    }
                }
                catch (ArgumentException)
                {
                }
            }
        }

        /// <summary>
        /// Starts a new one-item list for the item's hot key. It throws ArgumentException if the
        /// key is already present.
        /// </summary>
        private void AddHotKeyEntry(GTreeItem item)
        {
            var objects = new List<GTreeItem>();
            objects.Add(item);
            hotKeyItems.Add(item.HotKey, objects);
        }

        /// <summary>
        /// Undoes GetRegisteredHotKeys for every item with a non-empty hot key. It leaves
        /// hotKeyItems unchanged.
        /// </summary>
        public override void RemoveRegisteredHotKeys(Dictionary<GHotKeys, List<IGraphicObject>> registeredHotKeys)
        {
            foreach (GTreeItem item in MenuConfig.AllGTreeItems)
            {
                try
                {
                    if (item.HotKey != null && !string.IsNullOrEmpty(item.HotKey.HKKey))
                    {
                        if (registeredHotKeys.ContainsKey(item.HotKey))
                        {
                            // A key held only by this menu is removed entirely. If its single
                            // holder is another object, nothing changes. Once the key is removed,
                            // later items with the same key find nothing left to remove.
                            if (registeredHotKeys[item.HotKey].Count == 1
                                && registeredHotKeys[item.HotKey].Exists(delegate (IGraphicObject obj) { return obj == this; }))
                            {
                                registeredHotKeys.Remove(item.HotKey);
                            }
                            else if (registeredHotKeys[item.HotKey].Count > 1)
                            {
                                // With several holders, only this menu is taken out of the list.
                                // Other objects keep the key.
                                registeredHotKeys[item.HotKey].Remove(this);
                            }
                        }
                    }
                }
                catch (ArgumentException)
                {
                }
            }
        }

        #endregion
    }
}
