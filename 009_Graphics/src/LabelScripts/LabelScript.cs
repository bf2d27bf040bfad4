/*
 * Wraps a GLabel so scripts can read and set its text and font color as strings. Each accessor
 * runs its work through the label component's Dispatcher.Invoke, so the caller blocks until the UI
 * thread has run it. Any exception inside is swallowed, which leaves the getter's default value or
 * leaves the label unchanged. The label is held as a plain object and cast at each use to GLabel,
 * AbstractGObject or Editors.AbstractPropertyContainer.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ScriptObjects;

namespace LabelScripts
{
    internal class LabelScript : ScriptBaseObject
	,
	
	
	
	
	
	ILabel

	
	,
	
	
	
	IAbstractGObjectRotatable

	
	,
	
	
	IAbstractGObject

	
	{
		/// <summary>
		/// Same instance that is passed to the base constructor, kept here for the casts below.
		/// </summary>
		private object labelObject;

		public LabelScript(
			
			GLabel label)
			:
			
			base(
				
				label)
		{
labelObject =
label;
		}

		public string Text
		{
			get
			{
				string
					text = "";
				((AbstractGObject)
				(
				labelObject)
				).Component.Dispatcher.Invoke(
						(System.Action)
				delegate
				{
					try
					{
						// The null-conditional makes the getter return null, not "", when the
						// label has no Expression.
						text =
						((GLabel)
						(
						labelObject)
						).Expression?.Expression;
					}
					catch
					(System.Exception
					)
					{
					}
				}
				);

				return
					text;
			}
			set
			{
				
				((AbstractGObject)
				(
				labelObject)
				).Component.Dispatcher.Invoke(
						(System.Action)
				delegate
				{
					try
					{
						// With no Expression, or a language expression, the text goes straight
						// into the displayed TextBox. Otherwise it goes into the expression itself
						// or into its open value, depending on IsSubscribed.
						if
						(((GLabel)
						(
						labelObject)
						).Expression == null
						||
						((GLabel)
						(
						labelObject)
						).Expression.IsLanguage
						)
						{
							if
							(((AbstractGObject)
							(
							labelObject)
							).Component is System.Windows.Controls.Grid
							)
							{
								// Only a Grid whose first child is a TextBox is written to; any
								// other layout leaves the text unchanged without any error.
								if
								(
								
								(
								(System.Windows.Controls.Panel)(
								
								(System.Windows.Controls.Grid)
								(
								object)
								((AbstractGObject)
								(
								labelObject)
								).Component	)).Children.Count > 0
								)
								{
									if
									(
									
									(
									(
									(System.Windows.Controls.Panel)(
									
									(System.Windows.Controls.Grid)
									(
									object)
									((AbstractGObject)
									(
									labelObject)
									).Component	)).Children[
0]
									)
									
									 is System.Windows.Controls.TextBox
									)
									{
										System.Windows.Controls.TextBox
											textBox = (
											System.Windows.Controls.TextBox)
										
										(
										(System.Windows.Controls.Panel)(
										
										(System.Windows.Controls.Grid)
										(
										object)
										((AbstractGObject)
										(
										labelObject)
										).Component	)).Children[
0]
										;
										
										textBox.Text =
										value;
									}
								}
							}
						}
						else if
						(((Editors.AbstractPropertyContainer)
						(
						labelObject)
						).IsSubscribed
						)
						{
							(
							(GLabel)
							(
							labelObject)
							).Expression.Expression =
							value;
						}
						else
						{
							(
							(GLabel)
							(
							labelObject)
							).Expression.OnOpenValue =
							value;
						}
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

		public string FontColor
		{
			get
			{
				string
					result = "";
				((AbstractGObject)
				(
				labelObject)
				).Component.Dispatcher.Invoke(
						(System.Action)
				delegate
				{
				try
				{
					if
					(((GLabel)
					(
					labelObject)
					).Format.Control is System.Windows.Controls.Control
					)
					{
						string
							foreground = ((System.ComponentModel.TypeConverter)new System.Windows.Media.BrushConverter()).ConvertToString(((System.Windows.Controls.Control)(
									
									((GLabel)
						(
						labelObject)
						).Format.Control)).Foreground);
						// BrushConverter gives "#AARRGGBB", so "#FFFF0000" becomes "#FF0000". The
						// alpha pair is dropped whatever its value, and shorter strings are
						// returned as they are.
						if
						(
						
						foreground.Length > 3
						)
							result = "#" + foreground.Substring(3);

						else
							result =
							foreground;
					}
				}
				catch
				(System.Exception
				)
				{
				}
				}
				);

				// Empty when Format.Control is not a Control or anything above throws.
				return
					result;
			}
			set
			{
				
				((AbstractGObject)
				(
				labelObject)
				).Component.Dispatcher.Invoke(
						(System.Action)
				delegate
				{
					// A colour that cannot be parsed throws and is ignored. A parsed brush that is
					// not a SolidColorBrush becomes null through the as cast.
					try
					{
						((GLabel)
						(
						labelObject)
						).Foreground.SelectedBrush =
						((System.ComponentModel.TypeConverter)new System.Windows.Media.BrushConverter()).ConvertFromString(
								value) as System.Windows.Media.SolidColorBrush;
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
