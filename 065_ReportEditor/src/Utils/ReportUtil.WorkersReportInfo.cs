/*
 * Nested helper types write a report to a file and gather grid table data. A state machine runs a
 * ReportWorker on a four-thread STA scheduler and completes its builder when the worker ends. The
 * worker loads a ReportInfo, closes any window it holds through the application dispatcher, then
 * either sends the result to file output or logs that nothing was written. TableLoader runs on the
 * dispatcher and adds each grid's rows to a dictionary shared through DataGridContext. ReportInfo
 * carries the loaded document, window and file name between these steps.
 */
#region

using Editors;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Resources;
using ConfigSuite;
using Kernel;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using OpenHtmlToPdf;
using ReportEditor.Objects;
using ReportEditor.Util;
using Application = System.Windows.Application;
using Binding = System.Windows.Data.Binding;
using Cursors = System.Windows.Input.Cursors;
using FontStyles = System.Windows.FontStyles;
using FontWeights = System.Windows.FontWeights;
using Image = System.Windows.Controls.Image;
using RadioButton = System.Windows.Controls.RadioButton;
using TextBox = System.Windows.Controls.TextBox;

#endregion

namespace ReportEditor.Utils;

public abstract partial class ReportUtil
{
    private sealed class ImageBinding
    {
        public Image Image;

        /// <summary>
        /// Matches on Name alone, so two RImage objects with the same name both match.
        /// </summary>
        internal bool MatchesImageName(RImage r)
        {
            return r.Name == Image.Name;
        }
    }

    private sealed class ImageSelector
    {
        public Image TargetImage;

        internal bool MatchesImageName(RImage r)
        {
            return r.Name == TargetImage.Name;
        }
    }

    private sealed class ReportWorker
    {
        public string Report;
        public string FilePath;

        internal void ProcessReport()
        {
            // Workers holding the same string instance as Report run one after another.
            lock (Report)
            {
                var closer = new WindowCloser();
                closer.LoadedReport = GetReportInfo(Report, FilePath, eReportOutput.File);
                Thread.Sleep(100);

                // GetReportInfo returning no value means nothing was produced, so the attempt is
                // only logged.
                if (!closer.LoadedReport.HasValue)
                {
                    LogReportNotWritten(FilePath);
                    return;
                }

                // Dispatcher.Invoke runs CloseWindow on the application's dispatcher thread and
                // waits for it before output continues.
                if (closer.LoadedReport.Value.window != null)
                    Application.Current.Dispatcher.Invoke(new Action(closer.CloseWindow));

                // Only an empty file name counts as nothing written; a null name is not equal to
                // "" and still reaches ProcessFileOutput.
                if (closer.LoadedReport.Value.fileName != "")
                    ProcessFileOutput(closer.LoadedReport.Value, false);
                else
                    LogReportNotWritten(FilePath);
            }
        }
    }

    private sealed class WindowCloser
    {
        public ReportInfo? LoadedReport;

        internal void CloseWindow()
        {
            // Reads Value without a check, so callers must first confirm LoadedReport has a value
            // and a window, as ProcessReport does.
            LoadedReport.Value.window.Close();
        }
    }

    private sealed class DataGridContext
    {
        public Dictionary<RDataGrid, List<List<object>>> GridTables;
        public Dictionary<string, DatabaseManager> DatabaseManagers;
    }

    private sealed class TableLoader
    {
        public RDataGrid DataGrid;
        public DataGridContext Context;
        public Action UpdateAction;

        internal void DispatchUpdate()
        {
            // The delegate is created on the first call and reused on later calls.
            Application.Current.Dispatcher.Invoke(UpdateAction ??= new Action(LoadTableValues));
        }

        internal void LoadTableValues()
        {
            // Add throws if the same grid is loaded twice into one context. DatabaseManagers is
            // passed by ref, so GetTableValues may replace the shared dictionary.
            Context.GridTables.Add(DataGrid, DataGrid.GetTableValues(ref Context.DatabaseManagers));
        }
    }

    /// <summary>
    /// State is -1 while running, 0 while waiting on the worker task, and -2 once the builder is
    /// completed.
    /// </summary>
    private struct AsyncReportLoader : IAsyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder Builder;
        public string report;
        public string path;
        private StaTaskScheduler staScheduler;
        private TaskAwaiter taskAwaiter;

        void IAsyncStateMachine.MoveNext()
        {
            int state = State;
            try
            {
                TaskAwaiter awaiter;
                // Any state other than 0 starts the work; 0 means MoveNext is resuming after the
                // worker task finished.
                if (state != 0)
                {
                    var worker = new ReportWorker();
                    worker.Report = report;
                    worker.FilePath = path;
                    staScheduler = new StaTaskScheduler(4);
                    awaiter = Task.Factory.StartNew(new Action(worker.ProcessReport), CancellationToken.None, TaskCreationOptions.None, staScheduler).GetAwaiter();
                    // An already completed task falls straight through to GetResult without
                    // suspending.
                    if (!awaiter.IsCompleted)
                    {
                        State = 0;
                        taskAwaiter = awaiter;
                        // Registers this struct's MoveNext as the continuation; the builder keeps
                        // the state machine for the resume.
                        Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                        return;
                    }
                }
                else
                {
                    awaiter = taskAwaiter;
                    taskAwaiter = default;
                    State = -1;
                }

                // GetResult rethrows any exception from the worker, and the catch hands it to the
                // builder so the returned task faults.
                awaiter.GetResult();
                staScheduler.Dispose();
            }
            catch (Exception ex)
            {
                State = -2;
                staScheduler = null;
                Builder.SetException(ex);
                return;
            }

            State = -2;
            staScheduler = null;
            Builder.SetResult();
        }

        [DebuggerHidden]
        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
        {
            Builder.SetStateMachine(stateMachine);
        }
    }

    public struct ReportInfo
    {
        public ReportDocument doc;
        public FlowDocument fd;
        public Window window;
        public Grid visualTreeContainer;
        public Dictionary<int, MyChart> chartIDToMyChart;
        public TablesInfo tablesInfo;
        public string fileName;
        public byte[] fdBytes;
    }
}
