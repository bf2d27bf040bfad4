using Editors;
using Graphics.Mementos;
using Graphics.Objects;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Point = System.Windows.Point;
using Timer = System.Timers.Timer;

namespace Graphics
{
	/// <summary>
	/// Interaction logic for GView.xaml
	/// </summary>
	public partial class GView : Grid, IView, ISelectable
	{
		/// <summary>
		/// Begins the Compound Do (Performed at end of object drag on the canvas)
		/// </summary>
		private void GViewSelectedItems_BeginPropertiesChangedEvent()
		{
			if (m_oUndoRedoHistory != null)
			{
				m_oUndoRedoHistory.BeginCompoundDo();
			}

			if (m_oCommonProperties != null)
			{
				if (m_oCommonProperties.SelectedItems != null)
				{
					if (m_oCommonProperties.SelectedItems.Count > 1)
					{
						// Grouping property changes applies only to multi-selection; with a single
						// item each change is its own undo step.
						m_oCommonProperties.BeginCompoundDo();
					}
				}
			}

			// When a history is set, temp mementos stay kept until the matching End call sets
			// this back to true.
			if (m_oUndoRedoHistory != null)
				m_oUndoRedoHistory.CanCleanTempMemento = false;
		}

		/// <summary>
		/// Ends the Compound Do (Performed at end of object drag on the canvas)
		/// </summary>
		private void GViewSelectedItems_EndPropertiesChangedEvent()
		{
			if (m_oUndoRedoHistory != null)
			{
				m_oUndoRedoHistory.CanCleanTempMemento = true;

				// EndCompoundDo runs only when a compound is open, so an End without a matching
				// Begin adds no empty step.
				if(m_oUndoRedoHistory.IsCompoundindDo)
				{
					m_oUndoRedoHistory.EndCompoundDo();
				}
			}

			if (m_oCommonProperties != null)
			{
				if (m_oCommonProperties.IsCompoundindDo)
				{
					m_oCommonProperties.EndCompoundDo();
				}
				else if (m_oCommonProperties.SelectedItems != null)
				{
					if (m_oCommonProperties.SelectedItems.Count > 1)
					{
						m_oCommonProperties.EndCompoundDo();
					}

				}
			}
		}

		/// <summary>
		/// Begins the Compound Do (Performed at start of each keyboard press)
		/// </summary>
		private void GViewSelectedItems_BeginPropertiesChangedEvent1(bool canStopCompoundDo)
		{
			if (m_oUndoRedoHistory != null)
			{
				m_oUndoRedoHistory.BeginCompoundDo();
			}

			if (m_oCommonProperties != null)
			{
				if (m_oCommonProperties.SelectedItems != null)
				{
					if (m_oCommonProperties.SelectedItems.Count > 1)
					{
						m_oCommonProperties.BeginCompoundDo();
					}
				}
			}

			// Same ordering as the drag case: every keyboard press opens its own compound step,
			// and temp mementos are protected until key release.
			if (m_oUndoRedoHistory != null)
				m_oUndoRedoHistory.CanCleanTempMemento = false;
		}

		/// <summary>
		/// Ends the Compound Do (Performed at each end of keyboard press)
		/// </summary>
		private void GViewSelectedItems_EndPropertiesChangedEvent1(bool canStopCompoundDo)
		{
			if (m_oUndoRedoHistory != null)
			{
				m_oUndoRedoHistory.CanCleanTempMemento = true;
				if (m_oUndoRedoHistory.IsCompoundindDo)
				{
					m_oUndoRedoHistory.EndCompoundDo();
				}
			}

			if (m_oCommonProperties != null)
			{
				if (m_oCommonProperties.IsCompoundindDo)
					m_oCommonProperties.EndCompoundDo();
				else if (m_oCommonProperties.SelectedItems != null)
				{
					if (m_oCommonProperties.SelectedItems.Count > 1)
					{
						m_oCommonProperties.EndCompoundDo();
					}
				}
			}
		}

		public void UpdateMTVTag(List<string> dimChanged)
		{
			foreach (var item in _document.Items)
			{
				if (item is MultiTagViewer)
				{
					foreach (var tag in dimChanged)
					{
						if (!string.IsNullOrEmpty(((MultiTagViewer)item).Config.DataSource))
						{
							// The data source is normalised to one leading '@' by stripping every
							// '@' and prefixing one, so "@@A" and "A" both become "@A".
							Kernel.Tag.GeneralTagEnumerator genTagEnumerator = new Kernel.Tag.GeneralTagEnumerator(@"@" + (((MultiTagViewer)item).Config.DataSource).Replace('@'.ToString(), ""),
					_document.ScreenTags.Dic);
							// Only the first tag the enumerator yields is compared against the
							// changed dimensions.
							if (genTagEnumerator.MoveNext())
							{
								if (genTagEnumerator.Current.MainTag == tag)
								{
									((MultiTagViewer)item).ClearPreview();
									((MultiTagViewer)item).RefreshPreview();
								}
							}
						}
					}
					((MultiTagViewer)item).Config.UpdateFromDataSource();
				}
			}
		}
		public void ClearLastReference() { lastReference = null; }

		private void LanguageHelper_UpdateGraphicsOpenedEvent()
		{
			// Reloads containers so their text follows the new language; false is passed through
			// unchanged.
			if (_document != null)
				_document.LoadAllContainers(false);
		}


		/// <summary>
		/// A flag to determine if Paste operation is by keyboard (CTRL+V)
		/// </summary>
		public bool IsPastingByKeyBoard
		{
			get { return isPastingByKeyboard; }
			set { isPastingByKeyboard = value; }
		}

		#region IDisposable Methods
		public void Dispose()
		{
			// Call the protected Dispose method
			Dispose(true);
			//Take yourself off of the finalization queue to prevent finalization code from executing a second time
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
