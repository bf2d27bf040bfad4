/*
 * Exposes a GCheckBox to scripts as text, a checked state (bool or int) and a font color. Every
 * accessor runs its work through the component's Dispatcher.Invoke, so it executes on the
 * control's UI thread. Each accessor swallows exceptions, so a failed read gives a fallback value
 * and a failed write changes nothing. The visible WPF CheckBox is taken as the first child of the
 * component when that component is a Grid.
 */
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Editors;
using Graphics.Helpers;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Windows.Media;

namespace CheckBoxScripts
{
	class CheckBoxScriptObject : ScriptObjectBase, ICheckBox
	{
		/// <summary>
		/// The wrapped GCheckBox, stored as object and cast to AbstractGObject, GCheckBox or the
		/// other types each time it is used.
		/// </summary>
		object gb;
		public CheckBoxScriptObject (GCheckBox c):base(c)
		{
			gb = c;
		}

		public string Text {
			get {
				string exp =  "";
				((AbstractGObject)gb).Component.Dispatcher.Invoke(delegate {
					try
					{
						// A missing Expression gives null here. Only a thrown exception leaves the
						// empty-string default.
						exp = ((GCheckBox)gb).Expression?.Expression;
					}
					catch (System.Exception){}
				});
				return exp;
			}
			set {
				((AbstractGObject)gb).Component.Dispatcher.Invoke(delegate{
					try
					{
						var checkBox = (GCheckBox)gb;
						// A non-language expression takes the text. If subscribed, it goes into
						// the live Expression; otherwise it is kept as OnOpenValue. In every other
						// case the CheckBox Content is set directly.
						if (checkBox.Expression != null && !checkBox.Expression.IsLanguage)
						{
							if (((AbstractPropertyContainer)gb).IsSubscribed)
								checkBox.Expression.Expression = value;
							else
								checkBox.Expression.OnOpenValue = value;
						}
						else if (((AbstractGObject)gb).Component is System.Windows.Controls.Grid grid && grid.Children.Count > 0)
						{
							((System.Windows.Controls.CheckBox)grid.Children[0]).Content = value;
						}
					}
					catch (System.Exception){}
				});
			}
		}

		public bool IsChecked {
			get {
				bool st = false;
				((AbstractGObject)gb).Component.Dispatcher.Invoke(delegate{
					try
					{
						if (((AbstractGObject)gb).Component is System.Windows.Controls.Grid grid && grid.Children.Count > 0)
							st = ((System.Windows.Controls.CheckBox)grid.Children[0]).IsChecked.Value;
					}
					catch (System.Exception){}
				});
				return st;
			}
			set {
				((AbstractGObject)gb).Component.Dispatcher.Invoke(delegate{
					try
					{
						if (((AbstractGObject)gb).Component is System.Windows.Controls.Grid grid && grid.Children.Count > 0)
						{
							var checkBox = (GCheckBox)gb;
							if (ProjectSettingsHandler.AuditEnabled && checkBox.HasEsign())
							{
								// If the e-sign window returns false, the write is abandoned and
								// the state stays unchanged.
								if (!EsignHelper.ShowEsignWindow((IObjectSecurity)gb, ""))
									return;
							}
							if (((AbstractPropertyContainer)gb).IsSubscribed)
								((System.Windows.Controls.CheckBox)grid.Children[0]).IsChecked = value;
							else
								checkBox.Tag.OnOpenValue = value.ToString();
						}
					}
					catch (System.Exception){}
				});
			}
		}

		public int IsCheckedInt
		{
			// Like the other accessors this getter reads the control through the Dispatcher.
			get {
				return ((AbstractGObject)gb).Component.Dispatcher.Invoke<int>(() => {
				try
				{
					// If the component is not a Grid, the comparison is null > 0, which is false,
					// so the result is -1, the same as for an empty Grid.
					if ((((AbstractGObject)gb).Component as System.Windows.Controls.Grid)?.Children.Count>0)
					{
					bool? IsChecked = (((System.Windows.Controls.CheckBox)(((AbstractGObject)gb).Component as System.Windows.Controls.Grid).Children[0])).IsChecked;
						if(IsChecked == null)
							return (((System.Windows.Controls.CheckBox)(((AbstractGObject)gb).Component as System.Windows.Controls.Grid).Children[0])).IsThreeState ? -1 : 0;
						if(IsChecked == false)
							return 0;
						else if (IsChecked == true)
							return 1;
					}
					else
						return -1;
				}
				catch (System.Exception){}
				// Reached only after a caught exception.
				return 0;
				});
			}
			set {
				((AbstractGObject)gb).Component.Dispatcher.Invoke(delegate()
				                                    {
				               		try
				               		{
				               			if((((AbstractGObject)gb).Component as System.Windows.Controls.Grid)?.Children.Count>0)
				               			{
				               				if (ProjectSettingsHandler.AuditEnabled && ((GCheckBox)gb).HasEsign() && !EsignHelper.ShowEsignWindow((IObjectSecurity)gb, ""))
				               					return;
				               				(((System.Windows.Controls.CheckBox)(((AbstractGObject)gb).Component as System.Windows.Controls.Grid).Children[0])).IsChecked = 	value == 1;
				               				
	               							if((((System.Windows.Controls.CheckBox)(((AbstractGObject)gb).Component as System.Windows.Controls.Grid).Children[0])).IsThreeState)
				               				{
					               				if(value == -1)
					               					(((System.Windows.Controls.CheckBox)(((AbstractGObject)gb).Component as System.Windows.Controls.Grid).Children[0])).IsChecked = null;
				               				}
				               			}
				               		}
				               		catch (System.Exception){}
				                                    });
			}
		}
		
		public string FontColor {
			get {
				return ((AbstractGObject)gb).Component.Dispatcher.Invoke<string>(() => {
				try
				{
					var st = new BrushConverter().ConvertToString((gb as GCheckBox).Format.Control.Foreground);
					// A brush string such as #FF102030 loses its leading # and two alpha digits
					// and becomes #102030.
					if(st.Length>3)
						st = "#" + st.Substring(3);
					return st;
				}catch (System.Exception){}
				return "";
				});
			}
			set {
				((AbstractGObject)gb).Component.Dispatcher.Invoke(delegate()
				                                    {
				                   	try
				                   	{
					               	((GCheckBox)gb).Foreground.SelectedBrush = new BrushConverter().ConvertFromString(value) as SolidColorBrush;
				                   }catch (System.Exception){}
				                                        
				                                    });
			}
		}
	}
}
