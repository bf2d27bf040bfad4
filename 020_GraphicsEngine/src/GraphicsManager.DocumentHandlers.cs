/*
 * Responds to input and document events for the graphics manager. A mouse-up on an editable text
 * control opens the on-screen keyboard and captures the mouse to that control. Document selection,
 * closing and tag-change callbacks are run on the UI dispatcher at background priority. Any
 * exception in those dispatched bodies is caught and its message reported through Alert.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Controls;
using Editors;
using WPFHelpers;
using System.Windows.Threading;
using Graphics;

namespace GraphicsEngine
{
    public partial class GraphicsManager
    {
        /// <summary>
        /// A read-only TextBox or PhiTextBox returns before the keyboard is started, so it only
        /// appears for editable fields.
        /// </summary>
        async void Command_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if ((sender as TextBox) != null && (sender as TextBox).IsReadOnly == true)
                return;

            if ((sender as PhiTextBox) != null && (sender as PhiTextBox).IsReadOnly == true)
                return;

            // The keyboard starts for every sender not rejected above, including PasswordBox and
            // any other control type.
            StartOnScreenKeyboard();

            if ((sender as TextBox) != null)
            {
                TextBox SelectedTxt = sender as TextBox;

                if (SelectedTxt != null)
                    SelectedTxt.CaptureMouse();
            }

            if ((sender as PasswordBox) != null)
                (sender as PasswordBox).CaptureMouse();

            PhiTextBox Txt = sender as PhiTextBox;
            if (Txt != null)
                Txt.CaptureMouse();
        }

        void gd_OnDocumentSelected(GDocument gd)
        {
            // Dispatcher.Invoke is synchronous, so the raising thread waits until the delegate has
            // run on the UI thread.
            Application.Current.Dispatcher.Invoke(
            DispatcherPriority.Background,
            new ThreadStart(delegate
            {
                try
                {                    
                    GraphicsHelpers.InstrumentationManager.Current.ManualActivity = null;

                    // OnOpenGraphic is called only for a document whose Path is null or empty; a
                    // document with a path gets only the cleared ManualActivity.
                    if (string.IsNullOrEmpty(gd.Path))
                        gd.OnOpenGraphic();
                }
                catch (Exception ex)
                {
                    Alert.InformationFailed(ex.Message);
                }
            }));
        }

        void gd_OnRendererChanged(GDocument gd)
        {
            Application.Current.Dispatcher.Invoke(
            DispatcherPriority.Background,
            new ThreadStart(delegate
            {
            }));
        }

        void gd_OnDocumentClosing(GDocument gd)
        {
            Application.Current.Dispatcher.Invoke(
            DispatcherPriority.Background,
            new ThreadStart(delegate
            {
                try
                {
                    if (gd.Window is IRuntimeView)
                        (gd.Window as IRuntimeView).IsAdornerVisible = false;
                }
                catch (Exception ex)
                {
                    Alert.InformationFailed(ex.Message);
                }
            }));
        }

        void gd_OnDocumentTagChanged(GDocument gd)
        {
            // The 'as' cast gives null for other window types, so the cast itself cannot throw
            // here, outside the try.
            GTabRuntimeView act = gd.Window as GTabRuntimeView;

            Application.Current.Dispatcher.Invoke(
            DispatcherPriority.Background,
            new ThreadStart(delegate
            {
                try
                {
                    // The adorner is hidden before ExecuteTemplatesTagChanged runs.
                    if (gd.Window is IRuntimeView)
                        (gd.Window as IRuntimeView).IsAdornerVisible = false;

                    if (act != null)
                        act.ExecuteTemplatesTagChanged();
                }
                catch (Exception ex)
                {
                    Alert.InformationFailed(ex.Message);
                }
            }));
        }
    }
}
