/*
 * Keeps a tag property page in step with its underlying tag and with other pages of the same kind.
 * copiaDados copies every editor value from another TPropertyTag. LoadFromTag refills the publish
 * and remote editors from the tag's current settings. ApplyToTag pushes the data exchange settings
 * into the tag and shows any validation message. Both copying and loading turn off change
 * notification while they write editors, so these bulk writes are not reported as user edits.
 */
using Kernel.DataExchange;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Windows;
using Editors.PropertyObjects;
using ConfigSuite.ProjectSettings;

namespace TagsEditor
{
	namespace PropertyObjects
	{

		public partial class TPropertyTag : TProperty, ITagsSettings
		{
			/// <summary>
			/// Hidden from the property grid; returns the tag this page edits.
			/// </summary>
			[System.ComponentModel.Browsable(false)]
			public override object TagObject
			{
				get { return m_Tag; }
			}

			/// <summary>
			/// Hidden from the property grid; the getter always yields null and the setter discards
			/// what it is given.
			/// </summary>
			[System.ComponentModel.Browsable(false)]
			public string LayoutValue
			{
				get { return null; }
				set { }
			}

			/// <summary>
			/// Copy all data from tProp.
			/// </summary>
			/// <param name="tProp">TPropertyTag object to copy data from.</param>
			public override void copiaDados(TProperty tProp)
			{
				// Any source that is not a TPropertyTag leaves this object unchanged.
				if (tProp is TPropertyTag)
				{
					//Temporarely disable notification of property changes.
					m_bNotifyPropertyChanges = false;

					TPropertyTag tPropTag = (TPropertyTag)tProp;

					m_bChanged = tPropTag.m_bChanged;

					m_bRetentiveValue.Value = tPropTag.m_bRetentiveValue.Value;
					m_bIsViewerTag.Value = tPropTag.m_bIsViewerTag.Value;
					m_bValueOnBadQuality.Value = tPropTag.m_bValueOnBadQuality.Value;
					// The data exchange model copies its own state rather than being copied field
					// by field here.
					m_dataExchange.CopyFrom(tPropTag.m_dataExchange);

					m_bPublishEnabled.Value = tPropTag.m_bPublishEnabled.Value;
					m_sNamespacePath.Text = tPropTag.m_sNamespacePath.Text;
					m_pcPublishAccess.SelectedIndex = tPropTag.m_pcPublishAccess.SelectedIndex;
                    m_iPublishIntervalMs.Value = tPropTag.m_iPublishIntervalMs.Value;
					m_bPublishOnChange.Value = tPropTag.m_bPublishOnChange.Value;
                    m_dPublishDeadband.Value = tPropTag.m_dPublishDeadband.Value;
					m_bPublishQuality.Value = tPropTag.m_bPublishQuality.Value;
					m_bPublishTimestamp.Value = tPropTag.m_bPublishTimestamp.Value;
					m_bIsRemoteTag.Value = tPropTag.m_bIsRemoteTag.Value;
					m_sRemoteNamespacePath.Text = tPropTag.m_sRemoteNamespacePath.Text;
					m_sRemoteSourceApplicationName.Text = tPropTag.m_sRemoteSourceApplicationName.Text;
					m_sRemoteSourceAddress.Text = tPropTag.m_sRemoteSourceAddress.Text;
					m_sRemoteConnectionName.Text = tPropTag.m_sRemoteConnectionName.Text;
					m_bRemoteReadOnly.Value = tPropTag.m_bRemoteReadOnly.Value;
					m_bRemoteWriteEnabled.Value = tPropTag.m_bRemoteWriteEnabled.Value;
					m_sRemoteFallbackValue.Text = tPropTag.m_sRemoteFallbackValue.Text;
                    m_iRemoteTimeoutMs.Value = tPropTag.m_iRemoteTimeoutMs.Value;
					m_pcRemoteQualityBehavior.SelectedIndex = tPropTag.m_pcRemoteQualityBehavior.SelectedIndex;

					// The initial value is copied only when both pages use the same editor type,
					// for example two PropBool editors. If they differ, this page keeps its own
					// initial value.
					if (m_InitialValue is PropEdit && tPropTag.m_InitialValue is PropEdit)
						((PropEdit)m_InitialValue).Text = ((PropEdit)tPropTag.m_InitialValue).Text;
					else if (m_InitialValue is PropBool && tPropTag.m_InitialValue is PropBool)
						((PropBool)m_InitialValue).Value = ((PropBool)tPropTag.m_InitialValue).Value;
					else if (m_InitialValue is PropDateTime && tPropTag.m_InitialValue is PropDateTime)
						((PropDateTime)m_InitialValue).Value = ((PropDateTime)tPropTag.m_InitialValue).Value;
					else if (m_InitialValue is ValidatedPropEditInt && tPropTag.m_InitialValue is ValidatedPropEditInt)
						((ValidatedPropEditInt)m_InitialValue).Value = ((ValidatedPropEditInt)tPropTag.m_InitialValue).Value;
					else if (m_InitialValue is ValidatedPropEditDouble && tPropTag.m_InitialValue is ValidatedPropEditDouble)
						((ValidatedPropEditDouble)m_InitialValue).Value = ((ValidatedPropEditDouble)tPropTag.m_InitialValue).Value;

					// Notification is switched back on only after the description, the last field,
					// has been written.
					m_Description.Text = tPropTag.m_Description.Text;

					//Restore notification of property changes.
					m_bNotifyPropertyChanges = true;
				}
			}

