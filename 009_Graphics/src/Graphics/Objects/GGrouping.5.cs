namespace Graphics.Objects;

using Graphics.Objects.Properties;
using Kernel;
using Kernel.Constants;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Text;
using Kernel.Types;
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
using Editors.Converters;

public partial class GGrouping : AbstractGObjectWithActionRotatable
{

    #region Methods

#if false // repeat of GGrouping.2.cs
    /// <summary>
    /// Reports an error when the base object, the background property or any child reports one; the
    /// child check runs over every entry, so it expects no null entries in childObjects.
    /// </summary>
    public override bool HasError => base.HasError || Dr8S1OLSWI.HasError || childObjects.Any(t => t.HasError);
    public override bool Validate(ref List<MessageData> errors, string fileName = Configurator.EmptyString, string filePath = Configurator.EmptyString)
    {
        bool tOut = base.Validate(ref errors, fileName, filePath);
        tOut &= Dr8S1OLSWI.Validate(Configurator.EmptyString, ref errors, "Background", Name.Text!, fileName, Configurator.EmptyString);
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
                    Size.Width.UnregisterCanChanging(uLnSOKeqqg);

                // Handlers are removed from the four neighbour items before those items are
                // disposed further down, so a disposed item never calls back into this group.
                if (leftItem is not null)
                {
                    if (((AbstractGObject)leftItem).Location is not null)
                        ((AbstractGObject)leftItem).Location!.UnregisterOnPropertyChanged(wJNS9Oys1D);
                    if (((AbstractGObject)leftItem).Size is not null)
                        ((AbstractGObject)leftItem).Size!.UnregisterOnPropertyChanged(wJNS9Oys1D);
                }
                if (firstMember is not null)
                {
                    if (((AbstractGObject)firstMember).Location is not null)
                        ((AbstractGObject)firstMember).Location!.UnregisterOnPropertyChanged(wJNS9Oys1D);
                    if (((AbstractGObject)firstMember).Size is not null)
                        ((AbstractGObject)firstMember).Size!.UnregisterOnPropertyChanged(wJNS9Oys1D);
                }
                if (pVESAchdDu is not null)
                {
                    if (((AbstractGObject)pVESAchdDu).Location is not null)
                        ((AbstractGObject)pVESAchdDu).Location!.UnregisterOnPropertyChanged(wJNS9Oys1D);
                    if (((AbstractGObject)pVESAchdDu).Size is not null)
                        ((AbstractGObject)pVESAchdDu).Size!.UnregisterOnPropertyChanged(wJNS9Oys1D);
                }
                if (bottomItem is not null)
                {
                    if (((AbstractGObject)bottomItem).Location is not null)
                        ((AbstractGObject)bottomItem).Location!.UnregisterOnPropertyChanged(wJNS9Oys1D);
                    if (((AbstractGObject)bottomItem).Size is not null)
                        ((AbstractGObject)bottomItem).Size!.UnregisterOnPropertyChanged(wJNS9Oys1D);
                }

                if (Dr8S1OLSWI is not null)
                {
                    Dr8S1OLSWI.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    Dr8S1OLSWI.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (Dr8S1OLSWI.Expression is not null)
                    {
                        Dr8S1OLSWI.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        Dr8S1OLSWI.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        Dr8S1OLSWI.Expression.Dispose();
                        Dr8S1OLSWI.Expression = null;
                    }
                    Dr8S1OLSWI.Dispose();
                    Dr8S1OLSWI = null;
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
                        canvas.Dispatcher.BeginInvoke(new Action(A0SSkP9q15));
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
                if (pVESAchdDu is not null)
                {
                    pVESAchdDu.Dispose();
                    pVESAchdDu = null;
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
        if (Dr8S1OLSWI is not null)
            canvas.Background = Dr8S1OLSWI.SelectedBrush;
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
