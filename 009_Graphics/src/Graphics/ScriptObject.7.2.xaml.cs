using ICSharpCode.AvalonEdit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics
{
    /// <summary>
    /// Logique d'interaction pour ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor
    {
#if false // repeat of GWebScriptObject.ucs.cs
        // Cette méthode est responsable de l'affichage des informations de l'objet dans la vue
        public void DisplayViewObject(GView oView)
        {
            // Vérification si l'objet passé en paramètre est déjà l'objet actuellement affiché
            if (this.selectedObject == oView)
            {
                // Si c'est le cas, nous sortons de la méthode pour éviter de rafraîchir le même affichage
                return;
            }

            // Si l'objet est différent, nous mettons à jour la référence à l'objet actuellement affiché
            this.selectedObject = oView;

            // Leaving object-event mode: remember the selected object tab, detach the focus-loss
            // handler from the object editors and collapse their tabs before the script tabs are
            // set up.
            if (this.tabItemOBJ_MouseUp.Visibility == Visibility.Visible)
            {
                ResetObjectTabs();
            }

            // Script tabs are shown for no view, for a view without a document, or for a
            // non-user-object document. For a user object they are hidden instead, and the current
            // tab is kept in LastGrapTabItem.
            if (oView == null || oView.Document == null || !(oView.Document as GDocument).IsUserObject)
            {
                UpdateScriptTabs();
            }
            else
            {
                CaptureGraphTabState();
            }

            // A null view still comes after the tab update, so the panel is left with empty,
            // unbound tabs instead of stale ones.
            if (oView == null)
            {
                return;
            }

            // Each Tag holds the script element itself, not just its code, so later tab handlers
            // can reach the element bound to that tab.
            textBoxtabItemSCR_OnClose.Text = oView.m_oViewElement.OnClose.Code;
            this.tabItemSCR_OnClose.Tag = oView.m_oViewElement.OnClose;

            textBoxtabItemSCR_OnOpen.Text = oView.m_oViewElement.OnOpen.Code;
            this.tabItemSCR_OnOpen.Tag = oView.m_oViewElement.OnOpen;

            textBoxtabItemSCR_OnWhile.Text = oView.m_oViewElement.OnWhile.Code;
            this.tabItemSCR_OnWhile.Tag = oView.m_oViewElement.OnWhile;

            // Loading a view resets all three borders to the OK resource, so a red border from the
            // previously shown view does not carry over. TryFindResource gives null when the key
            // is missing, which clears the brush.
            this.textBoxtabItemSCR_OnWhile.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
            this.textBoxtabItemSCR_OnWhile.BorderThickness = new Thickness(1);

            this.textBoxtabItemSCR_OnOpen.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
            this.textBoxtabItemSCR_OnOpen.BorderThickness = new Thickness(1);

            this.textBoxtabItemSCR_OnClose.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle");
            this.textBoxtabItemSCR_OnClose.BorderThickness = new Thickness(1);

            // Enregistrer le script Open en tant qu'écouteur pour s'exécuter lorsque la valeur est modifiée
            oView.m_oViewElement.OnOpen.RegisterOnPropertyChanged((sender, args) =>
            {
                // Afficher le texte du script Open dans la zone de texte correspondante
                textBoxtabItemSCR_OnOpen.Text = oView.m_oViewElement.OnOpen.Code;

                // This is cast to SolidColorBrush, while the initial load casts to Brush. A
                // resource of any other brush type would make this handler throw.
                this.textBoxtabItemSCR_OnOpen.BorderBrush = (SolidColorBrush)Application.Current.TryFindResource("ScriptOkStyle");

                // Mettre à jour l'erreur pour déterminer si le contour doit être rouge ou non
                UpdateErrorsDataObjects();
            });

            // Enregistrer le script WHile en tant qu'écouteur pour s'exécuter lorsque la valeur est modifiée
            oView.m_oViewElement.OnWhile.RegisterOnPropertyChanged((sender, args) =>
            {
                // Afficher le texte du script WHile dans la zone de texte correspondante
                textBoxtabItemSCR_OnWhile.Text = oView.m_oViewElement.OnWhile.Code;

                this.textBoxtabItemSCR_OnWhile.BorderBrush = (SolidColorBrush)Application.Current.TryFindResource("ScriptOkStyle");

                // Mettre à jour l'erreur pour déterminer si le contour doit être rouge ou non
                UpdateErrorsDataObjects();
            });

            // Enregistrer le script OnClose en tant qu'écouteur pour s'exécuter lorsque la valeur est modifiée
            oView.m_oViewElement.OnClose.RegisterOnPropertyChanged((sender, args) =>
            {
                // Afficher le texte du script OnClose dans la zone de texte correspondante
                textBoxtabItemSCR_OnClose.Text = oView.m_oViewElement.OnClose.Code;

                this.textBoxtabItemSCR_OnClose.BorderBrush = (SolidColorBrush)Application.Current.TryFindResource("ScriptOkStyle");

                // Mettre à jour l'erreur pour déterminer si le contour doit être rouge ou non
                UpdateErrorsDataObjects();
            });

            // Runs only when the view is not null, after the texts and handlers are in place.
            RefreshTabIcons();
        }
#endif

        /// <summary>
        /// Hides the three view script tabs. Width is set to 0 as well as Collapsed so the tab
        /// strip keeps no room for them. Only the current tab is recorded here, so the selection
        /// can be restored when the script tabs come back.
        /// </summary>
        private void CaptureGraphTabState()
        {
            this.LastGrapTabItem = this.tabControl1.SelectedItem as TabItem;

            // Unsubscribing first means that hidden editors never run the focus-loss handler.
            // UpdateScriptTabs attaches it again.
            this.textBoxtabItemSCR_OnWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemSCR_OnOpen.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemSCR_OnClose.PreviewLostKeyboardFocus -= ValidateOnFocusChange;

            this.tabItemSCR_OnOpen.Visibility = Visibility.Collapsed;
            this.tabItemSCR_OnOpen.Width = 0;
            this.textBoxtabItemSCR_OnOpen.Visibility = Visibility.Collapsed;

            this.tabItemSCR_OnClose.Visibility = Visibility.Collapsed;
            this.tabItemSCR_OnClose.Width = 0;
            this.textBoxtabItemSCR_OnClose.Visibility = Visibility.Collapsed;

            this.textBoxtabItemSCR_OnWhile.Visibility = Visibility.Collapsed;
            this.tabItemSCR_OnWhile.Visibility = Visibility.Collapsed;
            this.tabItemSCR_OnWhile.Width = 0;
        }

#if false // repeat of GWebScriptObject.ucs.cs
        /// <summary>
        /// Collapses the seven object-event tabs and their editors, and records the tab that was
        /// selected in LastObjTabItem.
        /// </summary>
        private void ResetObjectTabs()
        {
            this.LastObjTabItem = this.tabControl1.SelectedItem as TabItem;

            this.textBoxtabItemOBJ_MouseUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseDoubleClick.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseRightDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_MouseRightUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemOBJ_SelectionChanged.PreviewLostKeyboardFocus -= ValidateOnFocusChange;

            this.tabItemOBJ_MouseUp.Visibility = Visibility.Collapsed;
            this.tabItemOBJ_MouseUp.Width = 0;
            this.textBoxtabItemOBJ_MouseUp.Visibility = Visibility.Collapsed;

            this.textBoxtabItemOBJ_MouseDoubleClick.Visibility = Visibility.Collapsed;

            this.tabItemOBJ_MouseDblClick.Visibility = Visibility.Collapsed;
            this.tabItemOBJ_MouseDblClick.Width = 0;

            this.textBoxtabItemOBJ_MouseWhile.Visibility = Visibility.Collapsed;

            this.tabItemOBJ_MouseWhile.Visibility = Visibility.Collapsed;
            this.tabItemOBJ_MouseWhile.Width = 0;

            this.tabItemOBJ_MouseDown.Visibility = Visibility.Collapsed;
            this.tabItemOBJ_MouseDown.Width = 0;
            this.textBoxtabItemOBJ_MouseDown.Visibility = Visibility.Collapsed;

            this.textBoxtabItemOBJ_MouseRightDown.Visibility = Visibility.Collapsed;

            this.tabItemOBJ_MouseRightDown.Visibility = Visibility.Collapsed;
            this.tabItemOBJ_MouseRightDown.Width = 0;

            this.textBoxtabItemOBJ_MouseRightUp.Visibility = Visibility.Collapsed;

            this.tabItemOBJ_MouseRightUp.Visibility = Visibility.Collapsed;
            this.tabItemOBJ_MouseRightUp.Width = 0;

            this.textBoxtabItemOBJ_SelectionChanged.Visibility = Visibility.Collapsed;

            this.tabItemOBJ_SelectionChanged.Visibility = Visibility.Collapsed;
            this.tabItemOBJ_SelectionChanged.Width = 0;
        }
#endif

        /// <summary>
        /// Shows the view script tabs again. A Width of NaN returns them to automatic width,
        /// undoing the 0 set by CaptureGraphTabState.
        /// </summary>
        private void UpdateScriptTabs()
        {
            // The flag is turned off and back on right away, so nothing between the two
            // assignments runs with it off.
            this.CanFireSelectionChanged = false;
            this.CanFireSelectionChanged = true;

            this.tabItemSCR_OnOpen.Visibility = Visibility.Visible;
            this.tabItemSCR_OnOpen.Width = double.NaN;
            this.textBoxtabItemSCR_OnOpen.Visibility = Visibility.Visible;

            this.tabItemSCR_OnClose.Visibility = Visibility.Visible;
            this.tabItemSCR_OnClose.Width = double.NaN;
            this.textBoxtabItemSCR_OnClose.Visibility = Visibility.Visible;

            this.tabItemSCR_OnWhile.Visibility = Visibility.Visible;
            this.tabItemSCR_OnWhile.Width = double.NaN;
            this.textBoxtabItemSCR_OnWhile.Visibility = Visibility.Visible;

            // If no editor is selected, or one of the three script editors is, the event line is
            // refreshed for it. Otherwise the tab saved by CaptureGraphTabState is selected again.
            // That tab may be null if it was never captured.
            if (this.SelectedTextEditor == null || this.SelectedTextEditor == textBoxtabItemSCR_OnOpen || this.SelectedTextEditor == textBoxtabItemSCR_OnClose || this.SelectedTextEditor == textBoxtabItemSCR_OnWhile)
            {
                UpdateEventLine(this.SelectedTextEditor, true);
            }
            else
            {
                this.tabControl1.SelectedItem = this.LastGrapTabItem;
            }

            // Removing a handler that is not attached does nothing, but adding one twice runs it
            // twice, so each handler is removed before it is added again.
            this.textBoxtabItemSCR_OnWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemSCR_OnOpen.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemSCR_OnClose.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
            this.textBoxtabItemSCR_OnWhile.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            this.textBoxtabItemSCR_OnOpen.PreviewLostKeyboardFocus += ValidateOnFocusChange;
            this.textBoxtabItemSCR_OnClose.PreviewLostKeyboardFocus += ValidateOnFocusChange;
        }
    }
}
