using AlarmsEditor;

using Editors;

using Kernel.Helpers;
using Kernel.Tag;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using TagsEditor.Controls;
using TagsEditor.DockableWindow;
using TagsEditor.PropertyObjects;
using WPFHelpers.Dialogs;

namespace TagsEditor
{
    using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
    using DialogResult = System.Windows.Forms.DialogResult;

    /// <summary>
    /// Logica di interazione per TView.xaml
    /// </summary>
    public partial class TView : Grid, IView, ISelectable, IDisposable
    {

        #region Modality

        #endregion

        private Button GetButtonByName(object s)
        {
            if (((FrameworkElement)s).Name == "btTag")
                return btTag;
            else if (((FrameworkElement)s).Name == "btAlarm")
                return btAlarm;
            // Any name other than the two buttons falls back to btTag.
            return btTag;
        }

        private void CreateAlarmHistory()
        {
            ADocument document = GetAlarmDocument();
            if (document == null)
                return;

            AlarmHistoryType alarmType = (AlarmHistoryType)document.AlarmType;
            m_oAlarmHistoryProperty = new TPropertyAlarmHistory(alarmType.ToString(), document.DatabaseConnection);

            m_oAlarmHistoryProperty.RegisterOnPropertyChanging(AlarmsHistoryPropertyChanging);

            m_oAlarmHistoryProperty.RegisterOnPropertyChanged(AlarmsHistoryPropertyChanged);
        }

        #region CSV IMPORT / EXPORT

        #endregion
    }
}
