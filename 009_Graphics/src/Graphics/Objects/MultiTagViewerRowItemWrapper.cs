/*
 * Wraps one row of a multi-tag viewer grid by pairing a MultiTagViewerItem (the column's graphic
 * item and its colour settings) with one tag property and the row's index. Grid bindings read and
 * write through the string indexer, which routes each key to GetSetValue; most reads run one of
 * the item's expressions with the tag's type, the tag and the row index. The brush and image
 * methods evaluate dynamic expressions in the same way, and mouse and selection handlers pass the
 * tag value by reference to the graphic object, which can cancel the change. The constructor hooks
 * change notifications on the watched expressions, and each one is raised again as an "Item[]"
 * change so the grid reads the row again. A thread-pool timer repeats MouseWhile while a button is
 * held, and Dispose unhooks everything, stops the timer and disposes the wrapped item.
 */
using System;
using System.Linq;
using System.Text;
using Editors;
using System.Windows;
using System.Windows.Controls;
using Kernel.Tag;
using Kernel.Logic;
using ConfigSuite.ProjectSettings;
using WPFHelpers;
using WPFHelpers.Converters;
using System.Windows.Input;
using Kernel.Engine;
using Graphics.Objects.ItemObjects;
using System.ComponentModel;
using System.Windows.Media;
using ServiceCommonTypes.Tags;
using System.Threading;
using Graphics.Objects;
using System.Windows.Media.Imaging;
using System.IO;
using Kernel.Helpers;

namespace Graphics.Objects
{
    /// <summary>
    /// Implements IEventHandler so engine events can refresh the row, and INotifyPropertyChanged so
    /// WPF re-reads every indexer binding when "Item[]" is raised.
    /// </summary>
    public class MultiTagViewerRowItemWrapper : IEventHandler, INotifyPropertyChanged
    {

        #region Variables
        /// <summary>
        /// Built and cached by GetEngineName on its first call, reused after that, and disposed in
        /// Dispose.
        /// </summary>
        private EngineInfo engInfo = null;
        /// <summary>
        /// Raised by the "Text_Text" setter when the tag value read back after a write differs,
        /// ignoring case, from the text that was written.
        /// </summary>
        private event UpdateTextBox _OnUpdateTextBox = null;
        /// <summary>
        /// Queried by the "Combo_Item" getter for the DataGridCell that hosts this row, so it can
        /// match the live ComboBox items; when several handlers are attached, the caller receives
        /// the return value of the last one.
        /// </summary>
        private event GetGridCellHandler _OnGetGridCellEvent = null;
        private MultiTagViewerItem _MultiTagItem;
        private ITagProperty _Prop;
        private int _Index;
        /// <summary>
        /// Repeat timer for press-and-hold items; MouseDown creates it, and MouseUp, the next
        /// MouseDown or Dispose stops it.
        /// </summary>
        private System.Threading.Timer myTimer;
        public delegate void UpdateTextBox(MultiTagViewerRowItemWrapper rowItem);
        /// <summary>
        /// Makes Dispose idempotent; once it is set, a second Dispose does nothing.
        /// </summary>
        private bool _Disposed = false;
        #endregion Variables

        #region Events
        /// <summary>
        /// Keeps at most one entry per handler method. When the list is not empty, any entry with
        /// the same method is removed before the new one is added. Because only Method is compared,
        /// the same method from another instance takes the place of the earlier instance's
        /// subscription.
        /// </summary>
        public virtual void RegisterOnUpdateTextBoxEvent(UpdateTextBox handler)
        {
            // Nothing can be duplicated in an empty list, so the handler is added directly.
            if (_OnUpdateTextBox == null)
            {
                _OnUpdateTextBox += handler;
                return;
            }

            UnregisterOnUpdateTextBoxEvent(handler);

            _OnUpdateTextBox += handler;
        }

        /// <summary>
        /// Removes every entry whose method equals the handler's method, whatever object it is
        /// bound to; it does nothing when no handler is attached.
        /// </summary>
        public virtual void UnregisterOnUpdateTextBoxEvent(UpdateTextBox handler)
        {
            if (_OnUpdateTextBox == null)
                return;

            // Works on a snapshot of the invocation list, so removing entries inside the loop
            // doesn't disturb the iteration.
            Delegate[] invList = _OnUpdateTextBox.GetInvocationList();

            for (int i = 0; i < invList.Length; i++)
            {
                Delegate del = invList[i];
                // The comparison is by MethodInfo only, and Target is ignored.
                if (del.Method == handler.Method)
                {
                    _OnUpdateTextBox -= (UpdateTextBox)del;
                }
            }
        }

        /// <summary>
        /// Returns the grid cell that hosts the given row, or null when the cell can't be found.
        /// </summary>
        public delegate DataGridCell GetGridCellHandler(MultiTagViewerRowItemWrapper rowItem);

        /// <summary>
        /// Uses the same rule as the update-textbox registration: at most one entry per method, and
        /// a later registration replaces an earlier one with the same method.
        /// </summary>
        public virtual void RegisterOnGetGridCellEvent(GetGridCellHandler handler)
        {
            if (_OnGetGridCellEvent == null)
            {
                _OnGetGridCellEvent += handler;
                return;
            }

            UnregisterOnGetGridCellEvent(handler);

            _OnGetGridCellEvent += handler;
        }
        /// <summary>
        /// Removes every entry whose method matches, ignoring the target, and does nothing when the
        /// list is empty.
        /// </summary>
        public virtual void UnregisterOnGetGridCellEvent(GetGridCellHandler handler)
        {
            if (_OnGetGridCellEvent == null)
                return;

            Delegate[] invList = _OnGetGridCellEvent.GetInvocationList();

            for (int i = 0; i < invList.Length; i++)
            {
                Delegate del = invList[i];
                if (del.Method == handler.Method)
                {
                    _OnGetGridCellEvent -= (GetGridCellHandler)del;
                }
            }
        }
        #endregion Events

