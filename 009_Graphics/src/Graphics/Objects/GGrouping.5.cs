namespace Graphics.Objects;

using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite.AttributeHelper;
using Editors;

public partial class GGrouping : AbstractGObjectWithActionRotatable
{

    #region Methods

#if false // repeat of GGrouping.2.cs
    /// <summary>
    /// Reports an error when the base object, the background property or any child reports one; the
    /// child check runs over every entry, so it expects no null entries in childObjects.
    /// </summary>
    public override bool HasError => base.HasError || backgroundBrush.HasError || childObjects.Any(t => t.HasError);
    public override bool Validate(ref List<MessageData> errors, string fileName = Configurator.EmptyString, string filePath = Configurator.EmptyString)
    {
        bool tOut = base.Validate(ref errors, fileName, filePath);
        tOut &= backgroundBrush.Validate(Configurator.EmptyString, ref errors, "Background", Name.Text!, fileName, Configurator.EmptyString);
        try
        {
            LoadGroupChildren();
        }
        catch (System.InvalidOperationException)
        {
            // LoadGroupChildren can throw InvalidOperationException when called off the UI thread;
            // the reload is then run synchronously on the dispatcher so the children are current
            // before they are validated below.
            DispatcherObject.Dispatcher.Invoke(new Action(ReloadChildren));
        }
        // Children are validated after the reload, and the &= keeps going after a failure so every
        // child adds its messages to errors.
        foreach (var rChild in childObjects)
            tOut &= rChild.Validate(ref errors, fileName);
        return tOut;
    }
#endif

    protected override void Dispose(bool disposing)
    {
        // The disposed flag makes repeated Dispose calls do nothing.
        if (!disposed)
        {
            if (disposing)
            {
                if (Size?.Width is not null)
                    Size.Width.UnregisterCanChanging(CanSetWidth);

                // Handlers are removed from the four neighbour items before those items are
                // disposed further down, so a disposed item never calls back into this group.
                if (leftItem is not null)
                {
                    if (((AbstractGObject)leftItem).Location is not null)
                        ((AbstractGObject)leftItem).Location!.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                    if (((AbstractGObject)leftItem).Size is not null)
                        ((AbstractGObject)leftItem).Size!.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                }
                if (firstMember is not null)
                {
                    if (((AbstractGObject)firstMember).Location is not null)
                        ((AbstractGObject)firstMember).Location!.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                    if (((AbstractGObject)firstMember).Size is not null)
                        ((AbstractGObject)firstMember).Size!.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                }
                if (rightItem is not null)
                {
                    if (((AbstractGObject)rightItem).Location is not null)
                        ((AbstractGObject)rightItem).Location!.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                    if (((AbstractGObject)rightItem).Size is not null)
                        ((AbstractGObject)rightItem).Size!.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                }
                if (bottomItem is not null)
                {
                    if (((AbstractGObject)bottomItem).Location is not null)
                        ((AbstractGObject)bottomItem).Location!.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                    if (((AbstractGObject)bottomItem).Size is not null)
                        ((AbstractGObject)bottomItem).Size!.UnregisterOnPropertyChanged(OnChildPropertyChanged);
                }

                if (backgroundBrush is not null)
                {
                    backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (backgroundBrush.Expression is not null)
                    {
                        backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        backgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        backgroundBrush.Expression.Dispose();
                        backgroundBrush.Expression = null;
                    }
                    backgroundBrush.Dispose();
                    backgroundBrush = null;
                }
                if (IsLocked is not null)
                {
                    IsLocked.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    IsLocked.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    IsLocked.Dispose();
                    IsLocked = null;
                }
                if (canvas is not null)
                {
                    // Clearing the canvas is posted only while its dispatcher thread is alive and
                    // running; BeginInvoke queues the work without waiting, and the field is set
                    // to null right after, whether or not anything was queued.
                    if (canvas.Dispatcher.Thread.IsAlive && canvas.Dispatcher.Thread.ThreadState == System.Threading.ThreadState.Running)
                        canvas.Dispatcher.BeginInvoke(new Action(ClearCanvas));
                    canvas = null;
                }

                if (childObjects is not null)
                {
                    // Each child is unhooked from the style event before it is disposed, and its
                    // slot is set to null before the list is cleared.
                    for (int rIndex = 0; rIndex < childObjects.Count; rIndex++)
                    {
                        if (childObjects[rIndex] is not null)
                        {
                            childObjects[rIndex].UnregisterGetObjectStyle(Gobj_GetObjectStyleEvent);
                            childObjects[rIndex].Dispose();
                            childObjects[rIndex] = null;
                        }
                    }
                    childObjects.Clear();
                    childObjects = null;
                }

                if (leftItem is not null)
                {
                    leftItem.Dispose();
                    leftItem = null;
                }
                if (rightItem is not null)
                {
                    rightItem.Dispose();
                    rightItem = null;
                }
                if (firstMember is not null)
                {
                    firstMember.Dispose();
                    firstMember = null;
                }
                if (bottomItem is not null)
                {
                    bottomItem.Dispose();
                    bottomItem = null;
                }
            }
            // Base disposal runs in both the disposing and finalizer paths; the flag is set only
            // after it returns.
            base.Dispose(disposing);
            disposed = true;
        }
    }

    private void ApplyBackground()
    {
        // Without a background property the canvas keeps its current brush.
        if (backgroundBrush is not null)
            canvas.Background = backgroundBrush.SelectedBrush;
    }

    private void ReloadChildren()
    {
        // Guards against a reload after Dispose, which sets childObjects to null; this matters
        // when the dispatcher runs the call late.
        if (childObjects is not null)
            LoadGroupChildren();
    }
    #endregion

}
