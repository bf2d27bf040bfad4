using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Kernel.Tag;
using System.ComponentModel;
using System.Threading;
using ConfigSuite.Internationalization;
using System.Windows;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Logic;
using Editors.Controls.Validation;
using System.Text.RegularExpressions;

namespace TunnelingEditor
{
    [DataContract(Namespace = "TunnelingEditor", Name = "TunItem")]
    public partial class TunItem : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, Kernel.Tag.IReferencedObject, IComparable, IDisposable
    {
        // Delegate for CanConfigureDirection
        #region Delegate CanConfigureDirection
        /// <summary>
        /// Register a method to the OnCanConfigureDirection event.
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnCanConfigureDirection(CanConfigureDirectionHandler handler)
        {
            // Any earlier registration whose target method matches is removed first, so
            // registering the same method twice leaves a single entry.
            if (CanConfigureDirectionEvent == null)
                CanConfigureDirectionEvent += handler;
            else
            {
                UnregisterOnCanConfigureDirection(handler);
                CanConfigureDirectionEvent += handler;
            }
        }

        // Variable used by the delegate
        public CanConfigureDirectionHandler CanConfigureDirectionEvent;

        /// <summary>
        /// Unregister a method from the OnCanConfigureDirection event.
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnCanConfigureDirection(CanConfigureDirectionHandler handler)
        {
            if (CanConfigureDirectionEvent != null)
            {
                Delegate[] delegates = CanConfigureDirectionEvent.GetInvocationList();
                for (int CountDelegate = 0; CountDelegate < delegates.Length; CountDelegate++)
                {
                    // Handlers are matched by method only, not by target instance, so the same
                    // method bound to another instance also counts as a match.
                    if (delegates[CountDelegate].Method == handler.Method)
                    {
                        // The handler passed in is what gets removed, not the matched list entry,
                        // so an entry bound to another instance can stay in the list.
                        CanConfigureDirectionEvent -= handler;
                    } // End If
                } // End For
            }
        }

        /// <summary>
        /// Execute the method.
        /// </summary>
        /// <param name="newDirection"></param>
        /// <returns></returns>
        public bool OnCanConfigureDirection(TunDirection newDirection)
        {
            // With no handler registered, every direction is allowed. With several handlers, only
            // the last handler's return value counts.
            if (CanConfigureDirectionEvent == null) return true;
            else
            {
                return CanConfigureDirectionEvent(this, newDirection);
            } // End If
        }

        /// <summary>
        /// Check the existence of the delegated method.
        /// </summary>
        /// <param name="prospectiveHandler"></param>
        /// <returns></returns>
        public bool IsCanConfigureDirectionRegistered(CanConfigureDirectionHandler prospectiveHandler)
        {
            if (CanConfigureDirectionEvent != null)
            {
                Delegate[] delegates = CanConfigureDirectionEvent.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                    if ((delegates[i] as CanConfigureDirectionHandler).Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
            }
            return (false);
        }

        #endregion

        //Class fields

        /// <summary>
        /// Backing field for <see cref="TagExpressionLeft"/>.
        /// </summary>
        [DataMember(Name = "TagExpressionLeft")]
        private ILogicalExpr tagExpressionLeft;

        /// <summary>
        /// Backing field for <see cref="TagExpressionRight"/>.
        /// </summary>
        [DataMember(Name = "TagExpressionRight")]
        private ILogicalExpr tagExpressionRight;

        /// <summary>
        /// Gets or sets the logical expression of the left side.
        /// </summary>
        public ILogicalExpr TagExpressionLeft
        {
            get { return tagExpressionLeft; }
            set { tagExpressionLeft = value; }
        }

        // Retain each expression related to the right side of the item
        /// <summary>
        /// Gets sets the logical expression of the right side.
        /// </summary>
        public ILogicalExpr TagExpressionRight
        {
            get { return tagExpressionRight; }
            set { tagExpressionRight = value; }
        }

        /// <summary>
        /// Backing field for <see cref="InReplaceAction"/>.
        /// </summary>
        private bool inReplaceAction;

        //The tag edition has been triggered since the change come from a replace mof
        /// <summary>
        /// Gets or sets value indicates whether an replace action is executing.
        /// </summary>
        public bool InReplaceAction
        {
            get { return inReplaceAction; }
            set { inReplaceAction = value; }
        }

        /// <summary>
        /// Backing field for <see cref="InUndoRedo"/>.
        /// </summary>
        private bool inUndoRedo;

        //Is the tag aasigned since a Undo or a Redo was done. Used to work properly
        //the undoredo.
        /// <summary>
        /// Gets sets a value indicates whether an undo redo action is in progress.
        /// </summary>
        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set { inUndoRedo = value; }
        }

