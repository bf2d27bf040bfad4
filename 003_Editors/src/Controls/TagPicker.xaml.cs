/*
 * A WPF user control holding tag-related dependency properties and validation state, with static
 * hooks through which the host supplies the active editor view, decides whether a new tag may be
 * created, and refreshes screen tag dictionaries. The events are static, so their handlers are
 * shared by every instance. Each register method first removes delegates whose method matches the
 * incoming handler and then adds it, so registering the same delegate again does not stack
 * invocations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Kernel.Messages;

namespace Editors.Controls;

/// <summary>
///     Interaction logic for TagPicker.xaml
/// </summary>
public partial class TagPicker : UserControl, IDataErrorInfo, INotifyPropertyChanged
{
    /// <summary>
    /// Private and static, so one subscription list is shared by every picker and is changed only
    /// through the register and unregister methods below.
    /// </summary>
    private static event GetActiveViewReferenceHandler GetActiveViewReferenceEvent;

    public static event CanCreateNewTagHandler CanCreateNewTag;

    public static event UpdateScreenTagsDicHandler UpdateScreenTagsDicEvent;

    private TagBrowserButtonClick EditorButtonClick;

    private TagBrowserShow EditorButtonShowing;

    private TagBrowserClose EditorButtonClosing;

    private OnValidateTag ValidateTagHandler;

    public static readonly DependencyProperty TagPickerErrorMessageProperty;

    public static readonly DependencyProperty TagPickerProperty;

    public static readonly DependencyProperty TagPickerTypeProperty;

    public static readonly DependencyProperty TPHasErrorProperty;

    public static readonly DependencyProperty AcceptTagIndexProperty;

    public static readonly DependencyProperty AdressesITagProperty;

    public static readonly DependencyProperty AcceptsDataTypeProperty;

    public static readonly DependencyProperty AcceptReservedWordsProperty;

    private HashSet<string> DatabaseTags = new();

    private string LastTag;

    public bool IsValidating;

    public static readonly DependencyProperty ActiveProperty;

    private string LostFocusText;

    private string preValidateString;

    private bool altKeyPressed;

    private bool AttachedDatabase;

    private bool AttachedOpc;

    private bool AttachedTwido;

    private bool DisableValidation;

    private bool ejectEvent;

    private bool HandlingTextDelete;

    private bool HandlingTextInsert;

    private bool glitchSuspected;

    private List<string> LastTagList = new();

    private Visibility preValidationState;

    private Dictionary<string, string> screenTags = new();

    private string ScreenTagsSerialized;

    private bool staticValidation;

    private string TagListString;

    private static EditorReference OnGetActiveViewReference()
    {
        // Returns null when no provider is registered, so callers must allow for a missing view.
        if (GetActiveViewReferenceEvent is not null)
            return GetActiveViewReferenceEvent.Invoke();

        return null;
    }

    public static void RegisterOnGetActiveViewReference(GetActiveViewReferenceHandler handler)
    {
        // Removing any delegate with the same method first keeps a repeated registration from
        // adding a second invocation of that method.
        if (GetActiveViewReferenceEvent is not null)
            UnregisterOnGetActiveViewReference(handler);

        GetActiveViewReferenceEvent += handler;
    }

    public static void UnregisterOnGetActiveViewReference(GetActiveViewReferenceHandler handler)
    {
        if (GetActiveViewReferenceEvent is null)
            return;

        // GetInvocationList returns a snapshot array, so removing entries inside the loop does not
        // disturb the iteration.
        foreach (Delegate registered in GetActiveViewReferenceEvent.GetInvocationList())
        {
            // Matching is on the method alone, not the target, so if two objects subscribed the
            // same handler method, unregistering either one removes both entries.
            if (registered.Method == handler.Method)
                GetActiveViewReferenceEvent -= (GetActiveViewReferenceHandler)registered;
        }
    }

    public static bool IsGetActiveViewReferenceEventRegistered(GetActiveViewReferenceHandler prospectiveHandler)
    {
        if (GetActiveViewReferenceEvent is null)
            return false;

        foreach (Delegate registered in GetActiveViewReferenceEvent.GetInvocationList())
        {
            // Only the method name is compared, so a different method with the same name in
            // another type also counts as registered.
            if (registered.Method.Name == prospectiveHandler.Method.Name)
                return true;
        }

        return false;
    }

    public static void RegisterOnCanCreateNewTag(CanCreateNewTagHandler handler)
    {
        if (CanCreateNewTag is not null)
            UnregisterOnCanCreateNewTag(handler);

        CanCreateNewTag += handler;
    }

    public static void UnregisterOnCanCreateNewTag(CanCreateNewTagHandler handler)
    {
        if (CanCreateNewTag is null)
            return;

        foreach (Delegate registered in CanCreateNewTag.GetInvocationList())
        {
            if (registered.Method == handler.Method)
                CanCreateNewTag -= handler;
        }
    }

    public bool OnCanCreateNewTag()
    {
        // With no subscriber, creating a tag is allowed.
        if (CanCreateNewTag is null)
            return true;

        // With several subscribers, Invoke returns only the last handler's result and earlier
        // answers are discarded.
        return CanCreateNewTag.Invoke();
    }

    /// <summary>
    /// Although this is an instance method, it changes the static event, so a registration made
    /// through one picker is seen by all pickers.
    /// </summary>
    public void RegisterOnUpdateScreenTags(UpdateScreenTagsDicHandler handler)
    {
        if (UpdateScreenTagsDicEvent is not null)
            UnregisterOnUpdateScreenTags(handler);

        UpdateScreenTagsDicEvent += handler;
    }

    public void UnregisterOnUpdateScreenTags(UpdateScreenTagsDicHandler handler)
    {
        if (UpdateScreenTagsDicEvent is null)
            return;

        foreach (Delegate registered in UpdateScreenTagsDicEvent.GetInvocationList())
        {
            if (registered.Method == handler.Method)
                UpdateScreenTagsDicEvent -= (UpdateScreenTagsDicHandler)registered;
        }
    }
}
