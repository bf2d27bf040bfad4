/*
 * Validates the tag name typed into the picker and, when the tag is unknown, offers to create it.
 * ValidateNameTag first fails at once if OnCanCreateNewTag refuses. It then checks
 * m_validationMessage, which is set elsewhere, for generic, unknown-tag, syntax or member errors;
 * on a match it logs a warning tied to the editor reference and stops. Otherwise it asks the user,
 * opens the NewTag dialog and calls CreateTag, returning true only when both succeed. Each exit
 * after the guard clears IsValidating, which blocks nested calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers;
using WPFHelpers.Dialogs;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Editors.Controls
{
    public partial class TagPicker : UserControl, System.ComponentModel.IDataErrorInfo, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// view and path are used only in the logged MessageData, so the warning can be traced to
        /// its source. The method returns true only on the path where a tag was actually created.
        /// </summary>
        public bool ValidateNameTag(string value, string view, string path)
        {
            EditorReference myDataContext;

            // A call made while a validation is already running returns false without changing any
            // state, and the outer call keeps the flag set.
            if (IsValidating)
                return false;

            IsValidating = true;

            // When a new tag may not be created, the name is cleared instead of kept, so the bound
            // text empties and the field takes focus. Unlike the other failure paths, nothing is
            // logged.
            if (!OnCanCreateNewTag())
            {
                m_hasValidationError = true;
                TPHasError = true;
                m_nameTag = "";

                if (TPNameTag != m_nameTag)
                {
                    TPNameTag = m_nameTag;
                }

                NotifyPropertyChanged("NameTag");
                ptbTagName.Focus();
                IsValidating = false;
                return false;
            }

            //verificar existencia do tag
            if (m_validationMessage.Contains(string.Format(StringTable.TagException_DoNotAcepptGeneric, value))
                || (m_validationMessage.Contains(StringTable.tpErrorTag) && m_rejectUnknownTag)
                || m_validationMessage.Contains(StringTable.tpErrorSintax)
                || m_validationMessage.Contains(StringTable.tpErrorMember))
            {
                // The unknown-tag message blocks only while m_rejectUnknownTag is set. The flag is
                // cleared below after one rejection, so a repeat with the same message skips this
                // branch and reaches the create prompt.
                m_hasValidationError = true;
                TPHasError = true;
                m_nameTag = value;

                // Before logging, the id on the alarm, event or history editor reference is
                // refreshed from the DataContext, so the warning points at the current item. Other
                // reference types are logged unchanged.
                myDataContext = GetEditorReference();

                if (myDataContext is AlarmEditorReference alarmEditorReferenceFromDataContext)
                {
                    if (WPFHelper.GetDataContextAlarmId(DataContext) is Guid idFromWpfHelper)
                    {
                        alarmEditorReferenceFromDataContext.m_sAlarmId = idFromWpfHelper;
                    }
                }
                else if (myDataContext is EventsEditorReference eventsEditorReferenceFromDataContext)
                {
                    if (WPFHelper.GetDataContextEventId(DataContext) is Guid idFromWpfHelper)
                    {
                        eventsEditorReferenceFromDataContext.Id = idFromWpfHelper;
                    }
                }
                else if (myDataContext is HistoryEditorReference historyEditorReferenceFromDataContext)
                {
                    if (WPFHelper.GetDataContextHistoryId(DataContext) is Guid idFromWpfHelper)
                    {
                        historyEditorReferenceFromDataContext.Id = idFromWpfHelper;
                    }
                }

                Logger.Log(MessageSeverity.Warning, new MessageData(m_validationMessage, view, null, path, myDataContext));

                //verificar se o nome da tag tem espaços
                TPNameTag = m_nameTag.Replace(" ", "");

                // The displayed name has just had its spaces removed ("My Tag" becomes "MyTag"),
                // while m_nameTag keeps the original. Raising NameTag and refreshing validation
                // updates the binding and the error display.
                NotifyPropertyChanged("NameTag");
                RefreshValidation();

                if (m_validationMessage.Contains(StringTable.tpErrorTag))
                {
                    m_rejectUnknownTag = false;
                }

                IsValidating = false;
                return false;
            }

            try
            {
                string nameTag = value;

                // Only the base name is offered for creation. For value "@Pump1.Speed[3]", the
                // bracket part is cut to give "@Pump1.Speed", then the member part to give
                // "@Pump1", which is what the question shows.
                if (nameTag.Contains('['))
                {
                    //eliminar conteudo dos brackets
                    nameTag = nameTag.Substring(0, nameTag.IndexOf('['));
                }

                //verifica se existe algum "."
                if (nameTag.Contains('.'))
                {
                    nameTag = nameTag.Substring(0, nameTag.IndexOf('.'));
                }

                if (
                WPFHelpers.Dialogs.CustomMessageBox.Show(
                    WPFHelpers.MockHelper.Mock.MainWindow,
                    string.Format(StringTable.NewTag_Question, nameTag),
                    StringTable.NewTag, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    // After Yes, the pending message is cleared so the old error no longer matches
                    // the checks above on a later call.
                    m_validationMessage = "";
                    ptbTagName.Focus();

                    //verifica se parte com '@' ( se devolve o tag sem o @)
                    if (nameTag.StartsWith("@"))
                    {
                        // The leading '@' is dropped only for the dialog, giving "Pump1" in the
                        // example; CreateTag below still receives the full original value.
                        nameTag = nameTag.Substring(1);
                    }

                    NewTag tagForm = new NewTag(nameTag);

                    // Under unit tests, no owner or centering is set on the dialog.
                    if (ProjectSettingsHandler.IsUnitTest == false)
                    {
                        tagForm.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        tagForm.Owner = MockHelper.Mock.MainWindow;
                    }

                    MockHelper.Mock.notification.genericWindow = tagForm;

                    // The dialog is shown through the shared notification helper, and a null
                    // result counts as not confirmed.
                    var chhoiceIsMade = MockHelper.Mock.notification.GenericShowDialog();

                    // The short-circuit '&&' means CreateTag(value) runs only when the dialog
                    // was confirmed.
                    if (chhoiceIsMade.GetValueOrDefault() && CreateTag(value))
                    {
                        // On success, the full value becomes the accepted name, the error flags
                        // clear and TagValidated subscribers are notified.
                        m_nameTag = value;
                        m_hasValidationError = false;
                        TPHasError = false;

                        if (TPNameTag != m_nameTag)
                        {
                            TPNameTag = m_nameTag;
                        }

                        NotifyPropertyChanged("NameTag");

                        if (TagValidated != null)
                        {
                            TagValidated.Invoke();
                        }

                        IsValidating = false;
                        return true;
                    }

                    // If the dialog was cancelled or CreateTag failed, the name is kept with the
                    // error flags set, and flow falls through to the logging below.
                    m_hasValidationError = true;
                    TPHasError = true;
                    m_nameTag = value;
                }
                else
                {
                    // Declining the question leaves the typed name in place and marks it as an
                    // error.
                    m_hasValidationError = true;
                    TPHasError = true;
                    m_nameTag = value;

                    if (TPNameTag != m_nameTag)
                    {
                        TPNameTag = m_nameTag;
                    }
                }

                // Both failure paths after the question log a tag-exception warning, with the same
                // id refresh as above.
                myDataContext = GetEditorReference();

                if (myDataContext is AlarmEditorReference alarmEditorReferenceFromDataContext)
                {
                    if (WPFHelper.GetDataContextAlarmId(DataContext) is Guid idFromWpfHelper)
                    {
                        alarmEditorReferenceFromDataContext.m_sAlarmId = idFromWpfHelper;
                    }
                }
                else if (myDataContext is EventsEditorReference eventsEditorReferenceFromDataContext)
                {
                    if (WPFHelper.GetDataContextEventId(DataContext) is Guid idFromWpfHelper)
                    {
                        eventsEditorReferenceFromDataContext.Id = idFromWpfHelper;
                    }
                }
                else if (myDataContext is HistoryEditorReference historyEditorReferenceFromDataContext)
                {
                    if (WPFHelper.GetDataContextHistoryId(DataContext) is Guid idFromWpfHelper)
                    {
                        historyEditorReferenceFromDataContext.Id = idFromWpfHelper;
                    }
                }

                Logger.Log(MessageSeverity.Warning, new MessageData(string.Format(StringTable.TagException_Exception, m_nameTag), view, null, path, myDataContext));
                NotifyPropertyChanged("NameTag");
                RefreshValidation();
            }

            catch (Exception)
            {
            }

            // This line is also reached after any exception in the try block, since the empty
            // catch swallows it; the guard is released and false is returned.
            IsValidating = false;
            return false;
        }
    }
}
