/*
 * Wraps a GMenu so scripts can read and set its font color as a string. The getter reads
 * Foreground.SelectedBrush directly, without the dispatcher. The setter runs on the component's
 * Dispatcher and then repaints the header so the new colour shows. Errors in either direction are
 * swallowed.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace MenuScripts
{
    internal class MenuScript : ScriptAbstracGObject
	,
	
	
	
	IMenu

	
	,
	
	
	
	IAbstractGObject

	{
		private object menuObject;

		public MenuScript(
			
			GMenu menu)
			:
			base(
				menu)
		{
			menuObject =
			menu;
		}

		public string FontColor
		{
			get
			{
				string
					result = "";
				try
				{
					string
						foreground = ((System.ComponentModel.TypeConverter)new System.Windows.Media.BrushConverter()).ConvertToString(((GMenu)(
							menuObject
						)).Foreground.SelectedBrush);


					// Drops the "#" and the two alpha digits, then adds back a "#", so "#FF0000FF"
					// becomes "#0000FF".
					if
					(
					
					foreground.Length > 3
					)
						result =
						"#" +
						foreground.Substring(3);
					else
						result =
						foreground;
				}
				catch
				(System.Exception
				)
				{
				}

				return
					result;
			}
			set
			{
				 
				((AbstractGObject)
				(
				menuObject)
				).Component.Dispatcher.Invoke(
						(System.Action)
				delegate
				{
					try
					{
						((GMenu)(
						menuObject)
						).Foreground.SelectedBrush =
						((System.ComponentModel.TypeConverter)new System.Windows.Media.BrushConverter()).ConvertFromString(
								value) as System.Windows.Media.SolidColorBrush;

						((GMenu)(
						menuObject)
						).PaintHeader();
					}
					catch
					(System.Exception
					)
					{
					}
				}
				);
			}
		}
	}
}
