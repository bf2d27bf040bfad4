using System;
using System.Windows;
using System.Windows.Media;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace App.TabControl.Scripting
{
	/// <summary>
	/// Script Wrapper for Tab
	/// </summary>
	// ReSharper disable once UnusedMember.Global
	internal class ScriptTab : ScriptAbstracGObject, ITab
	{
		#region Constructor

		public ScriptTab(GTab a)
			: base(a)
		{
			m_oTab = a;
		}

		#endregion

		#region Public properies
		/// <summary>
		///  get/set the Tab’s FontColor
		/// </summary>
		public string FontColor
		{
			get
			{
				try
				{
					// ConvertToString yields "#AARRGGBB"; dropping the first three characters
					// removes "#" and alpha, e.g. "#FF112233" becomes "#112233".
					var ais = new BrushConverter();
					var colstr = ais.ConvertToString(m_oTab.Component.Dispatcher.Invoke(() => m_oTab.m_oTab.Foreground));

					if (colstr!.Length > 3)
					{
						colstr = "#" + colstr.Substring(3);
					}

					return colstr;
				}
				catch (Exception)
				{
					// Same as the seters here it is returned as null but we never return null
					return "";
				}


			}
			// Runs on the component's dispatcher thread; a string that fails to convert is
			// swallowed and leaves the colour unchanged.
			set
			{
				m_oTab.Component.Dispatcher.Invoke(() =>
				{
					try
					{
						var ais = new BrushConverter();
						var csb = ais.ConvertFromString(value) as SolidColorBrush;
						m_oTab.SetForeground(csb!);
					}
					catch (Exception)
					{
					}
				});
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Set column visibility
		/// </summary>
		/// <param name="columnI"></param>
		/// <param name="visible"></param>
		public void SetVisibility( int columnI, bool visible )
		{
			// Out-of-range indexes, negative or at least the column count, are silently ignored.
			if (columnI < 0 || m_oTab.TabConfig.ColumnsFields.Count <= columnI)
				return; //invalid

			// After a tab changes, the tab control's own visibility is updated too.
			m_oTab.setVisibility(columnI, visible);
			m_oTab.SetTabControlVisibility();

			GTabItem column = m_oTab.TabConfig.ColumnsFields[ columnI ];
			// Only items already driven by a logical expression get it rewritten, to a constant
			// "1" or "0" matching the state the script set.
			if( column.IsVisible.LogicalExpr != null )
				column.IsVisible.Expression = visible ? "1" : "0";
		}

		/// <summary>
		/// Set column enabled state
		/// </summary>
		/// <param name="columnI"></param>
		/// <param name="enabled"></param>
		public void SetIsEnabled( int columnI, bool enabled )
		{
			if (columnI < 0 || m_oTab.TabConfig.ColumnsFields.Count <= columnI)
				return; //invalid
			
			m_oTab.setIsEnabled( columnI, enabled );
			GTabItem column = m_oTab.TabConfig.ColumnsFields[ columnI ];
			// As with visibility, an existing expression becomes a constant so it agrees with the
			// scripted state.
			if( column.IsEnabled.LogicalExpr != null )
				column.IsEnabled.Expression = enabled ? "1" : "0";
		}

		/// <summary>
		/// Set the current selected tab
		/// </summary>
		/// <param name="columnI"></param>
		public void ChangeSelectedIndex( int columnI )
		{
			m_oTab.ChangeSelectedIndex( columnI );
		}

		/// <summary>
		/// Checks whether a tab is visable or not
		/// </summary>
		/// <param name="columnI"></param>
		/// <returns></returns>
		public bool IsTabVisible( int columnI )
		{
			return m_oTab.IsTabItemVisible( columnI );
		}

		#endregion

		#region Private data

		private readonly GTab m_oTab;

		#endregion
	}
}
