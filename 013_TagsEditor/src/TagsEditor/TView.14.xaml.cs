/*
 * These are nested helpers of TView. DisposeContext detaches the view's handlers from up to two
 * argument slots and disposes them. ExternalChangeReloader reloads the document and refills the
 * view when an externally changed path matches the document's path. The remaining classes each
 * hold captured values in public fields and expose predicate methods for matching tags, indexes,
 * names, driver members and alarms. Those fields must be set before a predicate is called.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Threading;
using ConfigSuite;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;

namespace TagsEditor
{
    /// <summary>
    /// Interaction logic for TView.xaml
    /// </summary>
    public partial class TView : Grid, Editors.IView
    {
        /// <summary>
        /// Detaches the given tag properties from the view and disposes them
        /// </summary>
        private sealed partial class DisposeContext
        {
            /// <summary>
            /// Handles slot 0 and then slot 1. Each object is unhooked from Owner's handlers and,
            /// if disposable, disposed and nulled, so a repeated call skips that slot. Any
            /// exception thrown here is swallowed, and the finally block still releases the mutex.
            /// </summary>
            internal void DisposeResources()
            {
                bool createdNew;
                Mutex? mutex = null;
                string? atomicName = string.Empty;
                try
                {
                    try
                    {
                        // Slot 0 is touched only when the array has at least one element and that
                        // element is non-null.
                        if (Arguments.Length != 0 && Arguments[0] != null)
                        {
                            if (Arguments[0] is TProperty property)
                            {
                                // The tag object's AtomicName becomes the mutex name, so slot 0
                                // objects sharing an atomic name are disposed one at a time.
                                if (property.TagObject is ITypeString typeString)
                                    atomicName = typeString.AtomicName;
                                // Removes the three Owner handlers so that a disposed property no
                                // longer calls back into the view.
                                property.UnregisterOnPropertyChanged(Owner.TPropertyChanged);
                                property.UnregisterOnPropertyChanging(Owner.HandlePropertyChanging);
                                property.UnregisterOnUpdateProperty(Owner.OnUpdateProperty);
                            }
                            if (Arguments[0] is IDisposable)
                            {
                                // Initial ownership is granted only when the mutex is newly
                                // created. If a mutex with that name already exists, WaitOne
                                // blocks until this thread owns it, so Dispose always runs under
                                // the lock.
                                mutex = new Mutex(true, atomicName, out createdNew);
                                if (!createdNew)
                                    createdNew = mutex.WaitOne();
                                ((IDisposable)Arguments[0]).Dispose();
                                Arguments[0] = null;
                            }
                        }
                        // Slot 1 gets the same unhooking and disposal but without the mutex, and
                        // its atomic name is not read.
                        if (Arguments.Length > 1 && Arguments[1] != null)
                        {
                            if (Arguments[1] is TProperty property)
                            {
                                property.UnregisterOnPropertyChanged(Owner.TPropertyChanged);
                                property.UnregisterOnPropertyChanging(Owner.HandlePropertyChanging);
                                property.UnregisterOnUpdateProperty(Owner.OnUpdateProperty);
                            }
                            if (Arguments[1] is IDisposable)
                            {
                                ((IDisposable)Arguments[1]).Dispose();
                                Arguments[1] = null;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    // The mutex is non-null only if slot 0 was disposable. It is released before
                    // being disposed.
                    if (mutex != null)
                    {
                        mutex.ReleaseMutex();
                        mutex.Dispose();
                        mutex = null;
                    }
                    atomicName = null;
                }
            }
        }

        /// <summary>
        /// Reloads the document in case of external file changes
        /// </summary>
        private sealed class ExternalChangeReloader
        {
            public TView Owner;
            public string ExternalPath;

            /// <summary>
            /// Returns early if the owner is disposed. Otherwise it acts only when the document and
            /// its path are non-null, the path equals ExternalPath (case-sensitive comparison), and
            /// the file still exists.
            /// </summary>
            internal void ReloadIfChangedExternally()
            {
                if (Owner.isDisposed)
                    return;
                if (Owner.Document != null)
                    if (Owner.Document.Path != null)
                    {
                        if (Owner.Document.Path.Equals(ExternalPath) == true)
                        {
                            if (File.Exists(ExternalPath))
                            {
                                // The message names the document and is logged at HIGH severity
                                // before the reload.
                                MessageData ExternalMessage = new MessageData(String.Format(Internationalization.StringTable.TView_Reload_External, Owner.Document.Name), Owner.Document.Name);
                                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.HIGH, ExternalMessage);
                                Owner.document.ReloadManager();
                                // Refills the view from the freshly reloaded manager so the
                                // displayed tags reflect the new file contents.
                                Owner.FillView(Owner.document.Manager, true);
                            }
                        }
                    }
            }
        }

        private sealed class TagMatchContext
        {
            public string FullTypeName;

            internal bool MatchesTypeName(DataWrapper<TagWrapper> wrapper)
            {
                // Drops spaces and ignores case on both sides, keeping only the text before the
                // first '[' and then before the first '.'. For example, "My Type.Sub[3]" becomes
                // "mytype" and matches a wrapper named "MyType".
                return wrapper.Data.Name.Replace(" ", "").ToLower() == FullTypeName.Split('[', StringSplitOptions.None).First().Split('.', StringSplitOptions.None).First().Replace(" ", "").ToLower();
            }
        }

        private sealed class TagMatchFilter
        {
            public TView Owner;
            public Dictionary<string, string> AliasMap;
            public Dictionary<string, string> ReplacementMap;

            /// <summary>
            /// MatchesTag and MatchesTagByAlias make the same call with no replacement map. Only
            /// MatchesTagWithReplacements passes ReplacementMap. Each returns whatever
            /// UpdateWrapperTags returns.
            /// </summary>
            internal bool MatchesTag(TagWrapper oWrapper)
            {
                return Owner.UpdateWrapperTags(oWrapper, AliasMap, null);
            }

            internal bool MatchesTagWithReplacements(TagWrapper oWrapper)
            {
                return Owner.UpdateWrapperTags(oWrapper, AliasMap, ReplacementMap);
            }

            internal bool MatchesTagByAlias(TagWrapper oWrapper)
            {
                return Owner.UpdateWrapperTags(oWrapper, AliasMap, null);
            }
        }

        private sealed class TagIndexFilter
        {
            public TagWrapper TargetWrapper;

            internal bool HasSameIndex(IndexTagWrapper oIndexTagWrapper)
            {
                // TargetWrapper must be set, or reading its Index fails.
                return oIndexTagWrapper.Index == TargetWrapper.Index;
            }
        }

        private sealed class NameMatcher
        {
            public TagWrapper ReferenceWrapper;

            internal bool MatchesNameIgnoreCase(DataWrapper<TagWrapper> wrapper)
            {
                // Upper-casing both names makes the comparison case-insensitive.
                return wrapper.Data.Name.ToUpper() == ReferenceWrapper.Name.ToUpper();
            }
        }

        private sealed class IndexFilter
        {
            public int TargetIndex;

            internal bool MatchesTargetIndex(IndexTagWrapper oIndexTagWrapper)
            {
                return oIndexTagWrapper.Index == TargetIndex;
            }
        }

        private sealed class DriverItemFilter
        {
            public HashSet<string> ExcludedMembers;

            internal bool IsNotExcluded(DriverStructureItem item)
            {
                // Returns true for items whose Member is absent from ExcludedMembers.
                return !ExcludedMembers.Contains(item.Member);
            }
        }

        private sealed class AlarmRow
        {
            public Controls.TagAlarmItem TargetAlarm;

            internal bool MatchesAlarmTag(AlarmsEditor.AlarmItem alarm)
            {
                // An alarm with no tag never matches. Otherwise the names are compared
                // case-insensitively by upper-casing both.
                if (alarm.Tag == null)
                    return false;
                return alarm.Tag.ToUpper() == TargetAlarm.TagName.ToUpper();
            }
        }
    }
}
