/*
 * Measures how a dialog's visible content fills its root element and the screen work area, and
 * turns that into a pass or fail measurement with readable notes. It also keeps the summary and
 * selected-case text in step with the case list. MeasureDialog walks the dialog's visual tree, and
 * the Update methods format case data into properties. OnPropertyChanged raises change
 * notifications, and CloseDialogWindow closes and clears the hostWindow field.
 */
using ServiceCommonTypes;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Suite.Diagnostics
{
    public partial class DialogStyleSmokeWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// An owner already set on the dialog is kept; otherwise this window's owner, or this
        /// window, is used. Only a Manual startup location is replaced with CenterOwner, so other
        /// explicit choices stay.
        /// </summary>
        private void ConfigureOwner(Window window)
        {
            if (window.Owner == null)
                window.Owner = Owner ?? this;

            if (window.WindowStartupLocation == WindowStartupLocation.Manual)
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            window.ShowInTaskbar = false;
        }

        private static DialogStyleMeasurement MeasureDialog(Window dialog)
        {
            if (!(dialog.Content is FrameworkElement content))
                return new DialogStyleMeasurement(dialog.ActualWidth, dialog.ActualHeight, 0, 0, false, false, false,
                    "Dialog has no measurable root.");

            // Clamping each side to at least 1 keeps the later occupancy division from using a
            // zero area when the content has not been laid out yet.
            var dialogBounds = new Rect(0, 0, Math.Max(content.ActualWidth, 1), Math.Max(content.ActualHeight, 1));
            var visibleBounds = Rect.Empty;
            var visibleElements = 0;
            var clipping = false;

            foreach (var element in EnumerateVisualTree(content))
            {
                // Hidden or sub-pixel elements are skipped, so they add nothing to the element
                // count, the union or the clipping check.
                if (!element.IsVisible || element.ActualWidth < 1 || element.ActualHeight < 1)
                    continue;

                Rect bounds;
                // If the transform to the content root cannot be computed, only that element is
                // dropped and the rest of the tree is still measured.
                try
                {
                    bounds = element.TransformToAncestor(content).TransformBounds(new Rect(0, 0, element.ActualWidth, element.ActualHeight));
                }
                catch
                {
                    continue;
                }

                visibleElements++;
                visibleBounds = visibleBounds.IsEmpty ? bounds : Rect.Union(visibleBounds, bounds);

                // The 2-pixel tolerance stops rounding at the edges from being reported as
                // clipping.
                if (bounds.Top < -2 || bounds.Left < -2 || bounds.Right > dialogBounds.Right + 2 || bounds.Bottom > dialogBounds.Bottom + 2)
                    clipping = true;
            }

            // For example, a visible union of 200x100 inside 400x250 content gives 20000 / 100000
            // = 0.2, which P0 formats as 20 percent.
            var occupancy = !visibleBounds.IsEmpty && dialogBounds.Width > 0 && dialogBounds.Height > 0
                ? visibleBounds.Width * visibleBounds.Height / (dialogBounds.Width * dialogBounds.Height)
                : 0;
            var workArea = SystemParameters.WorkArea;
            var overflow = dialog.ActualWidth > workArea.Width - 24 ||
                           dialog.ActualHeight > workArea.Height - 24;
            // Occupancy is only judged as too sparse once at least 5 elements are visible, so a
            // dialog with 6 elements at occupancy 0.2 fails.
            var sparse = visibleElements >= 5 && occupancy < 0.4;
            // The overflow note takes priority, so "too much empty space" appears only when the
            // dialog fits the work area.
            var notes = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "size {0:0}x{1:0}, occupancy {2:P0}, visible elements {3}{4}{5}",
                dialog.ActualWidth,
                dialog.ActualHeight,
                occupancy,
                visibleElements,
                clipping ? ", clipping detected" : string.Empty,
                overflow ? ", exceeds work area" : sparse ? ", too much empty space" : string.Empty);

            return new DialogStyleMeasurement(dialog.ActualWidth, dialog.ActualHeight, occupancy, visibleElements,
                clipping, overflow, !overflow && !clipping && !sparse, notes);
        }

        private void UpdateSummary()
        {
            var total = Cases.Count;
            var passed = Cases.Count(c => c.Status == "passed");
            var failed = Cases.Count(c => c.Status == "failed");
            var skipped = Cases.Count(c => c.Status == "skipped");
            // Running cases count as pending.
            var pending = Cases.Count(c => c.Status == "pending" || c.Status == "running");
            Summary = $"{total} cases | passed {passed} | failed {failed} | skipped {skipped} | pending {pending}";
        }

        private void UpdateSelectedMetrics()
        {
            if (SelectedCase == null)
            {
                SelectedMetrics = "No case selected.";
                SelectedDetails = string.Empty;
                return;
            }

            SelectedDetails = SelectedCase.Notes;
            SelectedMetrics = string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                "Status: {0}\nWidth: {1:0}\nHeight: {2:0}\nOccupancy: {3:P0}\nVisible elements: {4}\nClipping: {5}\nOverflow: {6}",
                SelectedCase.Status,
                SelectedCase.LastWidth,
                SelectedCase.LastHeight,
                SelectedCase.Occupancy,
                SelectedCase.VisibleElements,
                SelectedCase.HasClipping ? "yes" : "no",
                SelectedCase.HasOverflow ? "yes" : "no");
        }

        /// <summary>
        /// Follows InnerException to the deepest exception and returns its message.
        /// </summary>
        private static string GetInnermostMessage(Exception exception)
        {
            while (exception.InnerException != null)
                exception = exception.InnerException;
            return exception.Message;
        }

        private void CloseDialogWindow()
        {
            if (hostWindow == null)
                return;

            // Errors from Close are ignored, and finally clears the field in every case, so a
            // second call returns early.
            try
            {
                hostWindow.Close();
            }
            catch
            {
            }
            finally
            {
                hostWindow = null;
            }
        }

        private void OnPropertyChanged(string name)
        {
            // With no handler attached, nothing is raised.
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