        /// <summary>
        /// Backing field for <see cref="HasError"/>
        /// </summary>
        [DataMember(Name = "HasError")]
        private bool hasError;

        //Tunneling is valid?
        /// <summary>
        /// Gets or sets value indicates whether is a valid tunnel item.
        /// </summary>
        public bool HasError
        {
            get { return hasError; }
            set { hasError = value; }
        }

        /// <summary>
        /// Backing field for <see cref="CanValidate"/>.
        /// </summary>
        private bool canValidate;

        //Sets or gets a value indicating if can be validated the tun item (otherwise
        //the validation process of the tun control must not validate this item)
        //using when adding new items to tun field.
        /// <summary>
        /// Gets or sets value indicates whether the item can be validated.
        /// </summary>
        public bool CanValidate
        {
            get { return canValidate; }
            set
            {
                if (canValidate != value)
                {
                    canValidate = value;
                    this.OnPropertyChanged("CanValidate");
                }
            }
        }

        /// <summary>
        /// Backing field for <see cref="TagLeft"/>.
        /// </summary>
        [DataMember(Name = "TagLeft")]
        private string tagLeft;

        /// <summary>
        /// Gets or sets the tag on the left side.
        /// </summary>
        public string TagLeft
        {
            get
            {
                return tagLeft;
            }
            set
            {
                // Values are trimmed before the comparison, so "a " and "a" count as equal and
                // raise no change. Null is kept as null.
                if (value != null)
                    value = value.Trim();
                if (value != tagLeft)
                {
                    // PropertyChanging is skipped during undo/redo and replace, so those changes
                    // are not recorded as new undoable edits.
                    if (!InUndoRedo && !InReplaceAction)
                        OnPropertyChanging("TagLeft");

                    // Delete the compilation context of the previous expression
                    if (tagExpressionLeft != null)
                        tagExpressionLeft.Dispose();

                    tagLeft = value;

                    // During a replace, PropertyChanged is also skipped; the replace action is
                    // expected to refresh bindings itself.
                    if (!InReplaceAction)
                        OnPropertyChanged("TagLeft");

                    // Any real change to the text marks the item for validation again.
                    CanValidate = true;
                }
            }
        }

        /// <summary>
        /// Backing field for <see cref="TagRight"/>.
        /// </summary>
        [DataMember(Name = "TagRight")]
        private string tagRight;

        /// <summary>
        /// Gets or sets the tag on the right side.
        /// </summary>
        public string TagRight
        {
            get
            {
                return tagRight;
            }
            set
            {
                // Same rules as TagLeft: trim before comparing, and skip events during undo/redo
                // and replace.
                if (value != null)
                    value = value.Trim();
                if (!(value == tagRight))
                {
                    if (!InUndoRedo && !InReplaceAction)
                        this.OnPropertyChanging("TagRight");

                    if (tagExpressionRight != null)
                        tagExpressionRight.Dispose();

                    tagRight = value;

                    if (!InReplaceAction)
                        OnPropertyChanged("TagRight");

                    this.CanValidate = true;
                }
            }
        }

        /// <summary>
        /// Backing field for <see cref="selectedColumn"/> 
        /// </summary>
        private int selectedTagColumn;
        //Selected tag for editing in the tun field.
        /// <summary>
        /// Gets or sets the selected tag.
        /// </summary>
        public int selectedColumn
        {
            get { return selectedTagColumn; }
            set { selectedTagColumn = value; }
        }

        /// <summary>
        /// Backing field for <see cref="ItemRow"/>.
        /// </summary>
        private int itemRow;
        //Item index
        /// <summary>
        /// Gets or sets the item index
        /// </summary>
        public int ItemRow
        {
            get { return itemRow; }
            set { itemRow = value; }
        }

        // Gets the list of extern tags used in the left tag of the item
        /// <summary>
        /// Gets the list of extern tag found on the left tag side.
        /// </summary>
        public List<string> ParseLeftTagList
        {
            get { return ParseTagList(this.TagLeft); }
        }

