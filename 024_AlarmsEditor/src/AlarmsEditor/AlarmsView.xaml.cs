/*
 * The code is the code-behind of a scrolling alarm list view that pages alarm wrappers in and out
 * of a virtualized list box, forwards selections to its hosting dock, exposes Saved and Selected
 * events and tears down document links on disposal. GetWrapperRange builds a page of wrappers from
 * the indexWrappers table, either reusing a stored wrapper or creating one from alarmItems.
 * DetachWrappers undoes that page's subscriptions and writes cloned wrappers back into the table.
 * Both rely on indexWrappers and alarmItems being in step. Dispose releases the document and
 * clears both collections.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;

namespace AlarmsEditor;

/// <summary>
/// AlarmView.xaml 的交互逻辑
/// </summary>
public partial class AlarmView : ScrollViewer, IView, ISelectable, IDisposable
{
    #region Selected
    /// <summary>
    /// Forwards only when the view sits directly in a Grid whose parent is an AlarmsDock; in any
    /// other layout the selection is dropped silently.
    /// </summary>
    public void OnSelected(object obj)
    {
        if (obj == null)
        {
            return;
        }
        if (this.Parent is System.Windows.Controls.Grid grid && grid.Parent is AlarmsEditor.DockableWindows.AlarmsDock dock)
        {
            dock.OnSelected(obj);
        }
    }
    public AlarmsEditor.Controls.AlarmItemWrapper SelectedAlarm()
    {
        if (this.AlarmsListBox.SelectedItem == null)
        {
            return null;
        }
        // The list box holds virtualization wrappers, so the alarm is unwrapped from Data; a
        // selected item of any other type makes this cast throw.
        return ((WPFHelpers.DataVirtualization.DataWrapper<AlarmsEditor.Controls.AlarmItemWrapper>)this.AlarmsListBox.SelectedItem).Data;
    }

    public void SetSelectedProperty(AlarmsEditor.Controls.AlarmItemWrapper item)
    {
        if (item == null)
        {
            return;
        }
        // Unlike OnSelected, this matches the hosting Grid first and then returns whether or not a
        // dock was found.
        if (this.Parent is System.Windows.Controls.Grid grid)
        {
            if (grid.Parent is AlarmsEditor.DockableWindows.AlarmsDock dock)
            {
                dock.OnSelected(item);
            }
            return;
        }
    }

    #region 
    /// <summary>
    /// Returns up to count wrappers for the positions starting at index; positions beyond the
    /// table, null entries or entries without a wrapper and with an out-of-range Index add nothing,
    /// so the list can be shorter than count. For example, index 10, count 3 and a 12-entry table
    /// give at most 2 wrappers.
    /// </summary>
    IList<AlarmsEditor.Controls.AlarmItemWrapper> GetWrapperRange(int index, int count)
    {
        List<AlarmsEditor.Controls.AlarmItemWrapper> alarms = new List<AlarmsEditor.Controls.AlarmItemWrapper>();
        int actualIndex = 0;

        object itemData = null;

        for (int i = 0; i < count; i++)
        {
            // Reset on every pass so a value from the previous position cannot leak into a skipped
            // one.
            itemData = null;
            actualIndex = index + i;

            if (this.indexWrappers.Count > actualIndex)
            {
                IndexAlarmWrapper value = this.indexWrappers[actualIndex];

                if (value != null)
                {
                    // A stored wrapper takes precedence, which keeps the same instance (and its
                    // clone state) when a page is fetched again.
                    if (value.Wrapper != null)
                    {
                        itemData = value.Wrapper;
                    }
                    else if (value.Index >= 0 && value.Index < this.alarmItems.Count)
                    {
                        itemData = this.alarmItems[value.Index];
                    }
                }
            }

            if (itemData != null)
            {
                AlarmsEditor.Controls.AlarmItemWrapper newWrapper;
                if (itemData is AlarmsEditor.Controls.AlarmItemWrapper)
                {
                    newWrapper = (AlarmsEditor.Controls.AlarmItemWrapper)itemData;
                }
                else
                {
                    // Only freshly built wrappers get the clone handler; reused ones already carry
                    // it from when they were first created.
                    newWrapper = new AlarmsEditor.Controls.AlarmItemWrapper((AlarmItem)itemData, this);
                    newWrapper.OnCloneAlarm += new AlarmsEditor.Controls.CloneAlarmDelegate(HandleCloneAlarm);
                }
                // Every returned wrapper, reused or new, is subscribed here, which DetachWrappers
                // later undoes.
                newWrapper.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnDocumentPropertyChanged);
                alarms.Add(newWrapper);
            }

        }
        return alarms;
    }
    /// <summary>
    /// Counterpart of GetWrapperRange for a page leaving the view: index must be the page start
    /// used when the wrappers were fetched, since alarms are matched to positions from index on,
    /// passing over the same positions that GetWrapperRange skips.
    /// </summary>
    void DetachWrappers(int index, IList<AlarmsEditor.Controls.AlarmItemWrapper> alarms)
    {
        int position = index;
        // i walks the detached list while position walks the table, so both advance together
        // except where skipped positions are passed over.
        for (int i = 0; i < alarms.Count; i++, position++)
        {
            while (position < this.indexWrappers.Count && IsSkippedPosition(position))
            {
                position++;
            }
            if (alarms[i] != null)
            {
                // Delegate removal matches by target and method, so a new delegate instance
                // unsubscribes the one added in GetWrapperRange.
                alarms[i].PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnDocumentPropertyChanged);

                if (alarms[i].IsCloned &&
                    alarms.Count > i &&
                    this.indexWrappers.Count > position)
                {
                    // Storing the cloned wrapper means the next GetWrapperRange for this position
                    // returns it instead of rebuilding from alarmItems.
                    this.indexWrappers[position].Wrapper = alarms[i];
                }
            }
        }
    }

    /// <summary>
    /// True for the same entries GetWrapperRange yields nothing for: a null entry, or one with no
    /// wrapper and an Index outside alarmItems.
    /// </summary>
    private bool IsSkippedPosition(int position)
    {
        IndexAlarmWrapper value = this.indexWrappers[position];
        return value == null ||
            (value.Wrapper == null && (value.Index < 0 || value.Index >= this.alarmItems.Count));
    }

    /// <summary>
    /// 新增条目
    /// </summary>
    /// <param name="wrapper"></param>
    void AddWrapper(AlarmsEditor.Controls.AlarmItemWrapper wrapper)
    {
        this.indexWrappers.Add(new IndexAlarmWrapper(wrapper));
    }

    void InsertWrapper(int index, AlarmsEditor.Controls.AlarmItemWrapper wrapper)
    {
        this.indexWrappers.Insert(index, new IndexAlarmWrapper(index, wrapper));
    }

    void RemoveWrapperAt(int index, AlarmsEditor.Controls.AlarmItemWrapper wrapper)
    {
        this.indexWrappers.RemoveAt(index);
    }
    #endregion
    public System.Windows.FrameworkElement Container
    {
        get
        {
            return this.AlarmsListBox;
        }
    }

    #endregion

    #region Saved
    /// <summary>
    /// Backed by the modifiedHandler field; add and remove update it with a compare-and-swap loop
    /// rather than a lock.
    /// </summary>
    public event EventHandler Saved
    {
        add
        {
            EventHandler handler2;
            EventHandler _saved2 = modifiedHandler;
            do
            {
                handler2 = _saved2;
                // Combine builds a new delegate; the swap succeeds only if modifiedHandler still
                // equals the snapshot, otherwise the loop retries with the value another thread
                // stored.
                EventHandler handler3 = (EventHandler)System.Delegate.Combine(handler2, value);
                _saved2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref modifiedHandler, handler3, handler2);
            } while (_saved2 != (object)handler2);
        }
        remove
        {
            EventHandler handler2;
            EventHandler _saved2 = modifiedHandler;
            do
            {
                handler2 = _saved2;
                EventHandler handler3 = (EventHandler)System.Delegate.Remove(handler2, value);
                _saved2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref modifiedHandler, handler3, handler2);
            } while (_saved2 != (object)handler2);
        }
    }
    #endregion

    #region Selected
    /// <summary>
    /// Raises Selected with the document property object as sender and no mouse event arguments.
    /// </summary>
    public void OnSelected()
    {
        if (this.previewMouseDownHandler != null)
        {
            this.previewMouseDownHandler.Invoke(this.getPropertyForDoc(), null);
        }
    }
    /// <summary>
    /// Created lazily on first use and cached, so every later call returns the same property object
    /// for this view.
    /// </summary>
    public IPropertyContainer getPropertyForDoc()
    {
        if (this.docProperty != null)
        {
            return this.docProperty;
        }
        // Casts Document to ADocument; a document of another type makes this throw.
        this.docProperty = new AlarmsEditor.Objects.Properties.AlarmDocProperty((ADocument)this.Document);
        return this.docProperty;
    }
    /// <summary>
    /// Same lock-free add and remove pattern as Saved, backed by previewMouseDownHandler, which
    /// OnSelected invokes.
    /// </summary>
    public event MouseButtonEventHandler Selected
    {
        add
        {
            MouseButtonEventHandler handler2;
            MouseButtonEventHandler _mouseDown2 = previewMouseDownHandler;
            do
            {
                handler2 = _mouseDown2;
                MouseButtonEventHandler handler3 = (MouseButtonEventHandler)System.Delegate.Combine(handler2, value);
                _mouseDown2 = System.Threading.Interlocked.CompareExchange<MouseButtonEventHandler>(ref previewMouseDownHandler, handler3, handler2);
            } while (_mouseDown2 != (object)handler2);
        }
        remove
        {
            MouseButtonEventHandler handler2;
            MouseButtonEventHandler _mouseDown2 = previewMouseDownHandler;
            do
            {
                handler2 = _mouseDown2;
                MouseButtonEventHandler handler3 = (MouseButtonEventHandler)System.Delegate.Remove(handler2, value);
                _mouseDown2 = System.Threading.Interlocked.CompareExchange<MouseButtonEventHandler>(ref previewMouseDownHandler, handler3, handler2);
            } while (_mouseDown2 != (object)handler2);
        }
    }

    #endregion
    #region IDisposable Support
    public void Dispose()
    {
        // Calls the virtual overload with disposing set to true; SuppressFinalize then keeps the
        // finalizer from running again.
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
    // 添加此代码以正确实现可处置模式。
    protected virtual void Dispose(bool disposing)
    {
        // The isDisposed flag makes repeat calls do nothing.
        if (!this.isDisposed)
        {
            if (disposing)
            {
                if (this.undoHistory != null)
                {
                    this.undoHistory.Clear();
                    this.undoHistory = null;
                }
                if (this.document != null)
                {
                    // Handlers are detached before the document is disposed so it no longer calls
                    // back into this view.
                    this.document.UnregisterOnPropertyChanged(new System.ComponentModel.PropertyChangedEventHandler(this.OnDocumentPropertyChanged));
                    this.document.UnregisterOnPropertyChanging(new System.ComponentModel.PropertyChangingEventHandler(this.PropertyChangedHandler));
                    this.document.UnregisterFillViewEvent(new ADocument.FillView(this.OnFillView));
                    // The list box handlers are detached only inside this branch, so they stay
                    // attached when no document is set.
                    this.AlarmsListBox.PreviewKeyDown -= AlarmsListBoxPreviewKeyDown;
                    this.AlarmsListBox.PreviewMouseDown -= AlarmsListBoxPreviewMouseDown;
                    AlarmsListBox.SelectionChanged -= OnAlarmSelectionChanged;
                    this.document.Dispose();
                    this.document = null;
                }
                if (this.alarmItems != null)
                {
                    for (int i = 0; i < this.alarmItems.Count; i++)
                    {
                        // Entries are nulled before Clear, and the collection reference is set to
                        // null afterwards, so any later GetWrapperRange or IsSkippedPosition call
                        // on this view fails.
                        this.alarmItems[i] = null;
                    }
                    this.alarmItems.Clear();
                }
                this.alarmItems = null;
                if (this.indexWrappers != null)
                {
                    for (int i = 0; i < this.indexWrappers.Count; i++)
                    {
                        this.indexWrappers[i] = null;
                    }
                    this.indexWrappers.Clear();
                }
                this.indexWrappers = null;
            }
            isDisposed = true;
        }
    }
    #endregion
}
