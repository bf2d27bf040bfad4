/*
 * Holds the event wiring of a script-editing user control and forwards text, caret, selection and
 * focus calls to whichever editor SelectedTextEditor returns. Two events, one for key presses and
 * one for selecting a graphic object from the script view, keep their handlers in private delegate
 * fields that are updated by lock-free compare-and-swap loops. Each event has Register and
 * Unregister helpers that drop a subscription with a matching method before adding, so registering
 * the same handler twice leaves one call. The forwarding properties cope with a null editor:
 * getters give empty text or 0, and setters do nothing.
 */
namespace Graphics
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using ICSharpCode.AvalonEdit;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Threading;
    using ICSharpCode.AvalonEdit.Document;
    using ICSharpCode.AvalonEdit.Editing;
    using ICSharpCode.AvalonEdit.CodeCompletion;
    using XamlAnimatedGif;
    using WPFHelpers;
    using Memento;
    using ImagesEditor;
    using Kernel;
    using Editors;

    /// <summary>
    /// Interaction logic for ScriptObject.xaml.
    /// </summary>
    public partial class ScriptObject : UserControl, WPFHelpers.ITextEditor, INotifyPropertyChanged, IDisposable, System.Windows.Markup.IComponentConnector
    {
        // Define an event that allows to hook to a keypressed event
        private KeyPressedHandler keyPressedHandler;
        private List<TabItem> scriptTabs;
        private List<TabItem> objectTabs;
        private IEnumerable<TabItem> filteredTabs;
        private bool isEditorReady;
        private bool focusPending;
        public bool isHighLighting;
        private bool isSelectionSynced;
        private EventHandler selectGraphicObjectHandler;
        private CompletionWindow completionWindow;
        private int pendingCount;
        private int caretOffset;
        private string completionText;
        /// <summary>
        /// Backing store for OldText, which only reads and writes it and applies no other logic.
        /// </summary>
        private string lastSearchText;
        private char[] wordDelimiters;
        private bool isCompleteStringMode;
        private bool isCompletionPending;
        /// <summary>
        /// Exposed read-only through CurrentSelection; nothing shown here assigns it.
        /// </summary>
        private object selectedObject;
        private bool canFireSelectionChangedFlag;
        private bool canValidadeFlag;
        private bool canChangeLogicsFlag;
        private TabItem currentObjTab;
        private TabItem currentScrTab;
        private bool isTabSwitching;
        private bool isTextChanging;
        private int caretPosition;
        private int savedSelectionLength;
        private bool isCaretUpdating;
        private bool changeFocusToScript;
        private Border border;
        private PropertyChangedEventHandler propertyChangedHandler;
        private bool isDisposed;
        private bool isFocusPending;
        private bool isHighlightSuspended;
        private Visibility visibilityState;
        internal static ScriptObject CurrentInstance;

        /// <summary>Occurs when [key pressed event].</summary>
        public event KeyPressedHandler KeyPressedEvent
        {
            // Adds the handler with no lock. If another thread swaps the field between the read
            // and the write, CompareExchange returns that newer value and the loop retries with
            // it, so no concurrent subscription is lost.
            add
            {
                KeyPressedHandler current = keyPressedHandler;
                KeyPressedHandler original;
                do
                {
                    original = current;
                    var combined = (KeyPressedHandler)Delegate.Combine(original, value);
                    // Writes combined only if the field still equals original. Either way it
                    // returns the value found, and that value decides whether to loop again.
                    current = Interlocked.CompareExchange(ref keyPressedHandler, combined, original);
                }
                while (current != (object)original);
            }

            // Mirrors the add loop. Delegate.Remove takes off the last matching occurrence,
            // returns null when the list becomes empty and returns the list unchanged when value
            // is absent.
            remove
            {
                KeyPressedHandler current = keyPressedHandler;
                KeyPressedHandler original;
                do
                {
                    original = current;
                    var reduced = (KeyPressedHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref keyPressedHandler, reduced, original);
                }
                while (current != (object)original);
            }
        }

        /// <summary>This Event Registratiion method.</summary>
        public void RegisterOnKeyPressed(KeyPressedHandler handler)
        {
            // Registering h twice in a row works like this: the first call finds null and adds h,
            // giving [h]. The second call removes h first, so the result is still [h] and not [h,
            // h].
            if (keyPressedHandler != null)
            {
                UnregisterOnKeyPressed(handler);
            }

            KeyPressedEvent += handler;
        }

        /// <summary>This Event UnRegistratiion method.</summary>
        public void UnregisterOnKeyPressed(KeyPressedHandler handler)
        {
            if (keyPressedHandler == null)
            {
                return;
            }

            // Snapshot of the subscribers. The loop reads this copy, so the removals inside it
            // don't change what is being iterated.
            Delegate[] currentHandlers = keyPressedHandler.GetInvocationList();
            for (int i = 0; i < currentHandlers.Length; i++)
            {
                // Matches on the method alone, ignoring the target instance. Each matching entry
                // triggers one removal of handler, so a handler subscribed twice is removed twice.
                if (currentHandlers[i].Method == handler.Method)
                {
                    KeyPressedEvent -= handler;
                }
            }
        }

        /// <summary>Occurs when [select ScrGraphicObject object].</summary>
        public event EventHandler SelectGraphicObjectFromScriptView
        {
            // Same compare-and-swap retry as the key-pressed add accessor, here over
            // selectGraphicObjectHandler.
            add
            {
                EventHandler current = selectGraphicObjectHandler;
                EventHandler original;
                do
                {
                    original = current;
                    var combined = (EventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref selectGraphicObjectHandler, combined, original);
                }
                while (current != (object)original);
            }

            // Same retry loop as the key-pressed remove accessor. The field becomes null once the
            // last handler is gone.
            remove
            {
                EventHandler current = selectGraphicObjectHandler;
                EventHandler original;
                do
                {
                    original = current;
                    var reduced = (EventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref selectGraphicObjectHandler, reduced, original);
                }
                while (current != (object)original);
            }
        }

        /// <summary>This Event Registratiion method.</summary>
        public void RegisterOnSelectGraphicObjectFromScriptView(EventHandler handler)
        {
            // Unsubscribes any entry with the same method before adding, so repeated registration
            // leaves a single subscription.
            if (selectGraphicObjectHandler != null)
            {
                UnregisterOnSelectGraphicObjectFromScriptView(handler);
            }

            SelectGraphicObjectFromScriptView += handler;
        }

        /// <summary>This Event UnRegistratiion method.</summary>
        public void UnregisterOnSelectGraphicObjectFromScriptView(EventHandler handler)
        {
            if (selectGraphicObjectHandler == null)
            {
                return;
            }

            // Iterates a snapshot and compares only MethodInfo, as UnregisterOnKeyPressed does.
            Delegate[] currentHandlers = selectGraphicObjectHandler.GetInvocationList();
            for (int i = 0; i < currentHandlers.Length; i++)
            {
                if (currentHandlers[i].Method == handler.Method)
                {
                    SelectGraphicObjectFromScriptView -= handler;
                }
            }
        }

        /// <summary>Gets the textbox content.</summary>
        /// <value>Current full textbox text.</value>
        public string CurrentText
        {
            get
            {
                // With no editor selected, the getter yields an empty string and the setter
                // silently drops the value, so callers never see null.
                if (SelectedTextEditor != null)
                {
                    return SelectedTextEditor.Text;
                }

                return "";
            }

            set
            {
                if (SelectedTextEditor != null)
                {
                    SelectedTextEditor.Text = value;
                }
            }
        }

        /// <summary>
        /// Stored text with no link to the editor contents. It is kept apart from CurrentText by
        /// the caller, not by this class.
        /// </summary>
        public string OldText
        {
            get
            {
                return this.lastSearchText;
            }

            set
            {
                this.lastSearchText = value;
            }
        }

        public object CurrentSelection
        {
            get
            {
                return this.selectedObject;
            }
        }

        /// <summary>
        /// Plain stored flag. Nothing shown here reads it, so its effect depends on the callers
        /// that check it.
        /// </summary>
        public bool CanFireSelectionChanged
        {
            get
            {
                return this.canFireSelectionChangedFlag;
            }

            set
            {
                this.canFireSelectionChangedFlag = value;
            }
        }

        /// <summary>
        /// Plain stored flag with no logic in its accessors.
        /// </summary>
        public bool CanValidade
        {
            get
            {
                return this.canValidadeFlag;
            }

            set
            {
                this.canValidadeFlag = value;
            }
        }

        /// <summary>
        /// Plain stored flag with no logic in its accessors.
        /// </summary>
        public bool CanChangeSelectedLogics
        {
            get
            {
                return this.canChangeLogicsFlag;
            }

            set
            {
                this.canChangeLogicsFlag = value;
            }
        }

        public int CaretPos
        {
            get
            {
                // Returns 0 when no editor exists. A caller can't tell that case apart from a
                // caret at the start of the text.
                if (SelectedTextEditor == null)
                {
                    return 0;
                }

                return SelectedTextEditor.CaretOffset;
            }

            set
            {
                // Without an editor the assignment is ignored, so a later read still returns 0,
                // not the value set.
                if (SelectedTextEditor != null)
                {
                    SelectedTextEditor.CaretOffset = value;
                }
            }
        }

        public int SelectionStart
        {
            get
            {
                // Returns 0 with no editor. Otherwise it reports the start of the editor's
                // selection.
                if (SelectedTextEditor != null)
                {
                    return SelectedTextEditor.SelectionStart;
                }

                return 0;
            }

            set
            {
                // Ignored when there is no editor. Otherwise the value goes to the editor's
                // SelectionStart.
                if (SelectedTextEditor != null)
                {
                    SelectedTextEditor.SelectionStart = value;
                }
            }
        }

        public int SelectionLength
        {
            get
            {
                // Returns 0 with no editor, which reads the same as an editor with nothing
                // selected.
                if (SelectedTextEditor != null)
                {
                    return SelectedTextEditor.SelectionLength;
                }

                return 0;
            }

            set
            {
                // Ignored when there is no editor. Otherwise the value goes to the editor's
                // SelectionLength.
                if (SelectedTextEditor != null)
                {
                    SelectedTextEditor.SelectionLength = value;
                }
            }
        }

        public void FocusScript()
        {
            // Does nothing when no editor is selected, so callers can invoke it before an editor
            // exists.
            if (this.SelectedTextEditor != null)
            {
                SelectedTextEditor.Focus();
            }
        }
    }
}
