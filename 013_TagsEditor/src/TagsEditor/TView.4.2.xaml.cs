using Editors;
using ConfigSuite;
using Kernel;
using Kernel.Helpers;
using Memento;
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using WPFHelpers.DataVirtualization;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using System.Windows.Media.Effects;
using ConfigSuite.ProjectSettings;
using System.Diagnostics;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;

namespace TagsEditor
{
	public partial class TView : Grid, IView
	{
		#region ===================================================== Private member functions

		/// <summary>
		/// Builds one tab-separated row of 7 columns. The pasted cells fill columns nOffset onward,
		/// and the selected tag's values fill the columns on either side. For example, nOffset 2
		/// with "a\tb" gives Name, Type, a, b, Size2, Size3, Dynamic.
		/// </summary>
		private string FormatTagRow(int nOffset, string strData, TagWrapper List_Selected)
		{
			StringBuilder sb = new StringBuilder();

			// A null tag or empty data yields an empty string, not a row.
			if ((List_Selected == null) || string.IsNullOrEmpty(strData))
			{
				return sb.ToString();
			}

			string[] _lines = strData.Split('\t');

			for (int i = 0; i < nOffset; ++i)
			{
				switch (i)
				{
					case 0: sb.Append(List_Selected.Name); break;
					case 1: sb.Append(List_Selected.Type); break;
					case 2: sb.Append(List_Selected.Dimension); break;
					case 3: sb.Append(List_Selected.Size1); break;
					case 4: sb.Append(List_Selected.Size2); break;
					case 5: sb.Append(List_Selected.Size3); break;
					case 6: sb.Append(List_Selected.Dynamic); break;
					default: break;
				}
				sb.Append('\t');
			}

			// If nOffset plus the cell count exceeds 7, every pasted cell is still appended, so
			// the row can have more than 7 columns.
			for (int i = nOffset; i < nOffset + _lines.Length; ++i)
			{
				sb.Append(_lines[i - nOffset]);
				sb.Append('\t');
			}

			for (int i = nOffset + _lines.Length; i < 7; ++i)
			{
				switch (i)
				{
					case 0: sb.Append(List_Selected.Name); break;
					case 1: sb.Append(List_Selected.Type); break;
					case 2: sb.Append(List_Selected.Dimension); break;
					case 3: sb.Append(List_Selected.Size1); break;
					case 4: sb.Append(List_Selected.Size2); break;
					case 5: sb.Append(List_Selected.Size3); break;
					case 6: sb.Append(List_Selected.Dynamic); break;
					default: break;
				}

				// No tab follows the last column, but the loops above always end with a tab. A
				// paste that reaches column 7 therefore leaves a trailing tab.
				if (i < 6)
				{
					sb.Append('\t');
				}
			}

			return sb.ToString();
		}

		#endregion

		#region ===================================================== Public member functions
		#endregion
	}
}
