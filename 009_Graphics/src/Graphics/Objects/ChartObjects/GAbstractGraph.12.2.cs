/*
 * Fills in defaults for any chart settings that are still null after the object is deserialized,
 * and provides its sizes, deep cloning, script wrapper, tag lookup and validation. Validate
 * combines the checks of the base object, the title expression and the chart configuration. A
 * static helper removes one invalid-tag message from a series' error text when the checked value
 * contains a dot.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using ConfigSuite;
using ConfigSuite.RuntimeConfiguration;
using DynamicExpresso;
using Editors.PropertyObjects;
using Graphics.Helper;
using Graphics.Objects.PropCompare;
using Graphics.Objects.Properties;
using ImagesEditor.Editors;
using ImagesEditor.Editors.Expression;
using Kernel.Messages;
using Kernel.Tag;

namespace Graphics.Objects.ChartObjects;

public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
{
	/// <summary>
	/// Runs after deserialization. Fields missing from the stored data are null at this point, and
	/// each block below fills in only what is missing.
	/// </summary>
	[OnDeserialized]
	private void InitializeSeriesOnDeserialized(StreamingContext context)
	{
		if (Config == null)
			Config = new GPropChartConfig();

		if (Config.Series.Count > 0)
		{
			// A null Values becomes an empty string, so later code that reads Values always gets a
			// string.
			foreach (Serie item in Config.Series)
				if (item.Values == null)
					item.Values = "";
		}

		if (titleExpression == null)
		{
			titleExpression = new GExpr();
			// Existing TitleEdit text is moved into the new expression and TitleEdit is cleared.
			// Without that text, the title falls back to the constant "Chart".
			if (TitleEdit != null)
			{
				titleExpression.Expression = TitleEdit.Text;
				TitleEdit = null;
			}
			else
			{
				titleExpression.Expression = "Chart";
			}

			titleExpression.AcceptStringConstants = true;
			titleExpression.AcceptNumericConstants = true;
		}

		titleExpression.IsEnabled = true;

		// The language flags on the title and its logical expression are set only when the program
		// is not in runtime mode.
		if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
		{
			titleExpression.HasLanguage = true;
			if (titleExpression.LogicalExpr != null)
				titleExpression.LogicalExpr.HasLanguage = true;
		}

		if (titleFormat == null)
		{
			titleFormat = new GFont();
			titleFormat.Size = 18.0;
			titleFormat.Family = "Segoe UI";
		}

		if (titleAlignment == null)
		{
			titleAlignment = new GPropCombo();
			titleAlignment.Options = new List<string>();
			titleAlignment.Options.Add("Center");
			titleAlignment.Options.Add("Left");
			titleAlignment.Options.Add("Right");
			titleAlignment.SelectedIndex = 0;
		}

		if (legendFont == null)
		{
			legendFont = new GFont();
			legendFont.Size = 12.0;
			legendFont.Family = "Segoe UI";
		}
		else if (legendFont.Size == 0.0)
		{
			// A stored size of zero counts as unset and is reset to the same 12 used for a new
			// legend font.
			legendFont.Size = 12.0;
		}

		if (legendSize == null)
		{
			legendSize = new GSizeLegend();
			legendSize.Height.Value = 100.0;
			legendSize.Width.Value = 100.0;
		}

		if (numberOfDecimals == null)
		{
			numberOfDecimals = new GNumberOfDecimals();
			numberOfDecimals.UseDefault = true;
		}
	}

	public override Size getDefaultSize() => new(380.0, 250.0);

	public override Size getMinimumSize() => new(250.0, 200.0);

	public override object Clone()
	{
		// Each property object on the copy is replaced with a clone of this object's value, in
		// turn.
		GAbstractGraph clone = (GAbstractGraph)base.Clone();
		clone.Title = Title.Clone() as GExpr;
		clone.TitleFormat = TitleFormat.Clone() as GFont;
		clone.TitleHorizontalAlignment = TitleHorizontalAlignment.Clone() as GPropCombo;
		clone.LegendFormat = LegendFormat.Clone() as GFont;
		clone.LegendSize = LegendSize.Clone() as GSizeLegend;
		clone.Config = Config.Clone() as GPropChartConfig;
		clone.NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;
		return clone;
	}


	public override Type getScriptWrapper() => typeof(ScriptObjects.IAbstractGObject);

	public override ScriptObjects.IAbstractGObject getScriptWrapperObject() =>
		new ScriptObjects.ScriptAbstracGObject(this);

	protected ITagProperty getTagValue(string tagName)
	{
		ITagProperty result = null;
		// Every match is enumerated, and each one overwrites result. So the last pair wins, and
		// null is returned when there is no match.
		using var enumerator = ViewerTagManager.GetTagsPropertiesFromTagName(tagName).GetEnumerator();
		while (enumerator.MoveNext())
		{
			var keyValuePair = enumerator.Current;
			result = keyValuePair.Value;
		}

		return result;
	}

	public override bool Validate(
		ref List<MessageData> errors,
		string fileName = "",
		string filePath = "")
	{
		// The non-short-circuiting & runs all three validators, so each one adds its errors even
		// after an earlier one fails.
		return base.Validate(ref errors, fileName, filePath) &
		       titleExpression.Validate(titleExpression.Expression, ref errors, "Title", Name.Text, fileName, filePath) &
		       chartConfig.Validate("", ref errors, "Configuration", Name.Text, fileName, filePath);
	}

	protected static void RemoveErrorWhenDecimalSeparatorEqualsDot(string analyzedValue, Serie serie)
	{
		// Only values that contain a dot are considered.
		if (!analyzedValue.Contains('.')) return;

		string serieError;
		if (serie == null)
		{
			serieError = null;
		}
		else
		{
			serieError = serie.Error;
		}

		string errorThatShouldBeRemoved = serieError;
		if (string.IsNullOrEmpty(errorThatShouldBeRemoved)) return;

		string invalidTagMessage = string.Format(
			ConfigSuite.Internationalization.StringTable.Graphics_Chart_InvalidTagInSerie,
			analyzedValue,
			serie?.NameSerie);

		// The message is first removed together with its trailing CRLF, so no empty line is left.
		// For example, "X\r\nY" loses "X\r\n" and keeps "Y". A message at the end without a line
		// break is removed alone.
		if (errorThatShouldBeRemoved.Contains($"{invalidTagMessage}\r\n"))
		{
			errorThatShouldBeRemoved = errorThatShouldBeRemoved.Replace($"{invalidTagMessage}\r\n", "");
			serie.Error = errorThatShouldBeRemoved;
		}
		else
		{
			if (!errorThatShouldBeRemoved.Contains(invalidTagMessage)) return;
			errorThatShouldBeRemoved = errorThatShouldBeRemoved.Replace(invalidTagMessage, "");
			serie.Error = errorThatShouldBeRemoved;
		}
	}
}
