/*
 * Wraps one tag property of a multi-tag viewer row so a WPF DataGrid can bind to it through the
 * string indexer. Reads run the tag value and row Index through the row item's graphic object
 * expressions (text, check box, combo box, image, button); writes go back to the tag property,
 * several of them only after an e-sign check. The constructor attaches one shared handler to the
 * relevant expressions, and any change there, or an engine event with non-empty Info, raises
 * PropertyChanged for "Item[]" so every indexer binding re-reads. Mouse and selection events are
 * forwarded to the graphic object, which may change the value by ref, and a thread timer repeats
 * MouseWhile while the button is held. Dispose undoes the hooks, stops the timer and disposes the
 * item and engine info.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Editors;
using Graphics.Objects.ItemObjects;
using ConfigSuite.ProjectSettings;
using WPFHelpers;
using WPFHelpers.Converters;

namespace Graphics.Objects {
/// <summary>
/// Implements Kernel.Tag.IEventHandler through ProcessEvent and INotifyPropertyChanged through
/// PropertyChanged and SetChanged.
/// </summary>
public class MultiTagViewerRowItemWrapper : Kernel.Tag.IEventHandler, INotifyPropertyChanged
   {	
		/// <summary>
		/// Built on first use by GetEngineInfo and reused for every later call until Dispose.
		/// </summary>
		private Kernel.Engine.EngineInfo _engInfo;
		public delegate void UpdateTextBox(MultiTagViewerRowItemWrapper rowItem);
		/// <summary>
		/// Raised by the "Text_Text" setter when the value read back from the tag differs from the
		/// typed text; handlers are added through RegisterOnUpdateTextBoxEvent.
		/// </summary>
		private event UpdateTextBox mUpdateContentControl;
		public delegate DataGridCell GetGridCellHandler(MultiTagViewerRowItemWrapper rowItem);
		/// <summary>
		/// Lets the owner return this row's DataGridCell so the "Combo_Item" getter can match
		/// against the ComboBox shown in it; with no handler that getter returns null.
		/// </summary>
		private event GetGridCellHandler mGetGridCellMethod;
		private MultiTagViewerItem _multiTagItem;
		private Kernel.Tag.ITagProperty _prop;
		/// <summary>
		/// Row position, passed as the last argument to every expression evaluation and to each
		/// Execute* mouse call.
		/// </summary>
		private int _index;
		/// <summary>
		/// Exists only between a MouseDown on a graphic object with IsMouseWhileSetted and the
		/// following MouseUp or Dispose.
		/// </summary>
		private Timer mMouseWhileTimer;
		private bool _isDisposed;
		
		/// <summary>
		/// MultiTagItem is assigned first because the binding steps below and hookOnPropertyChanged
		/// all read it.
		/// </summary>
		public MultiTagViewerRowItemWrapper(MultiTagViewerItem item, Kernel.Tag.ITagProperty prop, int index)
		{
			MultiTagItem = item;
			// dynamic sources are not bound while the HTML export is running
			if (System.Threading.Thread.CurrentThread.Name != "SaveHTMLThread") {
				if (MultiTagItem.Background.IsDynamic)
					MultiTagItem.BackgroundDynamicSource.Container = MultiTagItem.GraphicObject;
			}
			// The foreground dynamic source gets the same thread check and binding as the
			// background one.
			if (System.Threading.Thread.CurrentThread.Name != "SaveHTMLThread") {
				if (MultiTagItem.Foreground.IsDynamic)
					MultiTagItem.ForegroundDynamicSource.Container = MultiTagItem.GraphicObject;
			}
			Prop = prop;
			Index = index;
			hookOnPropertyChanged();		
		}

		/// <summary>
		/// Chooses what to watch by graphic object type: with no graphic object only the background
		/// and foreground dynamic sources; a text item watches both plus its Text; button, check
		/// box and combo box watch only their own expressions; an image watches its dynamic image
		/// expression. All registrations use the same handler, so unhookOnPropertyChanged has to
		/// keep the same branches.
		/// </summary>
		private void hookOnPropertyChanged()
		{
			if (MultiTagItem.GraphicObject == null)
			{
				MultiTagItem.BackgroundDynamicSource.RegisterOnPropertyChanged(propertyChangedEventHandler);
				MultiTagItem.ForegroundDynamicSource.RegisterOnPropertyChanged(propertyChangedEventHandler);
			}
			else if (MultiTagItem.GraphicObject is GItemButton)
			{
				if (((GItemButton)(MultiTagItem.GraphicObject)).Text != null)
					((GItemButton)(MultiTagItem.GraphicObject)).Text.RegisterOnPropertyChanged(propertyChangedEventHandler, false);
			}
			else if (MultiTagItem.GraphicObject is GItemCheckBox)
			{
				if (((GItemCheckBox)(MultiTagItem.GraphicObject)).Text != null)
					((GItemCheckBox)(MultiTagItem.GraphicObject)).Text.RegisterOnPropertyChanged(propertyChangedEventHandler, false);

				if (((GItemCheckBox)(MultiTagItem.GraphicObject)).Value != null)
					((GItemCheckBox)(MultiTagItem.GraphicObject)).Value.RegisterOnPropertyChanged(propertyChangedEventHandler);
			}
			else if (MultiTagItem.GraphicObject is GItemComboBox)
			{
				if (((GItemComboBox)(MultiTagItem.GraphicObject)).SelectedItem != null)
					((GItemComboBox)(MultiTagItem.GraphicObject)).SelectedItem.RegisterOnPropertyChanged(propertyChangedEventHandler, false);
			}
			else if (MultiTagItem.GraphicObject is GItemText)
			{
				MultiTagItem.BackgroundDynamicSource.RegisterOnPropertyChanged(propertyChangedEventHandler, false);
				MultiTagItem.ForegroundDynamicSource.RegisterOnPropertyChanged(propertyChangedEventHandler, false);

				if (((GItemText)(MultiTagItem.GraphicObject)).Text != null)
					((GItemText)(MultiTagItem.GraphicObject)).Text.RegisterOnPropertyChanged(propertyChangedEventHandler, false);
			}
			else if (MultiTagItem.GraphicObject is GItemImage)
			{
				((GItemImage)(MultiTagItem.GraphicObject)).DynamicImages.DynamicExpression.RegisterOnPropertyChanged(propertyChangedEventHandler);
			}
		}

		/// <summary>
		/// Mirrors hookOnPropertyChanged branch by branch; it is public and is also called from
		/// Dispose. Only the branch with no graphic object checks the dynamic sources for null.
		/// </summary>
		public void unhookOnPropertyChanged()
		{
			if (MultiTagItem.GraphicObject == null)
			{
				if (MultiTagItem.BackgroundDynamicSource != null)
					MultiTagItem.BackgroundDynamicSource.UnregisterOnPropertyChanged(propertyChangedEventHandler);

				if (MultiTagItem.ForegroundDynamicSource != null)
					MultiTagItem.ForegroundDynamicSource.UnregisterOnPropertyChanged(propertyChangedEventHandler);
			}
			else if (MultiTagItem.GraphicObject is GItemButton)
			{
				if (((GItemButton)(MultiTagItem.GraphicObject)).Text != null)
					((GItemButton)(MultiTagItem.GraphicObject)).Text.UnregisterOnPropertyChanged(propertyChangedEventHandler);
			}
			else if (MultiTagItem.GraphicObject is GItemCheckBox)
			{
				if (((GItemCheckBox)(MultiTagItem.GraphicObject)).Text != null)
					((GItemCheckBox)(MultiTagItem.GraphicObject)).Text.UnregisterOnPropertyChanged(propertyChangedEventHandler);

				if (((GItemCheckBox)(MultiTagItem.GraphicObject)).Value != null)
					((GItemCheckBox)(MultiTagItem.GraphicObject)).Value.UnregisterOnPropertyChanged(propertyChangedEventHandler);
			}
			else if (MultiTagItem.GraphicObject is GItemComboBox)
			{
				if (((GItemComboBox)(MultiTagItem.GraphicObject)).SelectedItem != null)
					((GItemComboBox)(MultiTagItem.GraphicObject)).SelectedItem.UnregisterOnPropertyChanged(propertyChangedEventHandler);
			}
			else if (MultiTagItem.GraphicObject is GItemText)
			{
				MultiTagItem.BackgroundDynamicSource.UnregisterOnPropertyChanged(propertyChangedEventHandler);
				MultiTagItem.ForegroundDynamicSource.UnregisterOnPropertyChanged(propertyChangedEventHandler);

				if (((GItemText)(MultiTagItem.GraphicObject)).Text != null)
					((GItemText)(MultiTagItem.GraphicObject)).Text.UnregisterOnPropertyChanged(propertyChangedEventHandler);
			}
			else if (MultiTagItem.GraphicObject is GItemImage)
			{
				((GItemImage)(MultiTagItem.GraphicObject)).DynamicImages.DynamicExpression.UnregisterOnPropertyChanged(propertyChangedEventHandler);
			}
		}

		/// <summary>
		/// Tries the item's own DynamicSource first and returns its mapped color at once; otherwise
		/// evaluates BackgroundDynamicSource and maps that. Unlike GetForegroundBrush there is no
		/// SelectedBrush fallback when nothing matches, so null is returned; SelectedBrush is used
		/// only when an exception is thrown.
		/// </summary>
		public Brush GetBackgroundBrush()
		{
			Brush backgroundBrush = null;
			try
			{
				if (MultiTagItem.DynamicSource != null && MultiTagItem.DynamicSource.LogicalExpr != null)
				{
					// Background and foreground evaluation pass Prop.Value as the second argument,
					// whereas the indexer keys and ConvertToImageSource pass the whole Prop.
					var tmp = MultiTagItem.DynamicSource.ExecuteExpression(new object[] { Prop.Type, Prop.Value, Index });

					if (tmp != null)
					{
						Brush newBrush = Graphics.Objects.ItemObjects.DynamicColorMultiConverter.GetColor(tmp, MultiTagItem.Background.DynamicColors);
						if (newBrush != null)
							return newBrush;
					}
				}

				if (MultiTagItem.BackgroundDynamicSource.LogicalExpr != null)
				{
					object bg = MultiTagItem.BackgroundDynamicSource.ExecuteExpression(new object[] { Prop.Type, Prop.Value, Index });

					if (bg != null)
					{
						var tagValue = bg;

						// An expression may return a tag property; its Value, not the property
						// object, is what gets matched against DynamicColors.
						if (tagValue is Kernel.Tag.ITagProperty)
							tagValue = ((Kernel.Tag.ITagProperty)tagValue).Value;

						backgroundBrush = Graphics.Objects.ItemObjects.DynamicColorMultiConverter.GetColor(tagValue, MultiTagItem.Background.DynamicColors);

						// For a BOOL tag whose expression result maps to no color, the raw tag
						// value is tried as the color key.
						if (backgroundBrush == null && Prop.Type == Kernel.Tag.EnumTagType.BOOL && Prop.Value != null)
							backgroundBrush = Graphics.Objects.ItemObjects.DynamicColorMultiConverter.GetColor(Prop.Value, MultiTagItem.Background.DynamicColors);
					}
				}
			}
			catch (Exception)
			{
				backgroundBrush = MultiTagItem.Background.SelectedBrush;
			}
			return backgroundBrush;
		}

		/// <summary>
		/// Same lookup as the BackgroundDynamicSource step of GetBackgroundBrush, but
		/// Foreground.SelectedBrush is used when no expression is set, when the result maps to no
		/// color and when anything throws, so null comes back only if SelectedBrush is null.
		/// </summary>
		public Brush GetForegroundBrush()
		{
			Brush foregroundBrush = null;
			try
			{
				if (MultiTagItem.ForegroundDynamicSource.LogicalExpr != null)
				{
					var fg = MultiTagItem.ForegroundDynamicSource.ExecuteExpression(new object[] { Prop.Type, Prop.Value, Index });

					if (fg != null)
					{
						var tagValue = fg;

						if (tagValue is Kernel.Tag.ITagProperty)
							tagValue = ((Kernel.Tag.ITagProperty)tagValue).Value;

						foregroundBrush = Graphics.Objects.ItemObjects.DynamicColorMultiConverter.GetColor(tagValue, MultiTagItem.Foreground.DynamicColors);

						if (foregroundBrush == null && Prop.Type == Kernel.Tag.EnumTagType.BOOL && Prop.Value != null)
							foregroundBrush = Graphics.Objects.ItemObjects.DynamicColorMultiConverter.GetColor(Prop.Value, MultiTagItem.Foreground.DynamicColors);
					}

					if (foregroundBrush == null)
						foregroundBrush = MultiTagItem.Foreground.SelectedBrush;
				}
				else
				{
					foregroundBrush = MultiTagItem.Foreground.SelectedBrush;
				}
			}
			catch (Exception)
			{
				foregroundBrush = MultiTagItem.Foreground.SelectedBrush;
			}
			return foregroundBrush;
		}

		/// <summary>
		/// Only a GItemImage with dynamic images enabled yields an image: its expression result is
		/// mapped through the DynamicImage list; every other case returns null.
		/// </summary>
		public BitmapImage ConvertToImageSource()
		{
			if (MultiTagItem.GraphicObject is GItemImage)
			{
				if (((GItemImage)MultiTagItem.GraphicObject).DynamicImages.IsDynamic)
				{
					return DynamicImageMultiConverter.GetImage(
						((GItemExpr)((GItemImage)MultiTagItem.GraphicObject).DynamicImages.DynamicExpression).ExecuteExpression(new object[] { Prop.Type, Prop, Index })
						, ((GItemImage)MultiTagItem.GraphicObject).DynamicImages.DynamicImage);
				}
			}
			return null;
		}
		
		/// <summary>
		/// Raises for any change on either dynamic source, and for an "Expression" or
		/// "ExecutedExpression" change from any other watched expression. "Item[]" is the name WPF
		/// uses for indexer bindings, so all indexer keys are read again.
		/// </summary>
		private void propertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
		{
			if (sender == MultiTagItem.BackgroundDynamicSource || sender == MultiTagItem.ForegroundDynamicSource || e.PropertyName == "Expression" || e.PropertyName == "ExecutedExpression")
			{
				SetChanged("Item[]");
			}
		}

		/// <summary>
		/// Raises no change notification itself, so the bound cells keep their old values until the
		/// next "Item[]" change.
		/// </summary>
		public void RefreshIndex(int newIndex)
		{
			if (newIndex != Index)
				Index = newIndex;
		}

		public MultiTagViewerItem MultiTagItem {
			get
			{
				return _multiTagItem;
			}
			private set
			{
				_multiTagItem = value;
			}
		}
			
		public Kernel.Tag.ITagProperty Prop {
			get 
			{ 
				return _prop; 
			}
			private set 
			{
				_prop = value; 
			}
		}

		public int Index {
			get 
			{ 
				return _index; 
			}
			private set 
			{ 
				_index = value; 
			}
		}
		
		/// <summary>
		/// Unknown keys return null on get and change nothing on set.
		/// </summary>
		public object this[string key] 
		{
			get
			{
				return AccessorObject(key, null, true);
			}
			set 
			{
				AccessorObject(key, value, false);
			}
		}

		/// <summary>
		/// Gives the graphic object the current value and row Index; the tag is written only if the
		/// object reports a change, so a click that changes nothing writes nothing.
		/// </summary>
		public void MouseDown(object sender, MouseEventArgs e)
		{
			AbstractItemGraphicObject graphicObject = MultiTagItem.GraphicObject as AbstractItemGraphicObject;
			if (graphicObject == null)
				return;

			// A button checks the e-sign with empty text and drops the press when the check fails.
			if (graphicObject is GItemButton && !graphicObject.CheckEsign(""))
				return;

			// Starts before the Prop check below; the 100 ms period repeats MouseWhile, which
			// itself returns when Prop is null.
			if (graphicObject.IsMouseWhileSetted)
				StartMouseWhileTimer(100, sender, e);

			if (Prop == null)
				return;

			object value = Prop.Value;
			bool changed = false;
			graphicObject.ExecuteMouseDown(ref value, ref changed, Index);
			if (changed)
				Prop.Value = value;
		}

		public void MouseUp(object sender, MouseEventArgs e)
		{
			AbstractItemGraphicObject graphicObject = MultiTagItem.GraphicObject as AbstractItemGraphicObject;
			if (graphicObject == null)
				return;

			// The repeat timer is stopped before the release is handled, so no further MouseWhile
			// tick follows this release.
			if (graphicObject.IsMouseWhileSetted && mMouseWhileTimer != null)
			{
				mMouseWhileTimer.Dispose();
				mMouseWhileTimer = null;
			}

			if (Prop == null)
				return;

			object value = Prop.Value;
			bool changed = false;
			graphicObject.ExecuteMouseUp(ref value, ref changed, Index);
			if (changed)
				Prop.Value = value;
		}

		/// <summary>
		/// Reached from the timer tick on the dispatcher thread with the event args captured at
		/// mouse down; does nothing unless those args report the left button pressed.
		/// </summary>
		public void MouseWhile(object sender, MouseEventArgs e)
		{
			AbstractItemGraphicObject graphicObject = MultiTagItem.GraphicObject as AbstractItemGraphicObject;
			if (graphicObject == null || e == null)
				return;

			if (e.LeftButton != MouseButtonState.Pressed || Prop == null)
				return;

			object value = Prop.Value;
			bool changed = false;
			graphicObject.ExecuteMouseWhile(ref value, ref changed, Index);
			if (changed)
				Prop.Value = value;
		}

		public void MouseDoubleClick(object sender, MouseEventArgs e)
		{
			AbstractItemGraphicObject graphicObject = MultiTagItem.GraphicObject as AbstractItemGraphicObject;
			if (graphicObject == null || e == null)
				return;

			if (e.LeftButton != MouseButtonState.Pressed || Prop == null)
				return;

			object value = Prop.Value;
			bool changed = false;
			graphicObject.ExecuteMouseDoubleClick(ref value, ref changed, Index);
			if (changed)
				Prop.Value = value;
		}

		/// <summary>
		/// Only combo box items react; the combo box may change the value and the tag is written
		/// only when it reports a change.
		/// </summary>
		public void SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			GItemComboBox comboBox = MultiTagItem.GraphicObject as GItemComboBox;
			if (comboBox == null || e == null || Prop == null)
				return;

			object value = Prop.Value;
			bool changed = false;
			comboBox.ExecuteSelectionChanged(ref value, ref changed, Index);
			if (changed)
				Prop.Value = value;
		}

		/// <summary>
		/// Ticks run on thread pool threads, so the dispatcher of the calling thread is captured to
		/// run MouseWhile there. Any earlier timer is disposed first so two presses without a
		/// release never leave two timers running. A due time of 0 means the first tick fires
		/// immediately, then every period milliseconds.
		/// </summary>
		private void StartMouseWhileTimer(int period, object sender, MouseEventArgs e)
		{
			object[] args = new object[] { sender, e, Dispatcher.CurrentDispatcher };
			mMouseWhileTimer?.Dispose();
			mMouseWhileTimer = new Timer(new TimerCallback(OnMouseWhileTimerTick), args, 0, period);
		}

		/// <summary>
		/// The state array is the one built in StartMouseWhileTimer: sender, event args,
		/// dispatcher. Invoke waits until MouseWhile has finished on the dispatcher thread.
		/// </summary>
		private void OnMouseWhileTimerTick(object state)
		{
			object[] args = state as object[];
			if (args != null && args.Length > 2 && args[2] is Dispatcher)
				((Dispatcher)args[2]).Invoke(new MouseButtonEventHandler(MouseWhile), new object[] { args[0], args[1] });
		}

		/// <summary>
		/// Outside runtime every key returns null, and a get also removes GetEngineInfo from the
		/// static GetEngineNameEvent. At runtime a set adds GetEngineInfo to that static event for
		/// the length of the write and removes it after the switch, so any GetEngineNameEvent
		/// raised during the write reaches this row.
		/// </summary>
		private object AccessorObject(string key, object value, bool getting)
		{
			if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
			{
				if (getting)
					Kernel.Tag.TagProperty.GetEngineNameEvent -= new Kernel.Tag.TagProperty.GetEngineName(GetEngineInfo);
				return null;
			}

			object retval = null;

			if (!getting)
				Kernel.Tag.TagProperty.GetEngineNameEvent += new Kernel.Tag.TagProperty.GetEngineName(GetEngineInfo);

			switch (key)
			{
				// Plain read or write of the tag value with no e-sign check and no expression.
				case "Value":
					if (getting)
						retval = Prop.Value;
					else
						Prop.Value = value;
					break;

				// Getter: a text item flagged WasDefaulColumn shows the raw tag value; otherwise
				// the Text expression is evaluated, then translated when language support is on.
				// Setter: only a non-null value that passes the e-sign check is stored, into both
				// the expression and the tag.
				case "Text_Text":
				{
					GItemText textItem = MultiTagItem.GraphicObject as GItemText;
					if (textItem == null)
						break;

					if (getting)
					{
						if (Prop == null)
							break;

						if (textItem.WasDefaulColumn)
						{
							retval = Prop.Value;
						}
						else
						{
							// For a Prop.Index of 0 two companion tags of the same name are looked
							// up, with sub-index 116 and 4. When the first is missing or false and
							// the second exists with an int value other than 192, "----" is shown
							// in place of the expression result.
							if (Prop.Index == 0)
							{
								ServiceCommonTypes.Tags.TagKey tokenTag = Prop.Tag as ServiceCommonTypes.Tags.TagKey;
								if (tokenTag != null)
								{
									Kernel.Tag.ITagProperty flagProp = Kernel.Tag.ViewerTagManager.GetTagProperty(
													new ServiceCommonTypes.Tags.TagKey(tokenTag.Name, (byte)116), false);
									if (flagProp == null || !flagProp.ValueBool)
									{
										Kernel.Tag.ITagProperty qualityProp = Kernel.Tag.ViewerTagManager.GetTagProperty(
														new ServiceCommonTypes.Tags.TagKey(tokenTag.Name, (byte)4), false);
										if (qualityProp != null && qualityProp.ValueInt != 192)
										{
											retval = "----";
											// This break leaves the whole switch section, so
											// "----" skips both expression evaluation and language
											// translation.
											break;
										}
									}
								}
							}

							// decimal_flag is false only for Prop.Index 9 or 10 and true for every
							// other index.
							textItem.Text.decimal_flag = !(Prop.Index == 10 || Prop.Index == 9);
							retval = textItem.Text.ExecuteExpression(new object[] { Prop.Type, Prop, Index });
						}

						if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
							retval = Kernel.Helpers.LanguageHelper.GetLanguageValue(retval.ToString());
					}
					else if (value != null && textItem.CheckEsign(value.ToString()))
					{
						textItem.Text.Expression = value.ToString();
						Prop.Value = value;

						// Compares ignoring case, so typing "abc" over a stored "ABC" raises
						// nothing; if the tag stores "1.50" as a number that reads back as "1.5",
						// the UpdateTextBox handlers are raised so the control can show the stored
						// form.
						if (Prop.Value != null && Prop.Value.ToString().ToUpper() != value.ToString().ToUpper())
						{
							if (this.mUpdateContentControl != null)
								this.mUpdateContentControl(this);
						}
					}
					break;
				}

				// When the SelectedItem expression is something other than plain "val" and
				// compiled, reads and writes go to the first tag property it references for this
				// row instead of Prop.
				case "Combo_Item":
				{
					GItemComboBox comboItem = MultiTagItem.GraphicObject as GItemComboBox;
					if (comboItem == null)
						break;

					Kernel.Tag.ITagProperty itemProp = Prop;
					if (comboItem.SelectedItem.Expr != null && comboItem.SelectedItem.Expr != "val" && comboItem.SelectedItem.LogicalExpr != null)
					{
						Kernel.Tag.ITagProperty[] cont = comboItem.SelectedItem.LogicalExpr.GetTagProperties(new object[] { Index });
						if (cont.Length != 0)
							itemProp = cont[0];
					}

					if (getting)
					{
						retval = comboItem.SelectedItem.ExecuteExpression(new object[] { itemProp.Type, itemProp, Index });
						bool found = false;

						if (mGetGridCellMethod != null)
						{
							DataGridCell cell = mGetGridCellMethod(this);
							if (cell != null)
							{
								ComboBox cb = WPFHelper.FindVisualChild<ComboBox>(cell);
								if (cb != null)
								{
									// An empty ComboBox is matched against the item's own
									// ComboItemsSource and gets its SelectedValue set to the text;
									// retval stays the raw expression result in that case.
									if (cb.Items.Count <= 0)
									{
										foreach (ComboBoxItem item in comboItem.ComboItemsSource)
										{
											if (item.Content.ToString() == retval.ToString())
											{
												found = true;
												break;
											}
										}

										if (found)
											cb.SelectedValue = retval.ToString();
									}
									else if (cb.SelectedItem is ComboBoxItem && ((ComboBoxItem)cb.SelectedItem).Content.ToString() == retval.ToString())
									{
										retval = cb.SelectedItem;
										found = true;
									}
									else
									{
										foreach (ComboBoxItem item in cb.Items)
										{
											if (item.Content.ToString() == retval.ToString())
											{
												retval = item;
												found = true;
												break;
											}
										}
									}
								}
							}
						}

						// With no cell handler, no cell, no ComboBox or no matching text, null is
						// returned and the bound selection is cleared.
						if (!found)
							retval = null;
					}
					else if (value != null)
					{
						// A ComboBoxItem is unwrapped to its Content; a GItemComboBoxItem is
						// compared and written by its ItemValue, any other value by its text.
						if (value is ComboBoxItem)
							value = ((ComboBoxItem)value).Content;

						if (value is GItemComboBoxItem)
						{
							GItemComboBoxItem newItem = value as GItemComboBoxItem;
							if (itemProp.ValueString != newItem.ItemValue)
							{
								if (comboItem.CheckEsign(newItem.ItemValue))
								{
									itemProp.Value = newItem.ItemValue;
									comboItem.SelectedItem.Expression = newItem.ItemValue;
								}
								else
								{
									// A failed e-sign check writes nothing and marks the combo so
									// the change can be treated as refused.
									comboItem.ChangedCanceledByEsign = true;
								}
							}
						}
						else if (itemProp.ValueString != value.ToString())
						{
							if (comboItem.CheckEsign(value.ToString()))
							{
								itemProp.Value = value;
								comboItem.SelectedItem.Expression = value.ToString();
							}
							else
							{
								comboItem.ChangedCanceledByEsign = true;
							}
						}
					}
					break;
				}

				// Same tag choice and write rules as "Combo_Item", but driven by the SelectedIndex
				// expression.
				case "Combo_Index":
				{
					GItemComboBox indexCombo = MultiTagItem.GraphicObject as GItemComboBox;
					if (indexCombo == null)
						break;

					Kernel.Tag.ITagProperty indexProp = Prop;
					if (indexCombo.SelectedIndex.Expr != null && indexCombo.SelectedIndex.Expr != "val" && indexCombo.SelectedIndex.LogicalExpr != null)
					{
						Kernel.Tag.ITagProperty[] cont = indexCombo.SelectedIndex.LogicalExpr.GetTagProperties(new object[] { Index });
						if (cont.Length != 0)
							indexProp = cont[0];
					}

					if (getting)
					{
						object result = indexCombo.SelectedIndex.ExecuteExpression(new object[] { indexProp.Type, indexProp, Index });
						int selIndex;
						// An index past the list becomes -1: with 3 items a result of "5" gives
						// "-1" and "1" stays "1". Text that does not parse leaves selIndex at 0,
						// so "0" is returned; the result is always a string.
						if (int.TryParse(result.ToString(), out selIndex) && selIndex >= indexCombo.ItemsForComboBox.Count)
							selIndex = -1;
						retval = selIndex.ToString();
					}
					else if (value != null)
					{
						if (value is GItemComboBoxItem)
						{
							GItemComboBoxItem newItem = value as GItemComboBoxItem;
							if (indexProp.ValueString != newItem.ItemValue)
							{
								if (indexCombo.CheckEsign(newItem.ItemValue))
								{
									indexProp.Value = newItem.ItemValue;
									indexCombo.SelectedIndex.Expression = newItem.ItemValue;
								}
								else
								{
									indexCombo.ChangedCanceledByEsign = true;
								}
							}
						}
						else if (indexProp.ValueString != value.ToString())
						{
							if (indexCombo.CheckEsign(value.ToString()))
							{
								indexProp.Value = value;
								indexCombo.SelectedIndex.Expression = value.ToString();
							}
							else
							{
								indexCombo.ChangedCanceledByEsign = true;
							}
						}
					}
					break;
				}

				// Getter only; the row Index is stored in CurrentIndex before ComboItemsSource is
				// read, and a set does nothing.
				case "Combo_Source":
				{
					GItemComboBox sourceCombo = MultiTagItem.GraphicObject as GItemComboBox;
					if (sourceCombo != null && getting)
					{
						sourceCombo.CurrentIndex = Index;
						retval = sourceCombo.ComboItemsSource;
					}
					break;
				}

				case "Image_DynSrc":
				{
					GItemImage dynImage = MultiTagItem.GraphicObject as GItemImage;
					if (dynImage == null)
						break;

					// The getter evaluates the dynamic image expression, while a set changes the
					// static source file instead.
					if (getting)
						retval = ((GItemExpr)dynImage.DynamicImages.DynamicExpression).ExecuteExpression(new object[] { Prop.Type, Prop, Index });
					else if (value != null)
						dynImage.SrcFile.SourceFile = value.ToString();
					break;
				}

				case "Image_SrcFile":
				{
					GItemImage srcImage = MultiTagItem.GraphicObject as GItemImage;
					if (srcImage == null)
						break;

					// Returns null when no source file is set; otherwise a read-only stream opened
					// on the file's path.
					if (getting)
					{
						if (!string.IsNullOrEmpty(srcImage.SrcFile.SourceFile))
							retval = Kernel.Helpers.Paths.GetStream(srcImage.SrcFile.Path, System.IO.FileMode.Open, System.IO.FileAccess.Read, true, true);
					}
					else if (value != null)
					{
						srcImage.SrcFile.SourceFile = value.ToString();
					}
					break;
				}

				// Serves get and set alike and returns the image list used to map expression
				// results to images.
				case "Image_DynImages":
					retval = ((GItemImage)MultiTagItem.GraphicObject).DynamicImages.DynamicImage;
					break;

				// Same "----" and decimal_flag rules as "Text_Text", without the WasDefaulColumn
				// shortcut. A set has no e-sign check and writes the tag only when the check box
				// Value expression is plain "val"; the Text expression is always replaced.
				case "CheckBox_Text":
				{
					GItemCheckBox checkBoxText = MultiTagItem.GraphicObject as GItemCheckBox;
					if (checkBoxText == null)
						break;

					if (getting)
					{
						if (Prop.Index == 0)
						{
							ServiceCommonTypes.Tags.TagKey tokenTag = Prop.Tag as ServiceCommonTypes.Tags.TagKey;
							if (tokenTag != null)
							{
								Kernel.Tag.ITagProperty flagProp = Kernel.Tag.ViewerTagManager.GetTagProperty(
												new ServiceCommonTypes.Tags.TagKey(tokenTag.Name, (byte)116), false);
								if (flagProp == null || !flagProp.ValueBool)
								{
									Kernel.Tag.ITagProperty qualityProp = Kernel.Tag.ViewerTagManager.GetTagProperty(
													new ServiceCommonTypes.Tags.TagKey(tokenTag.Name, (byte)4), false);
									if (qualityProp != null && qualityProp.ValueInt != 192)
									{
										retval = "----";
										break;
									}
								}
							}
						}

						checkBoxText.Text.decimal_flag = !(Prop.Index == 10 || Prop.Index == 9);
						retval = checkBoxText.Text.ExecuteExpression(new object[] { Prop.Type, Prop, Index });

						if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
							retval = Kernel.Helpers.LanguageHelper.GetLanguageValue(retval.ToString());
					}
					else if (value != null)
					{
						if (checkBoxText.Value.Expr == "val")
							Prop.Value = value;
						checkBoxText.Text.Expression = value.ToString();
					}
					break;
				}

				case "CheckBox_IsChecked":
				{
					GItemCheckBox chkObj = MultiTagItem.GraphicObject as GItemCheckBox;
					if (chkObj == null)
						break;

					if (getting)
					{
						// Getter turns the Value expression result into a bool: with a plain "val"
						// expression an INT tag is checked unless the text is "0", a REAL tag
						// unless it matches zero as formatted below, and other cases go through
						// bool.TryParse, which leaves false for text that does not parse.
						chkObj.Value.decimal_flag = !(Prop.Index == 10 || Prop.Index == 9);
						object res = chkObj.Value.ExecuteExpression(new object[] { Prop.Type, Prop, Index });
						bool isChecked;

						if (chkObj.Value.Expr == "val" && Prop.Type == Kernel.Tag.EnumTagType.INT)
						{
							isChecked = res.ToString() != "0";
						}
						else if (chkObj.Value.Expr == "val" && Prop.Type == Kernel.Tag.EnumTagType.REAL)
						{
							var dConv = new WPFHelpers.Converters.ExponentialToDoubleConverter();
							int decToUse = ProjectSettingsHandler.Decimals;
							// The viewer's own decimal count overrides the project default, so
							// zero is formatted as the viewer shows it; if zero renders as "0.00",
							// a result of "0.00" is unchecked.
							if (chkObj.ParentObject is MultiTagViewer)
							{
								decToUse = ((MultiTagViewer)chkObj.ParentObject).NumberOfDecimals.Value;
							}
							string resZero = dConv.Convert(0, typeof(double), decToUse, System.Threading.Thread.CurrentThread.CurrentCulture).ToString();
							isChecked = res.ToString() != resZero;
						}
						else
						{
							bool.TryParse(res.ToString(), out isChecked);
						}

						retval = isChecked;
					}
					else if (value != null && chkObj.CheckEsign(value.ToString()))
					{
						// Numeric tags behind a plain "val" expression are written as 1 or 0, and
						// the expression gets the same digit, so "True" stores 1 and any other
						// text stores 0.
						if (chkObj.Value.Expr == "val" && (Prop.Type == Kernel.Tag.EnumTagType.INT || Prop.Type == Kernel.Tag.EnumTagType.REAL))
						{
							bool isChecked;
							bool.TryParse(value.ToString(), out isChecked);
							if (isChecked)
							{
								Prop.Value = 1;
								chkObj.Value.Expression = "1";
							}
							else
							{
								Prop.Value = 0;
								chkObj.Value.Expression = "0";
							}
						}
						else
						{
							if (chkObj.Value.Expr == "val")
								Prop.Value = value;
							chkObj.Value.Expression = value.ToString();
						}
					}
					break;
				}

				// Date and time formats from the project settings, joined by one space.
				case "CheckBox_StringFormat":
					if (MultiTagItem.GraphicObject is GItemCheckBox)
						retval = ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat;
					break;

				// When the background source is plain "val", by its Expression or its compiled
				// source code, the text item's Text expression is evaluated with the tag's string
				// value. Otherwise the background source is evaluated with its own expression
				// text. A set writes the tag value in both cases.
				case "Text_Background":
				{
					GItemExpr expr;
					string exprArg;
					if (MultiTagItem.BackgroundDynamicSource.Expression.Equals("val")
						|| (MultiTagItem.BackgroundDynamicSource.LogicalExpr != null && ((Kernel.Logic.ILogicalUnit)MultiTagItem.BackgroundDynamicSource.LogicalExpr).SourceCode.Equals("val")))
					{
						expr = ((GItemText)MultiTagItem.GraphicObject).Text;
						exprArg = Prop.ValueString;
					}
					else
					{
						expr = MultiTagItem.BackgroundDynamicSource;
						exprArg = MultiTagItem.BackgroundDynamicSource.Expression;
					}

					if (expr != null)
					{
						if (getting)
							retval = expr.ExecuteExpression(new object[] { Prop.Type, exprArg, Index });
						else
							Prop.Value = value;
					}
					break;
				}

				case "Text_DynamicColors":
					retval = MultiTagItem.Background.DynamicColors;
					break;

				// Same "----" and decimal_flag rules as "CheckBox_Text"; a set writes the tag with
				// no e-sign or null check.
				case "Button_Text":
				{
					GItemButton buttonItem = MultiTagItem.GraphicObject as GItemButton;
					if (buttonItem == null)
						break;

					if (getting)
					{
						if (Prop.Index == 0)
						{
							ServiceCommonTypes.Tags.TagKey tokenTag = Prop.Tag as ServiceCommonTypes.Tags.TagKey;
							if (tokenTag != null)
							{
								Kernel.Tag.ITagProperty flagProp = Kernel.Tag.ViewerTagManager.GetTagProperty(
												new ServiceCommonTypes.Tags.TagKey(tokenTag.Name, (byte)116), false);
								if (flagProp == null || !flagProp.ValueBool)
								{
									Kernel.Tag.ITagProperty qualityProp = Kernel.Tag.ViewerTagManager.GetTagProperty(
													new ServiceCommonTypes.Tags.TagKey(tokenTag.Name, (byte)4), false);
									if (qualityProp != null && qualityProp.ValueInt != 192)
									{
										retval = "----";
										break;
									}
								}
							}
						}

						buttonItem.Text.decimal_flag = !(Prop.Index == 10 || Prop.Index == 9);
						retval = buttonItem.Text.ExecuteExpression(new object[] { Prop.Type, Prop, Index });

						if (Kernel.Helpers.LanguageHelper.IsLanguageEnabled)
							retval = Kernel.Helpers.LanguageHelper.GetLanguageValue(retval.ToString());
					}
					else
					{
						Prop.Value = value;
					}
					break;
				}

				case "Button_StringFormat":
					if (MultiTagItem.GraphicObject is GItemButton)
						retval = ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat;
					break;
			}

			// Removes the handler added for the write; delegates compare by target and method, so
			// the new instance matches the one added before the switch.
			if (!getting)
				Kernel.Tag.TagProperty.GetEngineNameEvent -= new Kernel.Tag.TagProperty.GetEngineName(GetEngineInfo);

			return retval;
		}

		/// <summary>
		/// Builds the engine info once. The engine and name come from the graphic object's parent
		/// when that parent is an AbstractGObject: document "Main" with object "Grid1" gives
		/// "Main_Grid1", and no document gives just "Grid1". Without such a parent the engine is
		/// null and Info is "MultiTagViewer".
		/// </summary>
		private Kernel.Engine.EngineInfo GetEngineInfo()
		{
			if (this._engInfo == null)
			{
				Kernel.Engine.IEngine temp = null;
				string s = "MultiTagViewer";
				IGraphicObject g = (this.MultiTagItem != null && this.MultiTagItem.GraphicObject != null)
											           ? this.MultiTagItem.GraphicObject.ParentObject
											           : (IGraphicObject)null;
				AbstractGObject target = g as AbstractGObject;

				if (target != null)
				{
					temp = target.Engine;
					s = ((target.ParentDocument == null) ? "" : (target.ParentDocument.Name + "_")) + target.Name.Text;
				}

				this._engInfo = new Kernel.Engine.EngineInfo(temp);
				this._engInfo.Info = s;
			}
			return this._engInfo;
		}

		/// <summary>
		/// Events whose Info is not a non-empty string are ignored; any other event makes all
		/// indexer bindings read again.
		/// </summary>
		public void ProcessEvent(Kernel.Tag.IEvent ev)
		{
			if (String.IsNullOrEmpty(ev.Info as string)) {
				return;
            } else {
				SetChanged("Item[]");
			}
		}

		#region IPropertyContainer Members

		public event PropertyChangedEventHandler PropertyChanged;

		public void SetChanged( string prop )
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(prop));
		}

		/// <summary>
		/// Removes any handler with the same method before adding, so registering twice leaves one
		/// subscription. Matching uses the method only, so the same method bound to another
		/// instance is removed as well.
		/// </summary>
		public virtual void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if(PropertyChanged != null)
				UnregisterOnPropertyChanged(handler);

			PropertyChanged += handler;
		}

		public virtual void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged == null)
				return;

			// Loops over a snapshot of the invocation list, so removing entries does not disturb
			// the loop.
			Delegate[] calls = PropertyChanged.GetInvocationList();
			for (int i = 0; i < calls.Length; i++)
			{
				Delegate d = calls[i];
				if (d.Method == handler.Method)
					PropertyChanged -= (PropertyChangedEventHandler)d;
			}
		}

		/// <summary>
		/// Same register-once rule as RegisterOnPropertyChanged, for the UpdateTextBox handlers.
		/// </summary>
		public virtual void RegisterOnUpdateTextBoxEvent(UpdateTextBox handler)
		{
			if(mUpdateContentControl != null)
			  UnregisterOnUpdateTextBoxEvent(handler);
			mUpdateContentControl += handler;
		}

		public virtual void UnregisterOnUpdateTextBoxEvent(UpdateTextBox handler)
		{
			if (mUpdateContentControl == null)
			{
				return;
			}

			Delegate[] calls = mUpdateContentControl.GetInvocationList();
			for (int i = 0; i < calls.Length; i++)
			{
				Delegate d = calls[i];
				if (d.Method == handler.Method)
					mUpdateContentControl -= (UpdateTextBox)d;
			}
		}

		/// <summary>
		/// Same register-once rule, for the grid cell handler; only the last handler's cell is used
		/// when a multicast delegate returns.
		/// </summary>
		public virtual void RegisterOnGetGridCellEvent(GetGridCellHandler handler)
		{
			if(mGetGridCellMethod != null)
			  UnregisterOnGetGridCellEvent(handler);
			mGetGridCellMethod += handler;
		}

		public virtual void UnregisterOnGetGridCellEvent(GetGridCellHandler handler)
		{
			if (mGetGridCellMethod == null)
			{
				return;
			}

			Delegate[] calls = mGetGridCellMethod.GetInvocationList();
			for (int i = 0; i < calls.Length; i++)
			{
				Delegate d = calls[i];
				if (d.Method == handler.Method)
					mGetGridCellMethod -= (GetGridCellHandler)d;
			}
		}

		/// <summary>
		/// Forwards the subscription to the graphic object. Quality is subscribed only for a path
		/// of "Value" or one ending in ".Value", so "Motor.Value" qualifies and "Motor.ValueX" does
		/// not.
		/// </summary>
		public void Subscribe(Kernel.Engine.IEngine eng, bool activate)
		{
			if (MultiTagItem != null)
			{
				if (MultiTagItem.GraphicObject != null)
				{
					((IPropertyContainer)MultiTagItem.GraphicObject).Subscribe(eng, activate);

					if (MultiTagItem.InternalPath == "Value" || MultiTagItem.InternalPath.EndsWith(".Value"))
					{
						MultiTagItem.GraphicObject.SubscribeQuality(eng, activate, Prop);
					}

					// On activation a combo box component is given the current SelectedItem
					// expression text as its selection.
					if (activate)
					{
						var comboItem = MultiTagItem.GraphicObject as GItemComboBox;
						if (comboItem != null)
						{
							var cmb = MultiTagItem.GraphicObject.Component as ComboBox;
							if (cmb != null)
								cmb.SelectedItem = comboItem.SelectedItem.Expression;
						}
					}
				}
			}
		}
		#endregion

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// A second call does nothing. unhookOnPropertyChanged runs before _multiTagItem is cleared
		/// because it reads MultiTagItem.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_isDisposed)
				return;

			if (disposing)
			{
				unhookOnPropertyChanged();
				mMouseWhileTimer?.Dispose();
				mMouseWhileTimer = null;
				_engInfo?.Dispose();
				_engInfo = null;
				_multiTagItem?.Dispose();
				_multiTagItem = null;
				_prop = null;
			}

			_isDisposed = true;
		}
	}
}
