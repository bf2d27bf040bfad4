using System;
using System.ComponentModel;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Logic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Graphics.Objects
{
	public partial class GTab : AbstractGObjectWithoutAction, ICloneable
	{
		#region Methods

		#region Property Methods

		protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
		{
			// Order matters: the GExpr branch takes any GExpr other than IsVisible and IsEnabled,
			// so a GExpr field tested after it would never reach its own branch.
			if (obj == TabConfig)
				SetChanging("TabConfig");

			else if (obj == orientationCombo)
				SetChanging("TOrientation");

			else if (obj == m_bHorizontalScroll)
				SetChanging("THorizontalScroll");

			else if (obj == m_bVerticalScroll)
				SetChanging("TVerticalScroll");

			else if (obj == foregroundBrush || obj == foregroundBrush.Expression)
				SetChanging("GTabForeground");

			else if (obj == backgroundBrush || obj == backgroundBrush.Expression)
				SetChanging("GTabBackground");

			else if (obj == backgroundHeaderBrush || obj == backgroundHeaderBrush.Expression)
				SetChanging("GTabBackgroundHeader");

			else if (obj is GExpr && obj != IsVisible && obj != IsEnabled)
				SetChanging("TItemExpression");

			else if (obj == cornerRadius)
				SetChanging("GTabCornerRadius");

			else if (obj == format)
				SetChanging("GTabFormat");

			else if (obj == spacing)
				SetChanging("GTabSpacing");

			else if (obj == cache)
				SetChanging("GTabCache");

			else
				base.ProcessPropertyChanging(obj, e);
		}

		public override bool SetNotificationChange()
		{
			base.SetNotificationChange();

			// Changed handlers are skipped while the application is being validated.
			if (!LogicalCompiler.ValidatingApplication)
			{
				foregroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
				foregroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
				backgroundBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
				backgroundBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
				backgroundHeaderBrush.RegisterOnPropertyChanged(ProcessPropertyChanged);
				backgroundHeaderBrush.Expression.RegisterOnPropertyChanged(ProcessPropertyChanged);
				// Cache notifications are always switched on, unlike the brushes and tab config,
				// which follow IsSubscribed.
				cache.SetNotificationChanges(true);
				cache.RegisterOnPropertyChanged(ProcessPropertyChanged);
				tabConfig.RegisterOnPropertyChanged(ProcessPropertyChanged);
				orientationCombo.RegisterOnPropertyChanged(ProcessPropertyChanged);
				m_bHorizontalScroll.RegisterOnPropertyChanged(ProcessPropertyChanged);
				m_bVerticalScroll.RegisterOnPropertyChanged(ProcessPropertyChanged);
				cornerRadius.RegisterOnPropertyChanged(ProcessPropertyChanged);
				spacing.RegisterOnPropertyChanged(ProcessPropertyChanged);
				format.RegisterOnPropertyChanged(ProcessPropertyChanged);
			}

			foregroundBrush.SetNotificationChanges(IsSubscribed);
			backgroundBrush.SetNotificationChanges(IsSubscribed);
			backgroundHeaderBrush.SetNotificationChanges(IsSubscribed);
			tabConfig.SetNotificationChanges(IsSubscribed);

			// When subscribed or at runtime, the AcceptExpression handlers are removed; they are
			// attached only while editing in the designer.
			if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
			{
				foregroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
				backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
			}
			else
			{
				// Changing handlers are attached only in editing mode and never during application
				// validation.
				if (!LogicalCompiler.ValidatingApplication)
				{
					foregroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
					foregroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
					backgroundBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
					backgroundBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
					backgroundHeaderBrush.RegisterOnPropertyChanging(ProcessPropertyChanging);
					backgroundHeaderBrush.Expression.RegisterOnPropertyChanging(ProcessPropertyChanging);
					cache.RegisterOnPropertyChanging(ProcessPropertyChanging);
					tabConfig.RegisterOnPropertyChanging(ProcessPropertyChanging);
					orientationCombo.RegisterOnPropertyChanging(ProcessPropertyChanging);
					m_bHorizontalScroll.RegisterOnPropertyChanging(ProcessPropertyChanging);
					m_bVerticalScroll.RegisterOnPropertyChanging(ProcessPropertyChanging);
					cornerRadius.RegisterOnPropertyChanging(ProcessPropertyChanging);
					spacing.RegisterOnPropertyChanging(ProcessPropertyChanging);
					format.RegisterOnPropertyChanging(ProcessPropertyChanging);
				}

				foregroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
				backgroundBrush.Expression.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
			}
			// Always returns true, whichever handlers were attached.
			return true;
		}

		#endregion

		#region Languages Methods

		/// <summary>
		/// Update expression dictionary
		/// </summary>
		public override void UpdateLanguageExpression()
		{
			if (LanguageHelper.IsLanguageEnabled)
			{
				foreach (GTabItem item in tabConfig.ColumnsFields)
				{
					// Headers without a PHeader add nothing to the language dictionary.
					if (item.PHeader != null)
						LanguageHelper.UpdateLanguageDictionary(item.PHeader.Text);
				}
			}
			base.UpdateLanguageExpression();
		}

#if false // repeat of GTab.8.2.cs
		/// <summary>
		/// Update all languages strings
		/// </summary>
		public override void UpdateLanguageChanged()
		{
			if (LanguageHelper.IsLanguageEnabled)
			{
				for (int index = 0; index < tabConfig.ColumnsFields.Count; index++)
				{
					// tabItems can be shorter than ColumnsFields; fields without a matching tab
					// item keep their header.
					if (tabItems.Count <= index)
						continue;

					GTabItem item = tabConfig.ColumnsFields[index];
					if (item.PHeader == null)
						continue;
					TabItem childItem = tabItems[index];
					string val = LanguageHelper.GetLanguageValue(item.PHeader.Text);
					if (childItem.Header is TextBlock txtItem)
						txtItem.Text = val;
					else
					{
						var page = childItem.Header as TabItem;
						if (page != null) 
							page.Content = val;
					}
						
					// Headers other than a TextBlock end up as the plain translated string.
					if (!(childItem.Header is TextBlock))
						childItem.Header = val;
				}
				// Base is called only when languages are enabled, whereas UpdateLanguageExpression
				// always calls it.
				base.UpdateLanguageChanged();
			}
		}
#endif

		#endregion

		#endregion
		
	}
}