			/// <summary>
			/// Returns "string" for a text initial value and "date-time" for a date initial value.
			/// Every other editor type, such as a validated int or double, returns an empty string.
			/// </summary>
			public override string getIndex()
			{
                if (InitialValue is PropEdit) return "string";
                else if (InitialValue is PropDateTime) return "date-time";

                return "";
            }


			/// <summary>
			/// AlarmSettings button has been pressed.
			/// </summary>
			public void AlarmSettings_Click(object sender, RoutedEventArgs e)
			{
				// Records a change under the "AlarmSettings" name.
				SetChanged("AlarmSettings");
			}

			/// <summary>
			/// Get this tag as an editor reference.
			/// </summary>
			public override Kernel.Messages.EditorReference GetEditorReference()
			{
				// A missing tag or a tag without a parent gives an empty parent name instead of
				// throwing.
				string fatherName = ((m_Tag != null) && (m_Tag.GetParent() != null)) ?
                                   m_Tag.GetParent().Name : "";

				string itemName = (m_Tag != null) ? m_Tag.AtomicName : "";

				return new Kernel.Messages.TagEditorReference(fatherName,itemName,false);
			}

			private void LoadFromTag()
			{
				if (m_Tag == null)
					return;

				// Saves the current flag so the finally block restores it, even if an assignment
				// below throws.
				bool notifyPropertyChanges = m_bNotifyPropertyChanges;
				m_bNotifyPropertyChanges = false;

				try
				{
					m_bPublishEnabled.Value = m_Tag.PublishEnabled;
					m_sNamespacePath.Text = m_Tag.NamespacePath;
					// The enum's numeric value is used as the list index, so the list items must
					// follow the enum's order.
					m_pcPublishAccess.SelectedIndex = (int)m_Tag.PublishAccess;
                    m_iPublishIntervalMs.Value = m_Tag.PublishIntervalMs;
					m_bPublishOnChange.Value = m_Tag.PublishOnChange;
                    m_dPublishDeadband.Value = m_Tag.PublishDeadband;
					m_bPublishQuality.Value = m_Tag.PublishQuality;
					m_bPublishTimestamp.Value = m_Tag.PublishTimestamp;
					m_bIsRemoteTag.Value = m_Tag.IsRemoteTag;
					m_sRemoteNamespacePath.Text = m_Tag.RemoteNamespacePath;
					m_sRemoteSourceApplicationName.Text = m_Tag.RemoteSourceApplicationName;
					m_sRemoteSourceAddress.Text = m_Tag.RemoteSourceAddress;
					m_sRemoteConnectionName.Text = m_Tag.RemoteConnectionName;
					m_bRemoteReadOnly.Value = m_Tag.RemoteReadOnly;
					m_bRemoteWriteEnabled.Value = m_Tag.RemoteWriteEnabled;
					m_sRemoteFallbackValue.Text = m_Tag.RemoteFallbackValue;
                    m_iRemoteTimeoutMs.Value = m_Tag.RemoteTimeoutMs;
					m_pcRemoteQualityBehavior.SelectedIndex = (int)m_Tag.RemoteQualityBehavior;
				}
				finally
				{
					m_bNotifyPropertyChanges = notifyPropertyChanges;
				}
			}

			private void ApplyToTag()
			{
				// Nothing is applied without both a tag and a data exchange model.
				if (m_Tag == null || m_dataExchange == null)
					return;

				// Clears any earlier message before a new attempt.
				m_dataExchange.SetValidationMessage("");

				// On failure the message is shown and the editors are not reloaded, so the
				// rejected input stays visible.
				if (!m_dataExchange.TryApplyToTag(out string validationMessage))
				{
					m_dataExchange.SetValidationMessage(validationMessage);
					return;
				}

				m_dataExchange.SetValidationMessage("");
				// On success the editors are refilled from the tag, so they show the values the
				// tag now holds.
				LoadFromTag();
			}

			private static void FillConnectionNames(TagDataExchangeSettingsModel model)
			{
				List<string> connectionNames;
				List<ConfigSuite.ProjectSettings.Classes.DataExchangeConnection> connections;

				if (model == null)
					return;

				// Reads the project-wide list of data exchange connections.
				connections = ProjectSettingsHandler.DataExchangeConnections;

				if (connections != null)
				{
					// "Default" always comes first, even when the project list is null.
					connectionNames = new List<string>()
					{
						"Default"
					};

					// Names are trimmed, and null entries, null names and blank names are dropped.
					// For example, " A ", null and "" give ["Default", "A"].
					connectionNames.AddRange(
						connections
							.Select(x => x?.Name?.Trim())
							.Where(x => !string.IsNullOrWhiteSpace(x)));
				}
				else
					connectionNames = new List<string>()
					{
						"Default"
					};

				model.SetConnectionNames(connectionNames);
			}
		}
	}
}