        // Gets the list of extern tags used in the right tag of the item
        /// <summary>
        /// Gets the list of extern tag found on the right tag side.
        /// </summary>
        public List<string> ParseRightTagList
        {
            get { return this.ParseTagList(this.TagRight); }
        }

        /// <summary>
        /// Remove the "@" prefix of an extern tag, otherwise, the function does not transform the string.
        /// </summary>
        /// <param name="sTag"></param>
        /// <returns></returns>
        private string RemoveHead(string sTag)
        {
            string tag = sTag;
            if (string.IsNullOrEmpty(tag))
                return ("");

            // A lone "@" is returned unchanged, because only the prefix of a longer string is
            // removed.
            if (tag[0] == '@' && tag.Length > 1)
            {
                tag = tag.Substring(1);
            }
            return tag;
        }

        /// <summary>
        /// Parse and return the extern tags contained in the string.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        private List<string> ParseTagList(string tag)
        {
            List<string> result = new List<string>();
            // Each match is split on '@' and only the text between the first and second '@' is
            // kept. For example, "@A@B" gives "A". Matches with no '@' are dropped.
            foreach (Match aux in RegularExpressions.TagListExternSintax.Matches(tag))
            {
                if (aux.Value.Split('@').Length > 1)
                {
                    result.Add(aux.Value.Split('@')[1]);
                }
            }
            return (result);
        }

        /// <summary>
        /// Backing field for <see cref="Direction"/>.
        /// </summary>
        [DataMember(Name = "Direction")]
        private TunDirection direction;

        /// <summary>
        /// Gets sets the tunneling direction.
        /// </summary>
        public TunDirection Direction
        {
            get
            {
                return direction;
            }
            set
            {
                // An unchanged direction raises no events, but it is the only path that clears a
                // warning left by an earlier rejected change.
                if (value == direction)
                {
                    if (!string.IsNullOrEmpty(Warning) && OnCanConfigureDirection(value))
                    {
                        Warning = "";
                        WarningVisibility = Visibility.Collapsed;
                    }
                    return;
                }

                // During undo or redo the value is stored and announced at once, with no
                // PropertyChanging, so the undo stack does not record the change again. The
                // validation check below still runs afterwards.
                if (InUndoRedo)
                {
                    direction = value;
                    this.OnPropertyChanged("Direction");
                }
                else
                    this.OnPropertyChanging("Direction");

                // Outside undo/redo, PropertyChanging has already been raised even when the
                // handlers then reject the value, so listeners can see a Changing with no matching
                // Changed.
                if (OnCanConfigureDirection(value))
                {
                    direction = value;
                    this.ValidateTunnellingItem();
                    this.OnPropertyChanged("Direction");
                }
                else
                {
                    // If is trying to change the direction , restore the previous value
                    TunDirection oldValue = direction;
                    // The direction is set to the rejected value only while ToString builds the
                    // warning text, so the message shows the attempted direction; it is put back
                    // before any change notification is raised.
                    direction = value;
                    this.Warning = String.Format(StringTable.TunView_ItemAlreadyConfigured, this.ToString());
                    this.WarningVisibility = Visibility.Visible;
                    direction = oldValue;
                }
            }
        }

        /// <summary>
        /// Gets whether item is blank, meaning item is empty except by direction.
        /// </summary>
        public bool IsBlankItem
        {
            get
            {
                if (!string.IsNullOrEmpty(TagLeft))
                    return false;
                else
                    return string.IsNullOrEmpty(TagRight);
            }
        }

        //Is the tagleft value is a string?
        /// <summary>
        /// Gets a value indicating whether the left tag is a string value.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public string tagIsAString(string tag)
        {
            if (string.IsNullOrEmpty(tag))
                return (string.Empty);
            if (TagManager.GetITag(tag.Trim()) != null)
                return (TagManager.GetITag(tag.Trim()).ToString());
            else
                return (string.Empty);
        }