        #region OwnMethod
        /// <summary>
        /// The item is dereferenced at once, so it must not be null. The wrapper takes ownership of
        /// the item, because Dispose disposes it.
        /// </summary>
        public MultiTagViewerRowItemWrapper(MultiTagViewerItem item, ITagProperty prop, int index)
        {
            MultiTagItem = item;

            // When the background colour is dynamic, its expression gets the graphic object as its
            // container, except when the constructor runs on the thread named "SaveHTMLThread".
            if (MultiTagItem.Background.IsDynamic && Thread.CurrentThread.Name != "SaveHTMLThread")
            {
                MultiTagItem.BackgroundDynamicSource.Container = MultiTagItem.GraphicObject;
            }

            // This is the same container assignment for the foreground colour expression, with the
            // same thread-name exception.
            if (MultiTagItem.Foreground.IsDynamic && Thread.CurrentThread.Name != "SaveHTMLThread")
            {
                MultiTagItem.ForegroundDynamicSource.Container = MultiTagItem.GraphicObject;
            }

            Prop = prop;
            Index = index;

            // This must come after MultiTagItem is assigned, because the hook chooses its
            // expressions from the item's GraphicObject.
            HookOnPropertyChanged();
        }

        /// <summary>
        /// Chooses which expressions to watch from the type of the graphic object, and the first
        /// matching type returns. With no graphic object it watches both colour sources; a button
        /// watches its text; a check box watches its text and value; a combo box watches its
        /// selected item; a text item watches both colour sources and its text; an image watches
        /// its dynamic-image expression. Any other type watches nothing.
        /// </summary>
        private void HookOnPropertyChanged()
        {
            // No graphic object means there is only a colour cell, so only the background and
            // foreground sources can change what the row shows.
            if (MultiTagItem.GraphicObject == null)
            {
                MultiTagItem.BackgroundDynamicSource.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                MultiTagItem.ForegroundDynamicSource.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                return;
            }

            if (MultiTagItem.GraphicObject is GItemButton)
            {
                if (((GItemButton)MultiTagItem.GraphicObject).Text != null)
                    ((GItemButton)MultiTagItem.GraphicObject).Text.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged, false);

                return;
            }

            if (MultiTagItem.GraphicObject is GItemCheckBox)
            {
                if (((GItemCheckBox)MultiTagItem.GraphicObject).Text != null)
                {
                    ((GItemCheckBox)MultiTagItem.GraphicObject).Text.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged, false);
                }
                if (((GItemCheckBox)MultiTagItem.GraphicObject).Value != null)
                {
                    ((GItemCheckBox)MultiTagItem.GraphicObject).Value.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                }
                return;
            }

