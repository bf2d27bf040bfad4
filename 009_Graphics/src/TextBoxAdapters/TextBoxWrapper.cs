/*
 * Exposes a text-box graphic object to scripts. Most members run their work on the UI thread of
 * the object's component through its Dispatcher. Writes to Text may first require an e-signature,
 * then go either straight into the Grid's TextBox or PasswordBox children or into the bound
 * expression. Exceptions inside most dispatched actions are swallowed, so failures show up as
 * empty or null results or as no change.
 */
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;

using Graphics.Objects;
using Graphics.Helpers;
using Editors;

namespace TextBoxAdapters
{
	#region ScriptObjects
	class TextBoxWrapper : ScriptObjectBase, Graphics.Objects.ScriptObjects.ITextBox, Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable, Graphics.Objects.ScriptObjects.IAbstractGObject
	{
		object gObject;

		public TextBoxWrapper(GTextBox gObj) : base(gObj) { gObject = gObj; }
		
		public string Text
		{
			// Yields null when no expression is bound, and the initial empty string only if the
			// lookup throws.
			get { var str = ""; ((DispatcherObject)((AbstractGObject)gObject).Component).Dispatcher.Invoke(() => { try { str = ((GTextBox)gObject).Expression?.Expression; } catch (Exception) { } }); return str; }
			set
			{
				((DispatcherObject)((AbstractGObject)gObject).Component).Dispatcher.Invoke(() =>
				{
					try
					{
						// When auditing is on and the object requires an e-signature, a declined
						// signature window abandons the write.
						if (ProjectSettingsHandler.AuditEnabled && ((GTextBox)gObject).HasEsign())
						{
							if (!(EsignHelper.ShowEsignWindow((IObjectSecurity)gObject, ""))) return;
						}

						// With no expression, the value goes directly into any TextBox or
						// PasswordBox children, and a non-Grid component is left unchanged.
						if (((GTextBox)gObject).Expression == null)
						{
							if (((AbstractGObject)gObject).Component is Grid)
							{
								foreach (Control uiElement in ((Grid)((AbstractGObject)gObject).Component).Children)
								{
									if (uiElement is TextBox tb) tb.Text = value;
									if (uiElement is PasswordBox pb) pb.Password = value;
								}
							}
							return;
						}

						var limitCheckSettings = ((GTextBox)gObject).ValueLimits;
						// Unsubscribed objects store the value as OnOpenValue, while subscribed
						// ones replace the Expression itself.
						if (!((AbstractPropertyContainer)gObject).IsSubscribed) ((GTextBox)gObject).Expression.OnOpenValue = value; else ((GTextBox)gObject).Expression.Expression = value;
						// Limit status is refreshed only after the new value is set, and only when
						// limit checking is enabled.
						if (limitCheckSettings.Enabled) ((GTextBox)gObject).UpdateLimitStatus();
					}
					catch (Exception) { }
				});
			}
		}
		/// <summary>
		/// Read directly, without going through the Dispatcher.
		/// </summary>
		public bool LimitStatus { get => ((GTextBox)gObject).LimitStatus; }
		
		public void ResetPasswordBox()
		{
			((DispatcherObject)((AbstractGObject)gObject).Component).Dispatcher.Invoke(() =>
			{
				// Clears every PasswordBox child of the Grid and leaves TextBox children
				// untouched.
				foreach (Control uiElement in ((Grid)((AbstractGObject)gObject).Component).Children) if (uiElement is PasswordBox pb) pb.Password = "";
			});
		}

		public string FontColor { get
			{
				return ((DispatcherObject)((AbstractGObject)gObject).Component).Dispatcher.Invoke(() => {
				try
				{
					if (((GTextBox)gObject).Format.Control is TextBox)
					{
						var str = new BrushConverter().ConvertToString(((TextBox)((GTextBox)gObject).Format.Control).Foreground);
						// BrushConverter yields "#AARRGGBB", and dropping the first three
						// characters removes "#" plus alpha, so "#FF112233" becomes "#112233".
						return str.Length > 3 ? "#" + str.Substring(3) : str;
					}

					// Any control that is not a TextBox is cast as a PasswordBox, and a failed
					// cast falls through to "".
					var str1 = new BrushConverter().ConvertToString(((PasswordBox)((GTextBox)gObject).Format.Control).Foreground);
					return str1.Length > 3 ? "#" + str1.Substring(3) : str1;
				}
				catch (Exception) { }

				return "";
				});
			}
			// A parsed brush that is not a SolidColorBrush becomes null through "as", and an
			// unparseable string leaves the brush unchanged.
			set { ((DispatcherObject)((AbstractGObject)gObject).Component).Dispatcher.Invoke(() => { try { ((GTextBox)gObject).Foreground.SelectedBrush = new BrushConverter().ConvertFromString(value) as SolidColorBrush; } catch (Exception) { } }); }
		}

		public void GetFocus() => ((DispatcherObject)((AbstractGObject)gObject).Component).Dispatcher.Invoke(() =>
		{
			try
			{
				if (!(((AbstractGObject)gObject).Component is Grid)) return;

				foreach (Control item in ((Grid)((AbstractGObject)gObject).Component).Children)
				{
					if (item is TextBox tb)
					{
						tb.Focus();
					}

					// Each child is focused in turn, so with several the last one ends up holding
					// focus.
					if (item is PasswordBox pb) { pb.Focus(); }
				}
			}
			catch (Exception) { }
		});

		public void SelectAll() {
			((DispatcherObject)((AbstractGObject)gObject).Component).Dispatcher.Invoke(() =>
			{
				try
				{
					if (!(((AbstractGObject)gObject).Component is Grid)) return;

					if (((Grid)((AbstractGObject)gObject).Component).Children.Count > 0)
					{
						foreach (Control item in ((Grid)((AbstractGObject)gObject).Component).Children)
						{
							if (item is TextBox tb)
							{
								tb.Focus();
								// Works like GetFocus but also selects all content of each box.
								tb.SelectAll();
							}

							if (item is PasswordBox pb) { pb.Focus(); pb.SelectAll(); }
						}
					}
				}
				catch (Exception) { }
			});
		}
	}
	#endregion	
}