        // Validate the logical item with our logical validation. Used in the direction setter to refresh the validation,
        /// <summary>
        /// Validate the item and generate the corresponding warnings.
        /// </summary>
        public void ValidateTunnellingItem()
        {
            string error = "";
            string tagType = "";
            bool bl, br;

            // A blank row is never an error. This lets new empty rows sit in the grid without
            // warnings.
            if (string.IsNullOrEmpty(TagLeft) && string.IsNullOrEmpty(TagRight))
            {
                HasError = false;
                Warning = string.Empty;
                WarningVisibility = Visibility.Collapsed;
                return;
            }

            TagEnumerator enumerator = null;
            try
            {
                // First, validate the expression string code
                this.HasError = false;
                // The trimmed texts are passed with the flag true. A null TagLeft or TagRight
                // throws here, and the catch then marks the item as invalid.
                bl = Editors.Controls.Validation.TagsValidationRules.ValidateTag(TagLeft.Trim(), true);
                br = Editors.Controls.Validation.TagsValidationRules.ValidateTag(TagRight.Trim(), true);

                // Only the first failing check in this chain sets the error. The checks on
                // external tags run only when both sides are non-empty and pass their direction
                // checks.
                if (string.IsNullOrEmpty(TagLeft))
                {
                    error = string.Format(StringTable.TunnError_Empty, StringTable.Left);
                    WarningVisibility = Visibility.Visible;
                    HasError = true;
                    IsWarning = false;
                }
                else if (string.IsNullOrEmpty(TagRight))
                {
                    error = string.Format(StringTable.TunnError_Empty, StringTable.Right);
                    WarningVisibility = Visibility.Visible;
                    HasError = true;
                    IsWarning = false;
                }
                else if (!br && Direction == 0)
                {
                    if (!string.IsNullOrEmpty(tagIsAString(TagRight)))
                        error = StringTable.TunItemView_NotValidRight;
                    else
                    {
                        error = string.Format(StringTable.TunItemView_NotATag, TagRight);
                        IsWarning = false;
                    }
                    WarningVisibility = Visibility.Visible;
                    HasError = true;
                }
                else if (!bl && Direction == TunDirection.ToFrom && string.IsNullOrEmpty(tagIsAString(TagLeft)))
                {
                    error = string.Format(StringTable.TunItemView_NotATag, TagLeft);
                    IsWarning = false;
                    WarningVisibility = Visibility.Visible;
                    HasError = true;
                }
                else if (Direction == TunDirection.Both && !(bl && br))
                {
                    if (!bl)
                    {
                        if (!string.IsNullOrEmpty(tagIsAString(TagLeft)))
                            error = StringTable.TunItemView_NotValidLeft;
                        else
                            error = string.Format(StringTable.TunItemView_NotATag, TagLeft);
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(tagIsAString(TagRight)))
                            error = StringTable.TunItemView_NotValidRight;
                        else
                            error = string.Format(StringTable.TunItemView_NotATag, TagRight.ToString());
                    }
                    WarningVisibility = Visibility.Visible;
                    HasError = true;
                    IsWarning = false;
                }
                else
                {
                    // Check the extern tags of the left side
                    foreach (var checkExternPattern in ParseLeftTagList)
                    {
                        enumerator = new TagEnumerator(string.Concat("@", checkExternPattern), null);
                        if (enumerator.MoveNext())
                        {
                            // A tag-string error stops the scan but does not set HasError, so the
                            // item shows a message without being marked invalid.
                            if (enumerator.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
                            {
                                error = string.Format(StringTable.ErrorTag);
                                WarningVisibility = Visibility.Visible;
                                break;
                            }
                            var es = new GeneralTagEnumerator(string.Concat("@", checkExternPattern), null);
                            // A tag that is not found gives null here. The resulting exception
                            // goes to the catch, which marks the item as invalid.
                            tagType = (es.FindTag(enumerator.Current) as ITag).Type.ToString();
                            es.Dispose();
                        }
                        enumerator.Dispose();
                        enumerator = null;
                    } // end foreach

                    // Check the extern tags of the right side against the type found so far
                    foreach (var checkExternPattern in ParseRightTagList)
                    {
                        enumerator = new TagEnumerator(string.Concat("@", checkExternPattern), null);
                        if (enumerator.MoveNext())
                        {
                            if (enumerator.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
                            {
                                error = string.Format(StringTable.ErrorTag);
                                WarningVisibility = Visibility.Visible;
                                break;
                            }
                            var es = new GeneralTagEnumerator(string.Concat("@", checkExternPattern), null);
                            ITag rightExtern = es.FindTag(enumerator.Current) as ITag;
                            es.Dispose();

                            // An empty tagType means no left external tag was found, so the first
                            // right-side type becomes the reference type.
                            if (tagType.Equals(""))
                            {
                                tagType = rightExtern.Type.ToString();
                            }
                            else if (!tagType.Equals(rightExtern.Type.ToString()))
                            {
                                error = string.Format(StringTable.TunItem_DifferentTagType, tagType, rightExtern.Type.ToString());
                                WarningVisibility = Visibility.Visible;
                                // A type mismatch between external tags is reported as a warning
                                // (IsWarning true), not as an error.
                                IsWarning = true;
                                break;
                            }
                        }
                        enumerator.Dispose();
                        enumerator = null;
                    } // end foreach
                }
            }
            catch (Exception)
            {
                HasError = true;
                IsWarning = false;
                WarningVisibility = Visibility.Visible;
                Warning = string.Format(StringTable.ErrorTag);
                return;
            }
            finally
            {
                // The enumerator is set to null after each normal dispose, so it is only disposed
                // here when a loop was left by break or by an exception.
                if (enumerator != null)
                {
                    enumerator.Dispose();
                    enumerator = null;
                }
            }

            // Visibility is only collapsed here. The branches that set an error already made it
            // visible.
            if (string.IsNullOrEmpty(error))
                this.WarningVisibility = Visibility.Collapsed;
            this.Warning = error;
        }

        /// <summary>
        /// Backing field for <see cref="IsWarning"/>.
        /// </summary>
        [DataMember(Name = "IsWarning")]
        private bool isWarning;

        /// <summary>
        /// Get or set a value indicates whether the Tunneling item is a warning constraint. 
        /// </summary>
        /// <remarks>Warning constraints are tunneling constraints with warning items.</remarks>
        public bool IsWarning
        {
            get { return isWarning; }
            set
            {
                if (value != isWarning)
                {
                    isWarning = value;
                    this.OnPropertyChanged("IsWarning");
                }
            }
        }

        /// <summary>
        /// Backing field for <see cref="ForceValidation"/>.
        /// </summary>
        private bool forceValidation;

        /// <summary>
        /// Changes whether the item will be validated
        /// </summary>
        public bool ForceValidation
        {
            get { return forceValidation; }
            set
            {
                if (forceValidation == value) return;
                forceValidation = value;
                OnPropertyChanged("ForceValidation");
            }
        }

        /// <summary>
        /// Backing field for <see cref="WarningVisibility"/>.
        /// </summary>
        [DataMember(Name = "WarningVisibility")]
        private Visibility warningVisibility;

        /// <summary>
        /// Gets or sets the visibility of the warnings
        /// </summary>
        public Visibility WarningVisibility
        {
            get
            {
                return warningVisibility;
            }
            set
            {
                if (warningVisibility != value)
                {
                    warningVisibility = value;
                    this.OnPropertyChanged("WarningVisibility");
                } // End If
            } // End set
        }

        /// <summary>
        /// Backing field for <see cref="Warning"/>.
        /// </summary>
        [DataMember(Name = "Warning")]
        private string warning;

        //Item warnings to be displayed in the tun field tool tips
        /// <summary>
        /// Gets or sets a string indicates the warning message gathered by the item
        /// </summary>
        public string Warning
        {
            get { return warning; }
            set
            {
                if (value != warning)
                {
                    warning = value;
                    this.OnPropertyChanged("Warning");
                }
            }
        }

        /// <summary>
        /// Backing field for <see cref="ErrorLeft"/>.
        /// </summary>
        [DataMember(Name = "ErrorLeft")]
        private string errorLeft;

        //Left Item error to be displayed in the tun field tool tips
        /// <summary>
        /// Gets or sets the error message for the left tag
        /// </summary>
        public string ErrorLeft
        {
            get { return errorLeft; }
            set
            {
                if (value != errorLeft)
                {
                    errorLeft = value;
                    this.OnPropertyChanged("ErrorLeft");
                }
            }
        }

        /// <summary>
        /// Backing field for <see cref="ErrorRight"/>.
        /// </summary>
        [DataMember(Name = "ErrorRight")]
        private string errorRight;

        //Right Item error to be displayed in the tun field tool tips
        /// <summary>
        /// Gets or sets the error message for the right tag
        /// </summary>
        public string ErrorRight
        {
            get { return errorRight; }
            set
            {
                if (value != errorRight)
                {
                    errorRight = value;
                    this.OnPropertyChanged("ErrorRight");
                }
            }
        }

        /// <summary>
        /// Determines whether the given object is a tunneling item with the same tags and direction.
        /// </summary>
        public override bool Equals(object obj)
        {
            TunItem second = obj as TunItem;
            if (second == null)
                return false;
            if (TagLeft != second.TagLeft)
                return false;
            if (TagRight != second.TagRight)
                return false;
            // Only the two tags and the direction are compared. Warnings, errors and row position
            // are ignored.
            if (direction != second.direction)
                return false;
            return (true);
        }

        /// <summary>
        /// Returns the hashcode for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Equals compares tag values, but the hash code is based on object identity, so equal
            // items can have different hashes. Hash-based collections will not treat them as
            // equal.
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets tunnel editor reference for an error or a warning message.
        /// </summary>
        /// <returns></returns>
        public EditorReference GetEditorReference()
        {
            return (new TunnelingEditorReference());
        }

        // Gets a reference to the editor.
        /// <summary>
        /// Gets tunnel editor reference for an error or a warning message.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="length"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public EditorReference GetEditorReference(string info, int length, int line)
        {
            return (new TunnelingEditorReference(info, 0, length, line, true));
        }

        /// <summary>
        /// Overrides the current property and returns the string "TagLeft <direction> TagRight" that represents the tunneling item.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} {1} {2}",
                                 String.IsNullOrEmpty(tagLeft) ? "Empty" : tagLeft,
                                 CopyDirectionValue(direction),
                                 String.IsNullOrEmpty(tagRight) ? "Empty" : tagRight);
        }

