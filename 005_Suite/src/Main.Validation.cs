using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using Editors;
using Kernel.Helpers;
using Suite.Dialogs;

namespace Suite
{
    /// <summary>
    /// The verification of the project (the ribbon's ValidateApp command, CanExecuteBuild): the Executed handler that
    /// the runner itself calls again after a failure (OnValidateProjectClick, Main.Closures.cs) and the members the
    /// ValidationRunner and its document validators call and no piece held. The run goes on a worker thread while the
    /// ValidateAppDialog shows its progress; closing the dialog cancels it.
    /// </summary>
    public partial class Main
    {
        private CancellationTokenSource validationCancelSource;

        private void OnValidateProjectClick(object sender, RoutedEventArgs e)
        {
            if (Kernel.Logic.LogicalCompiler.ValidatingApplication || Kernel.Logic.LogicalCompiler.CompilingApplication)
                return;

            BuildDockPanel.ClearOutput();
            BuildDockPanel.Show();

            listValidateTokenSource = new List<CancellationTokenSource>();
            validationCancelSource = new CancellationTokenSource();
            Main.ValidateAppDialog = new ValidateAppDialog { Owner = this };
            Main.ValidateAppDialog.RegisterOnDialogClosing(DialogClosing);

            ValidationRunner runner = new ValidationRunner
            {
                Owner = this,
                CancelSource = validationCancelSource,
                Sender = sender,
                WasLanguageEnabled = LanguageHelper.IsLanguageEnabled
            };
            IsSaving = true;
            Kernel.Logic.LogicalCompiler.ValidatingApplication = true;
            threadValidateApp = new Thread(runner.RunValidation);
            threadValidateApp.SetApartmentState(ApartmentState.STA);
            threadValidateApp.IsBackground = true;
            threadValidateApp.Start();
            Main.ValidateAppDialog.Show();
        }

        /// <summary>Closing the dialog during a run cancels it; the runner stops at its next check.</summary>
        private void DialogClosing(object sender, CancelEventArgs e)
        {
            if (validationCancelSource != null)
                validationCancelSource.Cancel();
            if (listValidateTokenSource != null)
            {
                foreach (CancellationTokenSource source in listValidateTokenSource)
                    source.Cancel();
            }
            Main.ValidateAppDialog = null;
            Kernel.Logic.LogicalCompiler.ValidatingApplication = false;
            IsSaving = false;
        }

        private void ThrowIfCancelled(CancellationTokenSource source)
        {
            if (source != null)
                source.Token.ThrowIfCancellationRequested();
        }

        private void OnDocumentValidationStarting(IDocument document)
        {
            ValidateAppDialog dialog = Main.ValidateAppDialog;
            if (dialog == null)
                return;
            dialog.DocumentIndex++;
            dialog.Description = document.FullNameDocument;
        }

        private void OnDocumentValidationFinished(IDocument document)
        {
            ValidateAppDialog dialog = Main.ValidateAppDialog;
            if (dialog != null)
                dialog.ProgressBarIncr = dialog.ProgressBarIncr + 1;
        }
    }
}
