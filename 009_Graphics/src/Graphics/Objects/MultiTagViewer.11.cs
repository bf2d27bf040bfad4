using ConfigSuite.AttributeHelper;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
	public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
	{
		#region ---------Attributes---------------------
		public override string HTMLLanguageCode
		{
			get
			{
				string name;
				string code;
				name = Name.Text;
				code = string.Empty;
				// When languages are disabled, the result is an empty string.
				if (LanguageHelper.IsLanguageEnabled)
				{
					foreach (MultiTagViewerItem multiTagViewerItem in Config.ColumnsFields)
					{
						// The id joins the object name and the column's InternalPath, so two
						// columns with the same InternalPath would target the same element.
						string propObjName = "th_" + Name.Text + "_" + multiTagViewerItem.InternalPath;
						code += "\t\t\t\tdocument.getElementById('" + propObjName + "').textContent = " + LanguageHelper.GetHtmlLanguegeValue(multiTagViewerItem.Header, true);
					}
					if (!String.IsNullOrEmpty(Tooltip.Expression))
					{
						// LogicalExpr is built on demand here; otherwise the HasTagExpression
						// check below would dereference null.
						if (Tooltip.LogicalExpr == null)
						{
							Tooltip.UpdateLanguageExpression(Tooltip.Expression);
						}
						// When the tooltip references a tag, the header assignments are returned
						// without a tooltip line.
						if (Tooltip.LogicalExpr.HasTagExpression)
						{
							return code;
						}
						code += "\t\t\t\tdocument.getElementById('div" + name + "').title = " + LanguageHelper.GetHtmlLanguegeValue(Tooltip.Expression, true);
					}
				}
				return code;
			}
		}

		#endregion

		#region -------------Private Methods-------------
		/// <summary>
		/// Initialize the object values.
		/// </summary>
		private void ResetStyles()
		{
			try
			{
				// A disposed object keeps its current look.
				if (disposed)
					return;
				lineStyle.SelectedBrush = System.Windows.Media.Brushes.White;
				lineStyle.ShowImage = Visibility.Collapsed;
				selectedLineStyle.SelectedBrush = System.Windows.SystemColors.HighlightBrush;
				selectedLineStyle.ShowImage = Visibility.Collapsed;
				alternatedLineStyle.SelectedBrush = System.Windows.Media.Brushes.Beige;
				alternatedLineStyle.ShowImage = Visibility.Collapsed;
				background.SelectedBrush = new SolidColorBrush(Color.FromRgb(240, 240, 240));
				headerBackground.SelectedBrush = System.Windows.Media.Brushes.GhostWhite;
				headerForeground.SelectedBrush = System.Windows.Media.Brushes.Black;
				headerForeground.ShowImage = Visibility.Collapsed;
				borderColor.SelectedBrush = System.Windows.Media.Brushes.Gray;
				borderColor.ShowImage = Visibility.Collapsed;

				selectedGridIndex.PropertyName = "Selected Grid Index";
				selectedArrayIndex.PropertyName = "Selected Array Index";
				// Show Header
				showHeader.Value = true;
				// Row height
				rowHeight.Value = 25.0;
				// Space between cells
				spaceBetweenCells.Value = 0.0;
				// Esign
				esign.HasEsign = false;
			}
			catch (Exception ex)
			{
				// Failures are swallowed and logged only at runtime.
				if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
					RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.LOG, ex);
			}
		}
#if false // repeat of MultiTagViewer.11.2.cs
		/// <summary>
		/// Resizes the WIDTH and HEIGHT of the tag.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public void Resize(int width, int height)
		{
			// Changes the width
			Size._Width = width;
			// Size and the grid are updated together so they stay in step.
			dataGrid.Width = width;
			// Changes the height
			Size._Height = height;
			dataGrid.Height = height;
		}
#endif
		#endregion

		#region Configuration Parameters

#if false // repeat of MultiTagViewer.11.2.cs
        [AttributeCategory("Category_Configuration")]
        [Browsable(false)]
        [AttributeTooltip("PropertyGrid_Config_SelectedGridIndex")]
        [OrderCategory(CategoryIndex.CONFIGURATION_PARAMETERS)]
        [AttributeDescription("Description_SelectedGridIndex")]
        public GExpr SelectedGridIndex
		{
			get { return selectedGridIndex; }
            set { selectedGridIndex = value; }
        }

        [AttributeCategory("Category_Configuration")]
        [AttributeTooltip("PropertyGrid_Config_SelectedIndex")]
        [OrderCategory((short)3)]
        [AttributeDescription("Description_SelectedArrayIndex")]
        [AttributeDisplayName("DisplayName_SelectedIndex")]
        public GExpr SelectedIndex
		{
			get { return selectedArrayIndex; }
			set
			{
                selectedArrayIndex = value;
            }
        }
#endif
        #endregion


#if false // repeat of MultiTagViewer.11.2.cs
        /// <summary>
        /// Gets the HTML parameters from the current configuration.
        /// </summary>
        /// <returns>The HTML parameters string.</returns>
        public string GetHTMLParameters()
		{
			string parameters;
			int i;
            // Without a data source, no parameters are produced at all.
            if (string.IsNullOrEmpty(config.DataSource))
            {
                return string.Empty;
            }
            if (Config.ColumnsFields.Count > 0)
			{
				parameters = "[";
				for (i = 0; i < Config.ColumnsFields.Count; i++)
				{
					parameters += (i == 0 ? "'" : ",'") + Config.ColumnsFields[i].Path + "'";
				}
				parameters += "]";
			}
			else { parameters = "[]"; }

			// The result starts with a comma so it can be appended to an existing argument list.
			// For example, DataSource "ds", paths a and b, 2 decimals, spacing 0, no esign,
			// UseCount true, start 0 and count 10 give ", 'ds', ['a','b'], '2', 0, false, true, 0,
			// 10". Only the decimals are quoted. With no columns, the list is an empty [].
			return ", '" + config.DataSource + "', " + parameters + ", '" + NumberOfDecimals.Value + "', " + SpaceBetweenCells.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + Esign.HasEsign.ToString().ToLower() + ", " + Config.UseCount.ToString().ToLower() + ", " + Config.StartIndex + ", " + Config.Count;
		}

        /// <summary>
        /// It writes the input of the current MultiTagViewer in a text file.
        /// </summary>
        /// <remarks>
        /// The method uses a StreamWriter in order to write the loaded list in a text file. The file is stored next to the current document.
        /// </remarks>
        private void SaveRowIndexes()
		{
			try
			{
				// Path string which contains the path where the text file will be created.
				string sPath = this.ParentDocument.Path;
				string filePath = "";

				// Used to verify that the current document has a path.
				if (sPath.Length > 0)
					filePath = "_" + this.Name.Text + ".mtvo";
				else
					return;

				// New string containing the correct file path (directory + file name).
				sPath += filePath;
				// This inner catch logs in every mode. The outer catch, which also covers a
				// missing ParentDocument, logs only at runtime.
				try
				{
					// To create the instance of the stream to write the file.
					StreamWriter stWriter = new StreamWriter(sPath);
					try
					{
						//for each row, write in the list on a new line
						foreach (MultiTagViewerRow row in rows)
						{
							// Each line holds one index, in the current order of rows.
							stWriter.WriteLine(row.Index);
						}

					}
					finally
					{
						//close the file
						((IDisposable)stWriter).Dispose();
					}

				}
				catch (Exception ex)
				{
					RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.LOG, StringTable.ErrorSaveListMTV, ex);
				}
			}
			catch (Exception ex)
			{
				if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
					RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.LOG, ex);
			}
		}
#endif

    }
}