        /// <summary>
        /// Contains event handlers that are attached to the PropertyChanged events. Allows several event handlers to be 
        /// called synchronously by the event itself.
        /// </summary>
        private PropertyChangedEventHandler propertyChangedHandler;

        /// <summary>
        /// Adds a new member to the invocation list of the <see cref="PropertyChanged"/> event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                var current = propertyChangedHandler;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(original, value);
                    // Lock-free update: the combined list is published only if no other thread
                    // changed the field since it was read. Otherwise the loop retries with the
                    // newer value.
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, combined, original);
                }
                while (current != original);
                return;
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler original;
                do
                {
                    original = current;
                    PropertyChangedEventHandler reduced = (PropertyChangedEventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, reduced, original);
                }
                while (current != original);
                return;
            }
        }

        /// <summary>
        /// Register a method to the OnPropertyChanged event.
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While the application is being validated, no listeners are attached, so changes
            // raise no events.
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            // A previous registration of the same method is removed first, so the handler is
            // attached only once.
            if (propertyChangedHandler != null)
                this.UnregisterOnPropertyChanged(handler);
            PropertyChanged += handler;
        }

        /// <summary>
        /// Unregister a method to the OnPropertyChanged event.
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChangedHandler != null)
            {
                Delegate[] delegates = propertyChangedHandler.GetInvocationList();
                for (int CountDelegate = 0; CountDelegate < delegates.Length; CountDelegate++)
                {
                    if (delegates[CountDelegate].Method == handler.Method)
                    {
                        // Here the matched entry itself is removed, so entries bound to other
                        // instances of the same method are removed as well.
                        PropertyChanged -= (PropertyChangedEventHandler)delegates[CountDelegate];
                    }
                }
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            // The field is read twice. A handler removed on another thread between the check and
            // the call could lead to a null call.
            if (propertyChangedHandler != null)
                propertyChangedHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Verify the existance of the OnPropertyChanged event in the invocation list.
        /// </summary>
        /// <param name="prospectiveHandler"></param>
        /// <returns></returns>
        public bool IsPropertyChangedRegistered(PropertyChangedEventHandler prospectiveHandler)
        {
            if (propertyChangedHandler != null)
            {
                Delegate[] delegates = propertyChangedHandler.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                {
                    if ((delegates[i] as PropertyChangedEventHandler).Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
                } // End For
            } // End If PropertyChanged != Null
            return false;
        }

        /// <summary>
        /// Contains event handlers that are attached to the PropertyChanging events. Allows several event handlers to be 
        /// called synchronously by the event itself.
        /// </summary>
        private PropertyChangingEventHandler propertyChangingHandler;

        /// <summary>
        /// Adds a new member to the invocation list of the <see cref="PropertyChanging"/> event.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                var current = propertyChangingHandler;
                PropertyChangingEventHandler original;
                do
                {
                    original = current;
                    PropertyChangingEventHandler combined = (PropertyChangingEventHandler)Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange<PropertyChangingEventHandler>(ref propertyChangingHandler, combined, original);
                }
                while (current != original);
            }
            remove
            {
                PropertyChangingEventHandler current = propertyChangingHandler;
                PropertyChangingEventHandler original;
                do
                {
                    original = current;
                    PropertyChangingEventHandler reduced = (PropertyChangingEventHandler)Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange<PropertyChangingEventHandler>(ref propertyChangingHandler, reduced, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// Register a method to the OnPropertyChanging event.
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication)
                return;
            if (propertyChangingHandler != null)
                UnregisterOnPropertyChanging(handler);
            PropertyChanging += handler;
        }

        /// <summary>
        /// Unregister a method to the OnPropertyChanging event.
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChangingHandler != null)
            {
                Delegate[] delegates = propertyChangingHandler.GetInvocationList();
                for (int CountDelegate = 0; CountDelegate < delegates.Length; CountDelegate++)
                {
                    if (delegates[CountDelegate].Method == handler.Method)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)delegates[CountDelegate];
                    }
                }
            }
        }

        /// <summary>
        /// Raises the PropertyChanging event.
        /// </summary>
        private void OnPropertyChanging(string propertyName)
        {
            if (propertyChangingHandler != null)
                propertyChangingHandler(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// Verify the existance of the OnPropertyChanging event in the invocation list.
        /// </summary>
        /// <param name="prospectiveHandler"></param>
        /// <returns></returns>
        public bool IsPropertyChangingRegistered(PropertyChangingEventHandler prospectiveHandler)
        {
            if (propertyChangingHandler != null)
            {
                Delegate[] delegates = propertyChangingHandler.GetInvocationList();
                for (int i = 0; i < delegates.Length; i++)
                    if ((delegates[i] as PropertyChangingEventHandler).Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
            }
            return false;
        }
        //Item Clonation
        /// <summary>
        /// Returns a TunItem cloning all fields.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            TunItem clone = new TunItem();

            // Direction is set first so the setter runs before the tags are copied. The item is
            // still blank at that point, so validation finds nothing to report. The tag setters
            // then set CanValidate to true.
            clone.Direction = this.Direction;
            clone.TagLeft = this.TagLeft;
            clone.TagRight = this.TagRight;
            // Compiled expressions, ItemRow, the error texts, and any handlers are not copied. The
            // clone gets the constructor defaults for these.
            clone.selectedColumn = this.selectedColumn;
            clone.IsWarning = this.IsWarning;
            clone.Warning = this.Warning;
            clone.WarningVisibility = this.WarningVisibility;
            return clone;
        }

        /// <summary>
        /// Turns a value of the enumerate <see cref="TunDirection"/> into a string value.
        /// </summary>
        /// <param name="direction"><see cref="TunDirection"/> to obtain the corresponding direction string.</param>
        /// <returns>Desired string.</returns>
        public static string CopyDirectionValue(TunDirection direction)
        {
            string resultDirection = null;
            switch (direction)
            {
                case TunDirection.FromTo:
                    resultDirection = "->";
                    break;
                case TunDirection.ToFrom:
                    resultDirection = "<-";
                    break;
                case TunDirection.Both:
                    resultDirection = "<->";
                    break;
                default:
                    resultDirection = "";
                    break;
            }
            return (resultDirection);
        }


        /// <summary>
        /// Turns a direction string into a value of the enumerate <see cref="TunDirection"/>.
        /// </summary>
        /// <param name="direction">Direction string to obtain the corresponding <see cref="TunDirection"/>.</param>
        /// <returns>Desired direction.</returns>
        public static TunDirection PasteDirectionValue(string direction)
        {
            // Any text other than the three arrows maps to None, including null and surrounding
            // spaces.
            TunDirection resultDirection = TunDirection.None;
            if (direction == "->") { resultDirection = TunDirection.FromTo; }
            else if (direction == "<-") { resultDirection = TunDirection.ToFrom; }
            else if (direction == "<->") { resultDirection = TunDirection.Both; }
            return (resultDirection);
        }

        /// <summary>
        /// Re-evaluate the constraint after a deserialization process.
        /// </summary>
        /// <param name="context">Context of the process</param>
        [OnDeserialized()]
        protected void Deserialized(StreamingContext context)
        {
            // Members missing from the stream stay null after deserialization, because the
            // constructor is not run. These lines replace null error texts with empty strings.
            if (errorRight == null)
                errorRight = string.Empty;

            if (errorLeft == null)
                errorLeft = string.Empty;

            // A stored warning, even an empty one, is trusted as it is and validation is turned
            // off. Only streams with no warning member are validated again.
            if (warning != null)
                CanValidate = false;
            else
            {
                ValidateTunnellingItem();
                // Handlers are not serialized, so this change notification reaches no listener at
                // this point. The flag is kept for later readers.
                ForceValidation = true;
            }
        }

        //Tun item comparation 
        /// <summary>
        /// Returns the comparation of the actual instance with another tag according their fields.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>An integer.</returns>
        public int CompareTo(object obj)
        {
            TunItem compareItem = obj as TunItem;
            // A non-TunItem argument makes compareItem null, and the next member access throws.
            // Only a null argument returns 1 safely.
            if ((obj == null) || (TagLeft == null && compareItem.TagLeft != null))
                return 1;
            else
                if ((TagLeft != null) && !TagLeft.Equals(compareItem.TagLeft))
                return 1;
            TunDirection aux = this.Direction;
            if (aux.Equals(compareItem.Direction))
            {
                if (TagRight == null)
                {
                    if (compareItem.TagRight != null)
                        return 1;
                    else
                        return 0;
                }
                if (TagRight.Equals(compareItem.TagRight))
                    return 0;
                else
                    return 1;

            } // End If
            return 1;
        }

        /// <summary>
        /// Dispose the tunneling item.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This method is called from Dispose and the finalizer. 
        /// </summary>
        /// <param name="disposing"></param>
        /// <remarks>
        /// If disposing equals true, the method has been called directly or indirectly by a user’s
        /// code. Managed and unmanaged resources can be disposed. 
        /// If disposing equals false, the method has been called by the runtime from inside the finalizer and you should 
        /// not reference other objects. Only unmanaged resources can be disposed.
        /// </remarks>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                // Free managed resources
                errorLeft = null;
                errorRight = null;
                tagLeft = null;
                tagRight = null;
                warning = null;
            }

            // The compiled expressions are not disposed here. Their lifetime stays with whoever
            // created them.
            disposed = true;
        }

        /// <summary>
        /// Generates logical expressions after load from disk.
        /// </summary>
        /// <param name="oFactory"></param>
        /// <param name="docName"></param>
        public void GenerateExpression(LogicalFactory oFactory, string docName)
        {
            // Assigning the current value back runs the setter's equal-value branch: it clears a
            // stale Warning once the CanConfigureDirection handlers accept the direction, and
            // otherwise changes nothing and raises no events.
            Direction = Direction;

            // An expression is created only when it is missing or has no source code. An existing
            // one keeps its own source even if the tag text has changed.
            if (TagExpressionLeft == null || String.IsNullOrEmpty(TagExpressionLeft.SourceCode))
            {
                // Names are built from the document name and the row, for example "Doc_ItemLeft3".
                // With the default ItemRow of -1 this gives "Doc_ItemLeft-1", so rows should be
                // numbered before this call.
                TagExpressionLeft = oFactory.CreateExpr(docName + "_ItemLeft" + ItemRow.ToString(), false);
                TagExpressionLeft.SourceCode = TagLeft;
            }

            if (TagExpressionRight == null || String.IsNullOrEmpty(TagExpressionRight.SourceCode))
            {
                TagExpressionRight = oFactory.CreateExpr(docName + "_ItemRight" + ItemRow.ToString(), false);
                TagExpressionRight.SourceCode = TagRight;
            }
        }

        /// <summary>
        /// Indicates whether the item has already been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Factory of logical expressions shared by the tunneling items.
        /// </summary>
        private static LogicalFactory logicalFactory;

        static TunItem()
        {
            // One factory is created per process and shared by every item.
            logicalFactory = new LogicalFactory();
        }

        public TunItem()
        {
            // Tags start as empty strings, not null, so validation can trim them without a null
            // check.
            tagLeft = "";
            tagRight = "";
            // New items default to Both, the strictest direction, where both sides must be valid
            // tags.
            direction = TunDirection.Both;
            warning = "";
            warningVisibility = Visibility.Collapsed;
            errorLeft = "";
            errorRight = "";
            // -1 marks an item that has no row in the grid yet.
            itemRow = -1;
            canValidate = true;
        }
    }
}
