/*
 * Builds the language menu, moves its check mark, routes text translation through the language
 * document from LanguageEditor, and builds the window's controls in code. SetLanguageChildren()
 * creates one checkable item per language name, checks the current application language and
 * remembers that item in checkedLanguageItem. Clicking an item passes its text to
 * SVApplications.SetLanguage. CheckLanguageMenuItem moves the check within the first checked
 * top-level item's dropdown and then calls the SetLanguageChildren overload that takes the
 * language. Translate and TranslateSimple share TranslateCore and differ only in logging and the
 * cache flag.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using ZentaDex.Libs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Shapes;
using WPFHelpers.Controls;

namespace Viewer
{

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Methods
        private void CheckLanguageMenuItem(string l)
        {
            // When l already equals CurrentLanguage(), neither the check marks nor the children
            // are updated.
            if (CurrentLanguage() == l)
            {
                return;
            }
            // Entries that are not ToolStripMenuItem yield null through the cast and are skipped;
            // when no entry is checked, only SetLanguageChildren(l) runs.
            ToolStripMenuItem CheckedItem = menuItems.FirstOrDefault(i => (i as ToolStripMenuItem)?.Checked == true) as ToolStripMenuItem;
            if (CheckedItem != null)
            {
                // The old item is unchecked even when no dropdown text matches l, which leaves
                // nothing checked.
                if (checkedLanguageItem != null)
                {
                    checkedLanguageItem.Checked = false;
                }
                foreach (ToolStripMenuItem item in CheckedItem.DropDownItems)
                {
                    // Matching is by exact display text; if several items match, all are checked
                    // and the last one is remembered.
                    if (item.Text == l)
                    {
                        checkedLanguageItem = item;
                        item.Checked = true;
                    }
                }
            }
            SetLanguageChildren(l);
        }
        #endregion

        #region Mediator methods
        /// <summary>
        /// useCache selects the quiet path, and GetTranslation receives its negation. For example,
        /// with the language disabled, TranslateSimple("Open") returns "Open" without logging.
        /// Translate("Open", null, m) logs the target-language warning and also returns "Open".
        /// </summary>
        string TranslateCore(string str, string path, string method, bool useCache)
        {
            var l = LanguageEditor.LanguageEditor.GetLanguageDocument();
            if (l != null)
            {
                if (useCache && !l.IsLanguageEnabled)
                {
                    return str;
                }
                // An empty path falls back to CurrentLanguage(), but only once the language is
                // enabled.
                if (string.IsNullOrEmpty(path))
                {
                    if (!l.IsLanguageEnabled)
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Warn, RuntimeSource.SVLanguageEditor, StringTable.SVApplications_GetTranslation_TargetLanguageEmpty);
                        return str;
                    }
                    path = CurrentLanguage();
                }
                return l.GetTranslation(str, path, method, !useCache);
            }
            // Both calls return the input unchanged when there is no document, but only the
            // non-cached call logs it.
            if (!useCache)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warn, RuntimeSource.SVLanguageEditor, StringTable.SVApplications_GetTranslation_LanguageDocumentNotFound);
            }
            return str;
        }

        string Translate(string str, string path, string method)
        {
            return TranslateCore(str, path, method, false);
        }

        string TranslateSimple(string str)
        {
            return TranslateCore(str, null, null, true);
        }
        #endregion

        /// <summary>
        /// Returns null when there is no document, the language is disabled, there are no language
        /// names, or any exception is thrown.
        /// </summary>
        private ToolStripMenuItem SetLanguageChildren()
        {
            ToolStripMenuItem menu = null;
            try
            {
                var mgr = LanguageEditor.LanguageEditor.GetLanguageDocument();
                if (mgr != null)
                {
                    if (mgr.IsLanguageEnabled)
                    {
                        System.Collections.Generic.List<ToolStripItem> tsm = new System.Collections.Generic.List<ToolStripItem>();
                        foreach (string lang in mgr.LanguagesNames)
                        {
                            ToolStripMenuItem temp = new ToolStripMenuItem(lang);
                            if (mgr.ApplicationLanguage == lang)
                            {
                                temp.Checked = true;
                            }
                            temp.Click += OnLanguageMenuItemClick;
                            tsm.Add(temp);
                        }
                        if (tsm.Count > 0)
                        {
                            ToolStripMenuItem tslang =
                                new ToolStripMenuItem(StringTable.Language)
                                {
                                    Enabled = true
                                };
                            menu = tslang;
                        }
                        foreach (var i in tsm)
                        {
                            // The item checked here is the one whose name equals
                            // ApplicationLanguage.
                            if (((ToolStripMenuItem)i).Checked)
                            {
                                checkedLanguageItem = i as ToolStripMenuItem;
                            }
                            menu.DropDownItems.Add(i);
                        }
                        return menu;
                    }
                    return menu;
                }
                return menu;
            }
            catch { }
            return null;
        }

        void OnLanguageMenuItemClick(object s, EventArgs e)
        {
            ToolStripMenuItem curr = s as ToolStripMenuItem;
            if(curr!=null)
            {
                // The item's display text serves as the language key.
                SVApplications.SetLanguage(curr.Text);
            }
        }

        /// <summary>
        /// Handlers are attached before the controls are added, and the order of the Add calls sets
        /// their top-to-bottom order.
        /// </summary>
        public void InitializeComponent()
        {
            eIsConnected = new Ellipse
            {
                Width = 16,
                Height = 16
            };
            IpTextBox = new PhiTextBox();
            PortTextBox = new PhiTextBox();
            cbForceDownload = new System.Windows.Controls.CheckBox();

            PresetResolutionRadio = new System.Windows.Controls.RadioButton();
            PresetResolutionRadio.Checked += OnPresetResolutionChecked;
            cbResolutions = new System.Windows.Controls.ComboBox();

            CustomResolutionRadio = new System.Windows.Controls.RadioButton();
            CustomResolutionRadio.Checked += OnCustomResolutionChecked;
            txtResolutionWidth = new PhiTextBox();
            Validation.AddErrorHandler(txtResolutionWidth, OnResolutionValidationError);
            txtResolutionHeight = new PhiTextBox();
            Validation.AddErrorHandler(txtResolutionHeight, OnResolutionValidationError);

            System.Windows.Controls.Button actionButton = new System.Windows.Controls.Button();
            actionButton.Click += OnButtonClick;

            btConect = new System.Windows.Controls.Button();
            btConect.Click += OnConnectClick;

            System.Windows.Controls.StackPanel panel = new System.Windows.Controls.StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Vertical
            };
            panel.Children.Add(eIsConnected);
            panel.Children.Add(IpTextBox);
            panel.Children.Add(PortTextBox);
            panel.Children.Add(cbForceDownload);
            panel.Children.Add(PresetResolutionRadio);
            panel.Children.Add(cbResolutions);
            panel.Children.Add(CustomResolutionRadio);
            panel.Children.Add(txtResolutionWidth);
            panel.Children.Add(txtResolutionHeight);
            panel.Children.Add(actionButton);
            panel.Children.Add(btConect);
            Content = panel;
        }
    }
}