            if (MultiTagItem.GraphicObject is GItemComboBox)
            {
                if (((GItemComboBox)MultiTagItem.GraphicObject).SelectedItem != null)
                {
                    ((GItemComboBox)MultiTagItem.GraphicObject).SelectedItem.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged, false);
                }
                return;
            }

            // Text items are the only graphic type whose colour sources are also watched, because
            // the brush methods and "Text_Background" read them for text cells.
            if (MultiTagItem.GraphicObject is GItemText)
            {
                MultiTagItem.BackgroundDynamicSource.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged, false);
                MultiTagItem.ForegroundDynamicSource.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged, false);
                if (((GItemText)MultiTagItem.GraphicObject).Text != null)
                {
                    ((GItemText)MultiTagItem.GraphicObject).Text.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged, false);
                }
                return;
            }

            // The DynamicImages expression is dereferenced without a null check here.
            if (MultiTagItem.GraphicObject is GItemImage)
            {
                ((GItemImage)MultiTagItem.GraphicObject).DynamicImages.DynamicExpression.RegisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
            }
        }

        /// <summary>
        /// Mirrors HookOnPropertyChanged branch for branch, so each expression hooked there is
        /// unhooked here. A graphic type added to one method needs the same branch in the other.
        /// Dispose calls this method.
        /// </summary>
        public void unhookOnPropertyChanged()
        {
            if (MultiTagItem.GraphicObject == null)
            {
                if (MultiTagItem.BackgroundDynamicSource != null)
                {
                    MultiTagItem.BackgroundDynamicSource.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                }

                if (MultiTagItem.ForegroundDynamicSource != null)
                {
                    MultiTagItem.ForegroundDynamicSource.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                }
                return;
            }

            if (MultiTagItem.GraphicObject is GItemButton)
            {
                if (((GItemButton)MultiTagItem.GraphicObject).Text != null)
                    ((GItemButton)MultiTagItem.GraphicObject).Text.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);

                return;
            }

            if (MultiTagItem.GraphicObject is GItemCheckBox)
            {
                if (((GItemCheckBox)MultiTagItem.GraphicObject).Text != null)
                {
                    ((GItemCheckBox)MultiTagItem.GraphicObject).Text.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                }

                if (((GItemCheckBox)MultiTagItem.GraphicObject).Value != null)
                {
                    ((GItemCheckBox)MultiTagItem.GraphicObject).Value.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                }
                return;
            }

            if (MultiTagItem.GraphicObject is GItemComboBox)
            {
                if (((GItemComboBox)MultiTagItem.GraphicObject).SelectedItem != null)
                {
                    ((GItemComboBox)MultiTagItem.GraphicObject).SelectedItem.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                }
                return;
            }

            if (MultiTagItem.GraphicObject is GItemText)
            {
                MultiTagItem.BackgroundDynamicSource.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                MultiTagItem.ForegroundDynamicSource.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                if (((GItemText)MultiTagItem.GraphicObject).Text != null)
                {
                    ((GItemText)MultiTagItem.GraphicObject).Text.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
                }
                return;
            }

            if (MultiTagItem.GraphicObject is GItemImage)
            {
                ((GItemImage)MultiTagItem.GraphicObject).DynamicImages.DynamicExpression.UnregisterOnPropertyChanged(DynamicPropertiesPropertyChanged);
            }
        }

        /// <summary>
        /// Get the dynamic back color, if any
        /// </summary>
        public Brush GetBackgroundBrush()
        {
            // Tries the item's general DynamicSource first, and a non-null brush from it wins.
            // Otherwise it uses the background expression. It returns null when there is no
            // background expression or the expression yields null, which means there is no dynamic
            // background. Any exception gives the static Background.SelectedBrush.
            Brush newBrush = null;
            try
            {
                if (MultiTagItem.DynamicSource != null && MultiTagItem.DynamicSource.LogicalExpr != null)
                {
                    // Colour expressions receive the tag's type, its raw value and the row index.
                    // The text, image and check-box expressions receive the ITagProperty itself as
                    // the second argument.
                    object dynValue = MultiTagItem.DynamicSource.ExecuteExpression(new object[] { Prop.Type, Prop.Value, Index });
                    if (dynValue != null)
                    {
                        newBrush = DynamicColorMultiConverter.GetColor(dynValue, MultiTagItem.Background.DynamicColors);
                        if (newBrush != null)
                            return newBrush;
                    }
                }

                // Without a background expression the result is null, even when DynamicSource ran
                // and produced no brush.
                if (MultiTagItem.BackgroundDynamicSource.LogicalExpr == null)
                    return null;

                object newValue = MultiTagItem.BackgroundDynamicSource.ExecuteExpression(new object[] { Prop.Type, Prop.Value, Index });
                if (newValue == null)
                    return null;

                // An expression may return a tag property instead of a plain value, so its Value
                // is unwrapped before the colour lookup.
                newBrush = DynamicColorMultiConverter.GetColor(newValue is ITagProperty ? ((ITagProperty)newValue).Value : newValue, MultiTagItem.Background.DynamicColors);

                // For a Boolean tag whose expression result maps to no colour, the tag's own value
                // is tried against the same colour table. For example, a result of "x" with no
                // entry falls back to looking up true or false.
                if (newBrush == null && Prop.Type == EnumTagType.Boolean && Prop.Value != null)
                    newBrush = DynamicColorMultiConverter.GetColor(Prop.Value, MultiTagItem.Background.DynamicColors);
            }
            catch (Exception)
            {
                // A failure anywhere above, in evaluation or in colour lookup, shows the static
                // background brush instead of raising an exception in the binding.
                newBrush = MultiTagItem.Background.SelectedBrush;
            }

            return newBrush;
        }

        /// <summary>
        /// Get the combined fore color from "Color" (if any) and dynamic one 
        /// </summary>
        public Brush GetForegroundBrush()
        {
            // Unlike the background, a failed dynamic lookup doesn't return null here: every path
            // that doesn't find a dynamic brush ends with the static Foreground.SelectedBrush.
            Brush foreColor;
            try
            {
                if (MultiTagItem.ForegroundDynamicSource.LogicalExpr != null)
                {
                    object newValue = MultiTagItem.ForegroundDynamicSource.ExecuteExpression(new object[] { Prop.Type, Prop.Value, Index });

                    if (newValue != null)
                    {
                        // Unwraps an ITagProperty result to its value, as the background lookup
                        // does.
                        Brush dynBrush = DynamicColorMultiConverter.GetColor(newValue is ITagProperty ? ((ITagProperty)newValue).Value : newValue, MultiTagItem.Foreground.DynamicColors);

                        // This is the same Boolean fallback as for the background: the tag's own
                        // value is tried when the expression result has no colour entry.
                        if (dynBrush == null && Prop.Type == EnumTagType.Boolean && Prop.Value != null)
                            dynBrush = DynamicColorMultiConverter.GetColor(Prop.Value, MultiTagItem.Foreground.DynamicColors);

                        if (dynBrush != null)
                            return dynBrush;
                    }
                }

                // Reached when there is no foreground expression, the expression returns null, or
                // neither lookup finds a brush.
                foreColor = MultiTagItem.Foreground.SelectedBrush;
            }
            catch (Exception)
            {
                foreColor = MultiTagItem.Foreground.SelectedBrush;
            }

            return foreColor;
        }

        /// <summary>
        /// Get dynamic image source
        /// </summary>
        public BitmapImage ConvertToImageSource()
        {
            // Only image items with dynamic images produce a source. The image expression runs
            // with the tag property itself, and its result is mapped through the item's
            // DynamicImage table. Every other case returns null.
            if (MultiTagItem.GraphicObject is GItemImage)
            {
                if (((GItemImage)MultiTagItem.GraphicObject).DynamicImages.IsDynamic)
                    return DynamicImageMultiConverter.GetImage(((GItemExpr)((GItemImage)MultiTagItem.GraphicObject).DynamicImages.DynamicExpression).ExecuteExpression(new object[] { Prop.Type, Prop, Index }), ((GItemImage)MultiTagItem.GraphicObject).DynamicImages.DynamicImage);
            }

            return null;
        }


        /// <summary>
        /// Any change raised by the background or foreground source refreshes the row, whatever the
        /// property name. Other watched expressions refresh it only for "ExecutedExpression" or
        /// "Expression".
        /// </summary>
        private void DynamicPropertiesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ExecutedExpression"
                || sender == MultiTagItem.BackgroundDynamicSource
                || sender == MultiTagItem.ForegroundDynamicSource
                || e.PropertyName == "Expression")
            {
                // "Item[]" is the name WPF uses for indexer bindings, so every "this[key]" binding
                // on the row is read again.
                SetChanged("Item[]");
            }
        }

        /// <summary>
        /// Changes the row index passed to every later expression evaluation and mouse handler. It
        /// raises no notification, so bindings show results for the new index only after a later
        /// "Item[]" change.
        /// </summary>
        public void RefreshIndex(int newIndex)
        {
            Index = newIndex;
        }
        #endregion OwnMethod

        #region Properties

        /// <summary>
        /// The setter is private and used only by the constructor; Dispose clears the backing field
        /// directly.
        /// </summary>
        public MultiTagViewerItem MultiTagItem
        {
            get { return _MultiTagItem; }
            private set { _MultiTagItem = value; }
        }

        public ITagProperty Prop
        {
            get { return _Prop; }
            private set { _Prop = value; }
        }


        /// <summary>
        /// Set by the constructor and by RefreshIndex.
        /// </summary>
        public int Index
        {
            get { return _Index; }
            private set { _Index = value; }
        }

        /// <summary>
        /// Bindings use keys such as "Text_Text" or "Combo_Index". A get passes a null value, and a
        /// set discards the result; unknown keys read as null and ignore writes.
        /// </summary>
        public object this[string key]
        {
            get { return GetSetValue(key, null, true); }
            set { GetSetValue(key, value, false); }
        }

        #endregion Properties

        #region Mouse handling

        /// <summary>
        /// A button first requires the e-sign check, given an empty string, to pass. A
        /// press-and-hold item then starts the repeat timer, even when there is no tag. The tag
        /// value is passed by reference to the graphic object with this row's index; when the
        /// object cancels, the tag receives whatever value it left in oldValue.
        /// </summary>
        public void MouseDown(object sender, MouseEventArgs e)  
        {
            object oldValue = null;
            bool cancel = false;

            var grItem = (MultiTagItem.GraphicObject as AbstractItemGraphicObject);
            if (grItem == null)
                return;

            if (grItem is GItemButton)
            {
                // A failed e-sign check ends the press before the timer starts or any mouse action
                // runs.
                if (!grItem.CheckEsign(""))
                    return;
            }

            if (grItem.IsMouseWhileSetted)
                MouseTimerRegister(100, sender, e);

            if (Prop == null)
                return;

            oldValue = Prop.Value;

            // oldValue and cancel are ref parameters, so the graphic object can both veto the
            // change and choose the value written back.
            grItem.ExecuteMouseDown(ref oldValue, ref cancel, this.Index);
            if (cancel)
            {
                Prop.Value = oldValue;
            }
        }

        /// <summary>
        /// Stops the repeat timer before running the release action, so no further MouseWhile calls
        /// are queued. Unlike MouseDown, it does no e-sign check and no button-state check.
        /// </summary>
        public void MouseUp(object sender, MouseEventArgs e)
        {
            object oldValue = null;
            bool cancel = false;

            var grItem = (MultiTagItem.GraphicObject as AbstractItemGraphicObject);
            if (grItem == null)
                return;

            if (grItem.IsMouseWhileSetted && myTimer != null)
            {
                myTimer.Dispose();
                myTimer = null;
            }

            if (Prop == null)
                return;

            oldValue = Prop.Value;

            grItem.ExecuteMouseUp(ref oldValue, ref cancel, this.Index);

            if (cancel)
            {
                Prop.Value = oldValue;
            }
        }

        /// <summary>
        /// Runs once per timer tick on the UI thread, using the sender and arguments captured at
        /// MouseDown. It acts only while e.LeftButton reports Pressed and there is a tag, and it
        /// applies the same cancel-and-restore rule as the other handlers.
        /// </summary>
        public void MouseWhile(object sender, MouseEventArgs e)
        {
            object oldValue = null;
            bool cancel = false;

            var grItem = (MultiTagItem.GraphicObject as AbstractItemGraphicObject);
            if(grItem == null)
                return;

            if (e == null)
                return;

            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (Prop == null)
                return;

            oldValue = Prop.Value;

            grItem.ExecuteMouseWhile(ref oldValue, ref cancel, this.Index);
            if (cancel)
            {
                Prop.Value = oldValue;
            }
        }

        /// <summary>
        /// Acts only when the left button is reported pressed. It then follows the same pattern:
        /// the tag value goes by reference to the graphic object, which can cancel the change and
        /// choose the restored value.
        /// </summary>
        public void MouseDoubleClick(object sender, MouseEventArgs e)
        {
            object oldValue = null;
            bool cancel = false;

            var grItem = (MultiTagItem.GraphicObject as AbstractItemGraphicObject);
            if (grItem == null)
                return;

            if (e == null)
                return;

            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (Prop == null)
                return;

            oldValue = Prop.Value;

            grItem.ExecuteMouseDoubleClick(ref oldValue, ref cancel, this.Index);
            if (cancel)
            {
                Prop.Value = oldValue;
            }
        }

        /// <summary>
        /// Only combo-box items react. Without a tag or event arguments nothing happens, and
        /// otherwise the same cancel-and-restore rule applies.
        /// </summary>
        public void SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grItem = (MultiTagItem.GraphicObject as GItemComboBox);
            object oldValue = null;
            bool cancel = false;

            if (grItem == null)
                return;

            if (Prop == null || e == null)
                return;

            oldValue = Prop.Value;

            grItem.ExecuteSelectionChanged(ref oldValue, ref cancel, this.Index);
            if (cancel)
            {
                Prop.Value = oldValue;
            }
        }

        #endregion Mouse handling

        #region Timer
        /// <summary>
        /// Packs the sender, the arguments and the calling thread's dispatcher into an array for
        /// the callback. Any earlier timer is disposed, so only one repeat timer runs per row.
        /// </summary>
        void MouseTimerRegister(int ms, object sender, MouseEventArgs c)
        {
            object[] array = new object[3];
            array[0] = sender;
            array[1] = c;
            // Captured here because MouseDown runs on the UI thread. The timer callback runs on a
            // pool thread, where CurrentDispatcher would give a different dispatcher.
            array[2] = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            if (myTimer != null)
                myTimer.Dispose();
            // A due time of 0 fires the first callback at once, and after that it fires every ms
            // milliseconds until the timer is disposed.
            myTimer = new System.Threading.Timer(new TimerCallback(MouseTimerFunction), array, 0, ms);
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the pool thread until MouseWhile finishes on the UI thread. A
        /// slow MouseWhile therefore delays the next tick instead of piling calls up.
        /// </summary>
        void MouseTimerFunction(object results)
        {
            object[] results2 = results as object[];
            if (results2 == null)
                return;

            if (results2.Length < 2)
                return;

            // The mouse-repeat action is run through the dispatcher, sender and event captured at
            // MouseDown.
            ((System.Windows.Threading.Dispatcher)results2[2]).Invoke(new System.Windows.Input.MouseButtonEventHandler(MouseWhile), new object[] { results2[0], results2[1] });
        }
        #endregion Timer

        #region Dynamic Properties

        /// <summary>
        /// Gets or sets the dynamic properties value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="isGet">True to read the value, false to write it.</param>
        private object GetSetValue(string key, object value, bool isGet)
        {
            // Handles both directions of the indexer. Reads run the relevant expression or return
            // the tag value. Writes update the tag and, for most keys, the item's expression text.
            // The combo keys and the text and check-box writes also pass through the item's e-sign
            // check.
            object retValue = null;

            // Outside runtime every write is dropped and returns null, while reads always go
            // ahead.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime && !isGet)
                return null;

            // For the duration of a write, GetEngineName is attached to the static
            // TagProperty.GetEngineNameEvent, so that handler invocations during these tag writes
            // reach this row's engine info. It is detached after the switch.
            if (!isGet)
                TagProperty.GetEngineNameEvent += GetEngineName;

            switch (key)
            {
                // Reads or writes the raw tag value with no expression and no e-sign check.
                case "Value":
                    if (isGet)
                        retValue = Prop.Value;
                    else
                        Prop.Value = value;
                    break;

                // A read uses the first case that applies: a default column shows the raw tag
                // value, a tag at property index 0 with bad quality shows "----", and any other
                // tag shows the text expression's result. That result is translated when language
                // support is on. A write goes ahead only for non-null text that passes the e-sign
                // check.
                case "Text_Text":
                    {
                        var textItem = MultiTagItem.GraphicObject as GItemText;
                        if (textItem == null)
                            break;

                        if (isGet)
                        {
                            // This read is the only one that checks for a missing tag; the other
                            // text keys dereference Prop directly.
                            if (Prop == null)
                                break;

                            if (textItem.WasDefaulColumn)
                            {
                                retValue = Prop.Value;
                            }
                            else if (Prop.Index == 0 && IsBadQuality())
                            {
                                retValue = "----";
                            }
                            else
                            {
                                // decimal_flag is false only when the tag's property index is 9 or
                                // 10, and true for every other index.
                                textItem.Text.decimal_flag = Prop.Index != 10 && Prop.Index != 9;
                                retValue = textItem.Text.ExecuteExpression(new object[] { Prop.Type, Prop, Index });
                                if (LanguageHelper.IsLanguageEnabled)
                                    retValue = LanguageHelper.GetLanguageValue(retValue.ToString());
                            }
                        }
                        else if (value != null && textItem.CheckEsign(value.ToString()))
                        {
                            textItem.Text.Expression = value.ToString();
                            Prop.Value = value;

                            // Compares the value read back with the written text, ignoring case.
                            // For example, writing "abc" to a tag that stores "ABC" raises
                            // nothing, while writing "150" to a tag that then holds "100" raises
                            // the event so the text box can show the stored value.
                            if (Prop.Value != null && Prop.Value.ToString().ToUpper() != value.ToString().ToUpper() && _OnUpdateTextBox != null)
                                _OnUpdateTextBox(this);
                        }
                    }
                    break;

                // A write stores the value directly in the tag without an e-sign check, because
                // buttons are checked in MouseDown. A read follows the text rules without the
                // default-column case.
                case "Button_Text":
                    {
                        var buttonItem = MultiTagItem.GraphicObject as GItemButton;
                        if (buttonItem == null)
                            break;

                        if (!isGet)
                        {
                            Prop.Value = value;
                            break;
                        }

                        if (Prop.Index == 0 && IsBadQuality())
                        {
                            retValue = "----";
                            break;
                        }

                        buttonItem.Text.decimal_flag = Prop.Index != 10 && Prop.Index != 9;
                        retValue = buttonItem.Text.ExecuteExpression(new object[] { Prop.Type, Prop, Index });
                        if (LanguageHelper.IsLanguageEnabled)
                            retValue = LanguageHelper.GetLanguageValue(retValue.ToString());
                    }
                    break;

                // A read follows the button-text rules. A non-null write reaches the tag only when
                // the value expression is exactly "val", but it always replaces the text
                // expression.
                case "CheckBox_Text":
                    {
                        var checkBoxItem = MultiTagItem.GraphicObject as GItemCheckBox;
                        if (checkBoxItem == null)
                            break;

                        if (isGet)
                        {
                            if (Prop.Index == 0 && IsBadQuality())
                            {
                                retValue = "----";
                            }
                            else
                            {
                                checkBoxItem.Text.decimal_flag = Prop.Index != 10 && Prop.Index != 9;
                                retValue = checkBoxItem.Text.ExecuteExpression(new object[] { Prop.Type, Prop, Index });
                                if (LanguageHelper.IsLanguageEnabled)
                                    retValue = LanguageHelper.GetLanguageValue(retValue.ToString());
                            }
                        }
                        else if (value != null)
                        {
                            if (checkBoxItem.Value.Expr == "val")
                                Prop.Value = value;

                            checkBoxItem.Text.Expression = value.ToString();
                        }
                    }
                    break;

                // A read runs the value expression and turns its text into a bool. A write passes
                // the e-sign check and then stores either a numeric 1 or 0 or the value as given.
                case "CheckBox_IsChecked":
                    {
                        var checkItem = MultiTagItem.GraphicObject as GItemCheckBox;
                        if (checkItem == null)
                            break;

                        if (isGet)
                        {
                            checkItem.Value.decimal_flag = Prop.Index != 10 && Prop.Index != 9;
                            retValue = checkItem.Value.ExecuteExpression(new object[] { Prop.Type, Prop, Index });

                            bool isChecked;
                            // For an integer tag bound with "val", any text other than "0" is
                            // checked. For example, "5" and "-1" are checked and "0" is not.
                            if (checkItem.Value.Expr == "val" && Prop.Type == EnumTagType.Integer)
                            {
                                isChecked = retValue.ToString() != "0";
                            }
                            else if (checkItem.Value.Expr == "val" && Prop.Type == EnumTagType.Float)
                            {
                                // For a float tag bound with "val", the result is compared with
                                // the converter's text for zero at the viewer's decimal count.
                                // That count is NumberOfDecimals when the parent is a
                                // MultiTagViewer, and the project's Decimals otherwise, so the
                                // zero text matches the expression's formatting.
                                ExponentialToDoubleConverter converter = new ExponentialToDoubleConverter();
                                int decimals = ProjectSettingsHandler.Decimals;
                                if (checkItem.ParentObject is MultiTagViewer)
                                    decimals = ((MultiTagViewer)checkItem.ParentObject).NumberOfDecimals.Value;

                                string zeroText = converter.Convert(0, typeof(double), decimals, Thread.CurrentThread.CurrentCulture).ToString();
                                isChecked = retValue.ToString() != zeroText;
                            }
                            else
                            {
                                // For any other expression or tag type, text that bool.TryParse
                                // can't read leaves isChecked false.
                                bool.TryParse(retValue.ToString(), out isChecked);
                            }

                            retValue = isChecked;
                        }
                        else if (value != null && checkItem.CheckEsign(value.ToString()))
                        {
                            // A numeric tag bound with "val" is stored as 1 or 0. For example,
                            // "True" stores 1 and sets the expression to "1", while "False" or
                            // unparsable text stores 0.
                            if (checkItem.Value.Expr == "val" && (Prop.Type == EnumTagType.Integer || Prop.Type == EnumTagType.Float))
                            {
                                bool newChecked;
                                bool.TryParse(value.ToString(), out newChecked);
                                if (newChecked)
                                {
                                    Prop.Value = 1;
                                    checkItem.Value.Expression = "1";
                                }
                                else
                                {
                                    Prop.Value = 0;
                                    checkItem.Value.Expression = "0";
                                }
                            }
                            else
                            {
                                // For any other binding the value goes to the tag only when the
                                // expression is "val", and the expression text becomes the value's
                                // string.
                                if (checkItem.Value.Expr == "val")
                                    Prop.Value = value;

                                checkItem.Value.Expression = value.ToString();
                            }
                        }
                    }
                    break;

                // Reads and writes the selected index. When the SelectedIndex expression is
                // compiled and is something other than "val", the first tag that expression
                // references for this row is used instead of the row's own tag.
                case "Combo_Index":
                    {
                        var comboItem = MultiTagItem.GraphicObject as GItemComboBox;
                        if (comboItem == null)
                            break;

                        ITagProperty indexProp = Prop;
                        if (comboItem.SelectedIndex.Expr != null && comboItem.SelectedIndex.Expr != "val" && comboItem.SelectedIndex.LogicalExpr != null)
                        {
                            ITagProperty[] tagProps = comboItem.SelectedIndex.LogicalExpr.GetTagProperties(new object[] { Index });
                            if (tagProps.Length != 0)
                                indexProp = tagProps[0];
                        }

                        if (isGet)
                        {
                            int selIndex;
                            retValue = comboItem.SelectedIndex.ExecuteExpression(new object[] { indexProp.Type, indexProp, Index });
                            // The index is checked only against the upper bound. For example, with
                            // three items a result of "5" becomes "-1", and a non-numeric result
                            // leaves selIndex at 0 because TryParse sets it to 0 on failure, so it
                            // reads as "0".
                            if (int.TryParse(retValue.ToString(), out selIndex) && selIndex >= comboItem.ItemsForComboBox.Count)
                                selIndex = -1;

                            retValue = selIndex.ToString();
                        }
                        else if (value != null)
                        {
                            // A GItemComboBoxItem is compared and stored by its ItemValue, and any
                            // other value by its string. Nothing is written when the tag's
                            // ValueString already equals it. A failed e-sign check sets
                            // ChangedCanceledByEsign instead of writing.
                            if (value is GItemComboBoxItem)
                            {
                                var comboBoxItem = value as GItemComboBoxItem;
                                if (indexProp.ValueString != comboBoxItem.ItemValue)
                                {
                                    if (comboItem.CheckEsign(comboBoxItem.ItemValue))
                                    {
                                        indexProp.Value = comboBoxItem.ItemValue;
                                        comboItem.SelectedIndex.Expression = comboBoxItem.ItemValue;
                                    }
                                    else
                                    {
                                        comboItem.ChangedCanceledByEsign = true;
                                    }
                                }
                            }
                            else if (indexProp.ValueString != value.ToString())
                            {
                                if (comboItem.CheckEsign(value.ToString()))
                                {
                                    indexProp.Value = value;
                                    comboItem.SelectedIndex.Expression = value.ToString();
                                }
                                else
                                {
                                    comboItem.ChangedCanceledByEsign = true;
                                }
                            }
                        }
                    }
                    break;

                // Reads and writes the selected item. The tag is chosen the same way as in
                // "Combo_Index", here from the SelectedItem expression.
                case "Combo_Item":
                    {
                        var comboItem = MultiTagItem.GraphicObject as GItemComboBox;
                        if (comboItem == null)
                            break;

                        ITagProperty itemProp = Prop;
                        if (comboItem.SelectedItem.Expr != null && comboItem.SelectedItem.Expr != "val" && comboItem.SelectedItem.LogicalExpr != null)
                        {
                            ITagProperty[] tagProps = comboItem.SelectedItem.LogicalExpr.GetTagProperties(new object[] { Index });
                            if (tagProps.Length != 0)
                                itemProp = tagProps[0];
                        }

                        // The expression result is returned only when it matches an item. With a
                        // populated ComboBox in the row's cell, the matching ComboBoxItem is
                        // returned, and the current selection is preferred. With an empty
                        // ComboBox, a match in ComboItemsSource sets SelectedValue and the result
                        // text is returned. With no cell handler, cell, ComboBox or match, the
                        // result is null.
                        if (isGet)
                        {
                            retValue = comboItem.SelectedItem.ExecuteExpression(new object[] { itemProp.Type, itemProp, Index });
                            bool found = false;

                            if (_OnGetGridCellEvent != null)
                            {
                                DataGridCell cell = _OnGetGridCellEvent(this);
                                if (cell != null)
                                {
                                    ComboBox comboBox = WPFHelper.FindVisualChild<ComboBox>(cell);
                                    if (comboBox != null)
                                    {
                                        if (comboBox.Items.Count > 0)
                                        {
                                            if (comboBox.SelectedItem is ComboBoxItem && ((ComboBoxItem)comboBox.SelectedItem).Content.ToString() == retValue.ToString())
                                            {
                                                retValue = comboBox.SelectedItem;
                                                found = true;
                                            }
                                            else
                                            {
                                                foreach (ComboBoxItem item in comboBox.Items)
                                                {
                                                    if (item.Content.ToString() == retValue.ToString())
                                                    {
                                                        retValue = item;
                                                        found = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (ComboBoxItem item in comboItem.ComboItemsSource)
                                            {
                                                if (item.Content.ToString() == retValue.ToString())
                                                {
                                                    found = true;
                                                    break;
                                                }
                                            }

                                            if (found)
                                                comboBox.SelectedValue = retValue.ToString();
                                        }
                                    }
                                }
                            }

                            if (!found)
                                retValue = null;
                        }
                        else if (value != null)
                        {
                            // A ComboBoxItem is unwrapped to its Content first, so a
                            // GItemComboBoxItem carried as content takes the ItemValue path below.
                            if (value is ComboBoxItem)
                                value = ((ComboBoxItem)value).Content;

                            if (value is GItemComboBoxItem)
                            {
                                var comboBoxItem = value as GItemComboBoxItem;
                                if (itemProp.ValueString != comboBoxItem.ItemValue)
                                {
                                    if (comboItem.CheckEsign(comboBoxItem.ItemValue))
                                    {
                                        itemProp.Value = comboBoxItem.ItemValue;
                                        comboItem.SelectedItem.Expression = comboBoxItem.ItemValue;
                                    }
                                    else
                                    {
                                        comboItem.ChangedCanceledByEsign = true;
                                    }
                                }
                            }
                            else if (itemProp.ValueString != value.ToString())
                            {
                                if (comboItem.CheckEsign(value.ToString()))
                                {
                                    itemProp.Value = value;
                                    comboItem.SelectedItem.Expression = value.ToString();
                                }
                                else
                                {
                                    comboItem.ChangedCanceledByEsign = true;
                                }
                            }
                        }
                    }
                    break;

                // Read-only. It sets the combo's CurrentIndex to this row before returning
                // ComboItemsSource, and a write does nothing.
                case "Combo_Source":
                    {
                        var sourceItem = MultiTagItem.GraphicObject as GItemComboBox;
                        if (sourceItem != null && isGet)
                        {
                            sourceItem.CurrentIndex = Index;
                            retValue = sourceItem.ComboItemsSource;
                        }
                    }
                    break;

                // A read runs the dynamic-image expression with the tag property. A write doesn't
                // change that expression; it sets the static source file.
                case "Image_DynSrc":
                    {
                        var imageItem = MultiTagItem.GraphicObject as GItemImage;
                        if (imageItem == null)
                            break;

                        if (isGet)
                            retValue = ((GItemExpr)imageItem.DynamicImages.DynamicExpression).ExecuteExpression(new object[] { Prop.Type, Prop, Index });
                        else if (value != null)
                            imageItem.SrcFile.SourceFile = value.ToString();
                    }
                    break;

                // A read opens a read stream on SrcFile.Path, but only when SourceFile is
                // non-empty; otherwise it returns null. A non-null write replaces SourceFile.
                case "Image_SrcFile":
                    {
                        var imageItem = MultiTagItem.GraphicObject as GItemImage;
                        if (imageItem == null)
                            break;

                        if (isGet)
                        {
                            if (!string.IsNullOrEmpty(imageItem.SrcFile.SourceFile))
                                retValue = Paths.GetStream(imageItem.SrcFile.Path, FileMode.Open, FileAccess.Read, true, true);
                        }
                        else if (value != null)
                        {
                            imageItem.SrcFile.SourceFile = value.ToString();
                        }
                    }
                    break;

                // Assumes the graphic object is a GItemImage and returns its dynamic image table
                // for both read and write.
                case "Image_DynImages":
                    retValue = ((GItemImage)MultiTagItem.GraphicObject).DynamicImages.DynamicImage;
                    break;

                // When the background expression is "val", in either its text or its compiled
                // source, the text item's expression is evaluated with the tag's ValueString.
                // Otherwise the background expression is evaluated with its own expression text.
                // In both cases the second argument is a string, not the tag, and a write stores
                // the value in the tag.
                case "Text_Background":
                    {
                        GItemExpr expr;
                        string exprText = "";

                        if (MultiTagItem.BackgroundDynamicSource.Expression.Equals("val")
                            || (MultiTagItem.BackgroundDynamicSource.LogicalExpr != null && MultiTagItem.BackgroundDynamicSource.LogicalExpr.SourceCode.Equals("val")))
                        {
                            expr = ((GItemText)MultiTagItem.GraphicObject).Text;
                            exprText = Prop.ValueString;
                        }
                        else
                        {
                            expr = MultiTagItem.BackgroundDynamicSource;
                            exprText = MultiTagItem.BackgroundDynamicSource.Expression;
                        }

                        if (expr == null)
                            break;

                        if (isGet)
                            retValue = expr.ExecuteExpression(new object[] { Prop.Type, exprText, Index });
                        else
                            Prop.Value = value;
                    }
                    break;

                // Returns the background colour table, the same one used by GetBackgroundBrush.
                case "Text_DynamicColors":
                    retValue = MultiTagItem.Background.DynamicColors;
                    break;

                // Both format keys return the project's date format and time format joined by one
                // space, but only for their own item type, and null otherwise.
                case "CheckBox_StringFormat":
                    if (MultiTagItem.GraphicObject is GItemCheckBox)
                        retValue = ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat;
                    break;

                case "Button_StringFormat":
                    if (MultiTagItem.GraphicObject is GItemButton)
                        retValue = ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat;
                    break;
            }

            if (!isGet)
                TagProperty.GetEngineNameEvent -= GetEngineName;

            return retValue;
        }

        /// <summary>
        /// Checks whether the quality of the tag shown in the row is not good.
        /// </summary>
        private bool IsBadQuality()
        {
            // Only TagKey tags are checked; any other tag counts as good. It looks up sibling
            // properties of the same tag name at property indices 116 and 4. The tag counts as
            // good when the first exists and is true. It counts as bad only when the second exists
            // and its integer value isn't 192, and as good when neither property is found.
            TagKey tagKey = Prop.Tag as TagKey;
            if (tagKey == null)
                return false;

            ITagProperty validProp = ViewerTagManager.GetTagProperty(new TagKey(tagKey.Name, 116), false);
            if (validProp != null && validProp.ValueBool)
                return false;

            ITagProperty qualityProp = ViewerTagManager.GetTagProperty(new TagKey(tagKey.Name, 4), false);
            return qualityProp != null && qualityProp.ValueInt != 192;
        }

        #endregion Dynamic Properties

        #region Engine Info

        /// <summary>
        /// Builds the engine info once and caches it. The name is "MultiTagViewer" with a null
        /// engine unless the graphic object's parent is an AbstractGObject. In that case it uses
        /// the parent's engine and the name "document_viewer", for example "Main_Grid1", or only
        /// the viewer name when there is no parent document.
        /// </summary>
        private EngineInfo GetEngineName()
        {
            if (engInfo != null)
                return engInfo;

            string engName;
            IEngine myEngine = null;

            engName = "MultiTagViewer";

            IGraphicObject gObjParent = null;

            if (MultiTagItem != null && MultiTagItem.GraphicObject != null)
            {
                gObjParent = MultiTagItem.GraphicObject.ParentObject;
            }

            AbstractGObject gObj = gObjParent as AbstractGObject;

            if (gObj != null)
            {
                myEngine = gObj.Engine;

                string parentStr;

                if (gObj.ParentDocument == null)
                {
                    parentStr = "";
                }
                else
                {
                    parentStr = gObj.ParentDocument.Name + "_";
                }

                engName = parentStr + gObj.Name.Text;
            }

            engInfo = new EngineInfo(myEngine);
            engInfo.Info = engName;

            return engInfo;
        }

        #endregion Engine Info

        #region IEventHandler Members

        /// <summary>
        /// Any event whose Info is a non-empty string refreshes every indexer binding on the row;
        /// all other events are ignored.
        /// </summary>
        public void ProcessEvent(IEvent ev)
        {
            if (!string.IsNullOrEmpty(ev.Info as string))
            {
                SetChanged("Item[]");
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void SetChanged(string prop)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        /// <summary>
        /// Same rule as the other registrations: at most one entry per handler method, and a new
        /// registration replaces an earlier one with the same method.
        /// </summary>
        public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
            {
                PropertyChanged += handler;
                return;
            }

            UnregisterOnPropertyChanged(handler);

            PropertyChanged += handler;
        }

        /// <summary>
        /// Removes every handler with the same method, whatever its target, and does nothing when
        /// there are no handlers.
        /// </summary>
        public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
                return;

            Delegate[] invList = PropertyChanged.GetInvocationList();

            for (int i = 0; i < invList.Length; i++)
            {
                Delegate del = invList[i];
                if (del.Method == handler.Method)
                {
                    PropertyChanged -= (PropertyChangedEventHandler)del;
                }
            }
        }

        #endregion

        #region ISubscription Members

        /// <summary>
        /// Does nothing without an item or a graphic object. It forwards the subscription to the
        /// graphic object, and adds a quality subscription for this row's tag when the item's
        /// InternalPath is "Value" or ends with ".Value".
        /// </summary>
        public void Subscribe(IEngine eng, bool activate)
        {

            if (MultiTagItem == null)
                return;
            if (MultiTagItem.GraphicObject == null)
                return;

            MultiTagItem.GraphicObject.Subscribe(eng, activate);

            if (MultiTagItem.InternalPath == "Value" || MultiTagItem.InternalPath.EndsWith(".Value"))
            {
                MultiTagItem.GraphicObject.SubscribeQuality(eng, activate, Prop);
            }

            // On activation, a combo box's component gets the SelectedItem expression text as its
            // selected item, so it shows the bound selection once values start flowing.
            if (activate)
            {
                var grItem = (MultiTagItem.GraphicObject as GItemComboBox);
                if (grItem != null)
                {
                    var comboBox = (MultiTagItem.GraphicObject.Component as ComboBox);
                    if (comboBox != null)
                    {
                        comboBox.SelectedItem = grItem.SelectedItem.Expression;
                    }
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Standard dispose pattern. SuppressFinalize runs after the managed cleanup, and
        /// Dispose(true) does the work.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unhooking has to come first, because it reads MultiTagItem, which is cleared further
        /// down. After that the timer is stopped, the cached engine info and the wrapped item are
        /// disposed, and the references are cleared. The disposed item must not be used by anything
        /// else afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed)
                return;

            if (disposing == true)
            {
                unhookOnPropertyChanged();

                if (myTimer != null)
                {
                    myTimer.Dispose();
                    myTimer = null;
                }

                if (engInfo != null)
                {
                    engInfo.Dispose();
                    engInfo = null;
                }

                if (_MultiTagItem != null)
                    _MultiTagItem.Dispose();
                _MultiTagItem = null;

                _Prop = null;
            }

            _Disposed = true;
        }

        #endregion
    }
}
