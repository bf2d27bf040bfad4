/*
 * Helper types for TView that each hold a few values, so a view method can pass one of their
 * instance methods as a callback or predicate. DisposeContext unhooks the view's property handlers
 * from up to two arguments and disposes them. ReloadClosure refreshes the view when its document
 * file changes on disk. TagMatchers routes tag wrappers to the view's UpdateTagWrapper with the
 * exact or alias lookup tables. The other filters compare tag wrappers or alarm items by name or
 * index, and every type reads its fields only when called, so callers set them first.
 */
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using FileDialog = System.Windows.Forms.FileDialog;
using System;
using System.Linq;
using Kernel.Tag;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using Editors;
using TagsEditor.PropertyObjects;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls;
using TagsList = TagsEditor.Controls.TagsList;

namespace TagsEditor;

public partial class TView : Grid, IView, ISelectable, IDisposable
{
    #region DELEGATES

    public delegate bool CanSaveDataTypeHandler(string datatype);

    public delegate void SelectDocPropertiesHandler();

    #endregion

    /// <summary>
    /// Holds the owning view and the objects to release; only slots 0 and 1 of Arguments are
    /// examined.
    /// </summary>
    private sealed class DisposeContext
    {
        public object[] Arguments;
        public TView Owner;

        /// <summary>
        /// Each of the two slots is handled in turn: a TProperty first loses the view's changed,
        /// changing and update handlers, then an IDisposable is disposed and its slot set to null,
        /// so a second call skips it. A slot that is both runs both branches.
        /// </summary>
        internal void ReleaseProperties()
        {
            Mutex mutex = null;
            var mutexName = string.Empty;
            try
            {
                if (Arguments.Length > 0 && Arguments[0] != null)
                {
                    if (Arguments[0] is TProperty tProperty)
                    {
                        // Only the first slot's string tag supplies the mutex name.
                        if (tProperty.TagObject is Kernel.Tag.ITypeString tString)
                            mutexName = tString.AtomicName;

                        tProperty.UnregisterOnPropertyChanged(Owner.TPropertyChanged);
                        tProperty.UnregisterOnPropertyChanging(Owner.OnTagPropertyChanging);
                        tProperty.UnregisterOnUpdateProperty(Owner.OnPropertyUpdated);
                    }
                    if (Arguments[0] is IDisposable disposable)
                    {
                        bool createdNew = false;
                        // The first slot is disposed while holding this mutex: it is owned at
                        // creation when newly made, otherwise the call waits for it.
                        mutex = new Mutex(true, mutexName, out createdNew);
                        if (!createdNew)
                            mutex.WaitOne();

                        disposable.Dispose();
                        Arguments[0] = null;
                    }
                }
                if (Arguments.Length > 1 && Arguments[1] != null)
                {
                    if (Arguments[1] is TProperty tProperty)
                    {
                        tProperty.UnregisterOnPropertyChanged(Owner.TPropertyChanged);
                        tProperty.UnregisterOnPropertyChanging(Owner.OnTagPropertyChanging);
                        tProperty.UnregisterOnUpdateProperty(Owner.OnPropertyUpdated);
                    }
                    if (Arguments[1] is IDisposable disposable)
                    {
                        disposable.Dispose();
                        Arguments[1] = null;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception ends the release quietly; the finally block still runs and
                // releases the mutex if one was taken.
                return;
            }
            finally
            {
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex.Dispose();
                }
                mutexName = null;
                mutex = null;
            }
        }
    }

    private sealed class ReloadClosure
    {
        public TView View;
        public string FilePath;

        /// <summary>
        ///     Reloads the tag document when the changed file is the view's document and it still exists.
        /// </summary>
        internal void ReloadIfChanged()
        {
            if (View.isDisposed)
                return;

            if (View.Document is null)
                return;

            // String.Equals here is ordinal and case-sensitive, so a path that differs only in
            // letter case is ignored.
            if (View.Document.Path is null || !View.Document.Path.Equals(FilePath))
                return;

            if (!File.Exists(FilePath))
                return;

            // The view decides whether external changes may be applied; if so, the manager is
            // reloaded before the view is refilled from it.
            if (View.CanReloadExternalChanges())
            {
                View.document.ReloadManager();

                View.FillView(View.document.Manager, true);
            }
        }
    }

    private sealed class TagNameFilter
    {
        public string TagPath;

        internal bool MatchesTag(DataWrapper<TagsList.TagWrapper> t)
        {
            // Only the base tag name is compared: for TagPath "Motor 1[2].Speed" the text before
            // '[' is "Motor 1", the text before '.' is still "Motor 1", and with spaces removed
            // and lower-cased it becomes "motor1", which matches a tag named "MOTOR1".
            var baseName = TagPath.Split('[').First().Split('.').First();
            return t.Data.Name.Replace(" ", "").ToLower() == baseName.Replace(" ", "").ToLower();
        }
    }

    /// <summary>
    /// MatchTagExact and MatchTagFallback both pass only the exact table; MatchTagAlias passes the
    /// alias table as well.
    /// </summary>
    private sealed class TagMatchers
    {
        public TView View;
        public Dictionary<string, string> ExactMatches;
        public Dictionary<string, string> AliasMatches;

        internal bool MatchTagExact(TagsList.TagWrapper oWrapper)
        {
            return View.UpdateTagWrapper(oWrapper, ExactMatches, null);
        }

        internal bool MatchTagAlias(TagsList.TagWrapper oWrapper)
        {
            return View.UpdateTagWrapper(oWrapper, ExactMatches, AliasMatches);
        }

        internal bool MatchTagFallback(TagsList.TagWrapper oWrapper)
        {
            return View.UpdateTagWrapper(oWrapper, ExactMatches, null);
        }
    }

    private sealed class IndexWrapperFilter
    {
        public TagsList.TagWrapper Wrapper;

        internal bool MatchesWrapperIndex(IndexTagWrapper oIndexTagWrapper)
        {
            return oIndexTagWrapper.Index == Wrapper.Index;
        }
    }

    private sealed class NameMatchFilter
    {
        public TagsList.TagWrapper Wrapper;

        internal bool MatchesName(DataWrapper<TagsList.TagWrapper> o)
        {
            // Names compare ignoring letter case through ToUpper.
            return o.Data.Name.ToUpper() == Wrapper.Name.ToUpper();
        }
    }

    private sealed class IndexFilter
    {
        public int TargetIndex;

        internal bool MatchesIndex(IndexTagWrapper oIndexTagWrapper)
        {
            return oIndexTagWrapper.Index == TargetIndex;
        }
    }

    private sealed class AlarmTagFilter
    {
        public TagAlarmItem TagAlarm;

        internal bool MatchesAlarmTag(AlarmsEditor.AlarmItem a)
        {
            // Alarm items with no tag never match; otherwise the tag names compare ignoring letter
            // case.
            if (a.Tag == null)
                return false;

            return a.Tag.ToUpper() == TagAlarm.TagName.ToUpper();
        }
    }
}
