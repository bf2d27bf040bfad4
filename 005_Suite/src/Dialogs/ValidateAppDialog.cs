using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using Editors;

namespace Suite.Dialogs
{
    /// <summary>
    /// The progress window of the project's verification (Main's ValidationRunner, Main.Closures.cs), written from its calls:
    /// the runner waits for CanAddDocuments, fills the lists of documents to verify, moves the progress on from its
    /// worker thread and hands the closing messages to SetFinishMessages. Closing the window cancels the run
    /// (the handler registered with RegisterOnDialogClosing).
    /// </summary>
    public class ValidateAppDialog : Window
    {
        private readonly TextBlock description = new TextBlock { Margin = new Thickness(8), TextWrapping = TextWrapping.Wrap };
        private readonly ProgressBar progress = new ProgressBar { Height = 18, Margin = new Thickness(8, 0, 8, 8) };
        private readonly ListBox messages = new ListBox { Margin = new Thickness(8, 0, 8, 8), Height = 120, Visibility = Visibility.Collapsed };
        private double progressBarIncr;
        private string descriptionText;

        public ValidateAppDialog()
        {
            Title = StringTable.ValidateApp_Caption;
            Width = 480;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            StackPanel panel = new StackPanel();
            panel.Children.Add(description);
            panel.Children.Add(progress);
            panel.Children.Add(messages);
            Content = panel;
            FuncLibDocumentsToVerify = new List<IDocument>();
            DocumentsToVerify = new List<IDocument>();
            ListOutputMessage = new List<string>();
            Loaded += (s, e) => CanAddDocuments = true;
        }

        /// <summary>Set once the window is shown: the runner adds its documents from then on.</summary>
        public bool CanAddDocuments { get; private set; }

        public List<IDocument> FuncLibDocumentsToVerify { get; private set; }

        public List<IDocument> DocumentsToVerify { get; private set; }

        /// <summary>The position of the document being verified.</summary>
        public int DocumentIndex { get; set; }

        /// <summary>The messages shown when the run ends, and the lines that close them.</summary>
        public List<string> ListOutputMessage { get; private set; }

        public string SuccessMsgExec_Output { get; set; }

        public string FinalMsgExec_Output { get; set; }

        /// <summary>The documents done; the bar runs to all the documents to verify and one step to finish.</summary>
        public double ProgressBarIncr
        {
            get { return progressBarIncr; }
            set
            {
                progressBarIncr = value;
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    progress.Maximum = FuncLibDocumentsToVerify.Count + DocumentsToVerify.Count + 1;
                    progress.Value = progressBarIncr;
                }));
            }
        }

        public string Description
        {
            get { return descriptionText; }
            set
            {
                descriptionText = value;
                Dispatcher.BeginInvoke(new System.Action(() => description.Text = descriptionText));
            }
        }

        public void RegisterOnDialogClosing(CancelEventHandler handler)
        {
            Closing += handler;
        }

        public void UnregisterOnDialogClosing(CancelEventHandler handler)
        {
            Closing -= handler;
        }

        /// <summary>Shows the run's messages, then the success and final lines, with the bar full.</summary>
        public void SetFinishMessages(List<string> output, string success, string final)
        {
            messages.Items.Clear();
            foreach (string line in output)
                messages.Items.Add(line);
            if (!string.IsNullOrEmpty(success))
                messages.Items.Add(success);
            if (!string.IsNullOrEmpty(final))
                messages.Items.Add(final);
            messages.Visibility = messages.Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            progress.Value = progress.Maximum;
        }
    }
}
