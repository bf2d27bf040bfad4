using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Memento;
using Newtonsoft.Json;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using Timer = System.Timers.Timer;

namespace Graphics.Objects;

public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
{
    #region [ Functions ]

#if false // repeat of MultiTagViewer.18.cs
    /// <summary>
    /// Gets a set of "ITagProperty" that contains the information related with the array of strings
    /// </summary>
    /// <param name="dict">Dictionary to search for the key</param>
    /// <param name="ss">Keys to search in the dictionary</param>
    /// <returns>Dictionary values for specific keys</returns>
    private ITagProperty[] ResolveTags(Dictionary<TagKey, ITagProperty> dict, string[] ss)
    {
        // The result is index-aligned with ss: slot i belongs to ss[i], and a name with no entry
        // in dict leaves a null in its slot instead of shifting later results.
        ITagProperty[] ret = new ITagProperty[ss.Length];

        int n = 0;
        foreach (string s in ss)
        {
            TagKey key = new(s);
            if (dict.ContainsKey(key))
            {
                ret[n] = dict[key];
            }
            n++;
        }

        return ret;
    }

    /// <summary>
    /// Gets the associated ITypeString instance of the given tag identifier within the system
    /// </summary>
    /// <param name="t">Input string to process</param>
    /// <param name="val">Tag value</param>
    /// <param name="ts">Output value containing the ITypeString instance of the given tag identifier within the system</param>
    private void ResolveTagValue(string t, ref object val, ref ITypeString ts)
    {
        if (!string.IsNullOrEmpty(t))
        {
            try
            {
                // Tag expressions are resolved with a leading '@', so one is added when missing; a
                // name that already has it is passed through unchanged.
                string tag = t.StartsWith("@") ? t : "@" + t;
                GeneralTagEnumerator en = new(tag, ParentDocument.ScreenTags.Dic);

                // Only the first enumerated tag is used, and only when it parsed with no error;
                // otherwise val and ts keep their incoming values.
                if (en.MoveNext() && en.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                {
                    val = TagManager.TagsMap[en.Current.MainTag.ToUpper()];
                    ts = en.FindTag(en.Current);
                }
                en.Dispose();
                en = null;
            }
            catch (Exception) { }

            // Falls back to resolving the trimmed name as a reference when the enumerator gave no
            // value or no type, including when it threw.
            if (val == null || ts == null)
            {
                try
                {
                    ts = ResolveTagReference(t.Trim(), ref val);
                }
                catch (Exception) { }
            }
        }

        // Runs even when t is null or empty, so ts may still be the caller's value or null here.
        bool found = false;
        WalkTags(ts, ts, ref found);
        // Cleared to null whenever the resolved type is not a DynamicVector.
        dynamicVector = ts as Kernel.Tag.DynamicVector;
    }
#endif

    /// <summary>
    /// Event handling for the object selection
    /// </summary>
    /// <param name="sender">Object that launch the event</param>
    /// <param name="e">Event arguments</param>
    private void OnCellMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Clicks are ignored until the object is subscribed.
        if (!IsSubscribed)
        {
            return;
        }
        DataGridCell cell = WPFHelper.GetVisualParent<DataGridCell>(e.OriginalSource as Visual);
        if (cell == null)
        {
            return;
        }
        ContentPresenter ctrl = cell.Content as ContentPresenter;
        if (ctrl == null)
        {
            return;
        }
        if (ctrl.Content is MultiTagViewerRow row)
        {
            // rows is locked because ClearPreview detaches and clears it under the same lock.
            lock (rows)
            {
                // IndexOf gives -1 when the row is no longer in rows, which clears the selection.
                dataGrid.SelectedIndex = rows.IndexOf(row);
            }
        }
    }

    #endregion
    #region [ Public Methods ]
#if false // repeat of MultiTagViewer.18.cs
    /// <summary>
    /// Clears the grid columns and resources and detaches the row items
    /// </summary>
    public void ClearPreview()
    {
        try
        {
            // Nothing is cleared while the application is being validated or compiled.
            if (LogicalCompiler.ValidatingApplication || LogicalCompiler.CompilingApplication)
            {
                return;
            }

            // BeginInit/EndInit bracket the column, resource and row changes as one batch.
            dataGrid.BeginInit();
            dataGrid.Columns.Clear();
            dataGrid.Resources.Clear();
            if (rows != null)
            {
                lock (rows)
                {
                    int count = rows.Count;
                    for (int j = 0; j < count; j++)
                    {
                        MultiTagViewerRow row = rows[j];
                        row.Reset();
                        // Every item's handlers are unregistered before the rows are cleared, so
                        // detached items no longer call back into this object.
                        while (row.MoveNext())
                        {
                            KeyValuePair<Guid, MultiTagViewerRowItemWrapper> kvp = row.Current;
                            kvp.Value.UnregisterOnPropertyChanged(OnSourcePropertyChanged);
                            kvp.Value.UnregisterOnGetGridCellEvent(GetWrapperCell);
                            kvp.Value.UnregisterOnUpdateTextBoxEvent(HandleUpdateTextBox);
                            kvp.Value.unhookOnPropertyChanged();
                        }
                    }
                    rows.UnhookAndClear();
                }
            }
            dataGrid.EndInit();
        }
        catch (Exception e)
        {
            // Failures are logged only at runtime; elsewhere they are swallowed.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.error, RuntimeSource.DATASERVICE, e);
            }
        }
    }
#endif
    #endregion
}
