/*
 * Exposes a GListBox to scripts by reaching its WPF ListBox, which is the first child of a Grid,
 * and running most reads and writes on the component's dispatcher. The constructor accepts a Grid
 * or a ContentControl that wraps one, but the property accessors act only when the component is
 * itself a Grid. The property accessors swallow exceptions and fall back to defaults, while the
 * insert and remove methods hand straight off to GListBox. The selection setters change the live
 * ListBox only when the object is subscribed; otherwise the value is stored as an OnOpenValue on
 * the GListBox.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects;

namespace ListBoxScripting {
  internal class ListBoxScriptObject : RotatableScriptBase.RotatableScriptObject, Graphics.Objects.ScriptObjects.IListBox, Graphics.Objects.ScriptObjects.IAbstractGObjectRotatable, Graphics.Objects.ScriptObjects.IAbstractGObject {

    private GListBox gObject;

    /// <summary>
    /// Overrides the highlight brushes in the ListBox's own resources, so only this list's
    /// selected-item colours change. Each key is added only if absent, because adding an existing
    /// key to a ResourceDictionary throws, and brushes already placed there are kept.
    /// </summary>
    public ListBoxScriptObject(Graphics.Objects.GListBox gObject) : base(gObject) {
      this.gObject = gObject;
      if (this.gObject.Component is Grid) {
        if (!((ListBox)((Grid)this.gObject.Component).Children[0]).Resources.Contains(SystemColors.HighlightBrushKey)) {
          ((ListBox)((Grid)this.gObject.Component).Children[0]).Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(Color.FromRgb(157, 167, 195)));
        }

        if (!((ListBox)((Grid)this.gObject.Component).Children[0]).Resources.Contains(SystemColors.HighlightTextBrushKey)) {
          ((ListBox)((Grid)this.gObject.Component).Children[0]).Resources.Add(SystemColors.HighlightTextBrushKey, Brushes.Black);
        }
      } else {
        // The component is not a Grid here, so the Grid is taken from a ContentControl's Content;
        // any other shape throws an invalid cast out of the constructor.
        if (!((ListBox)((Grid)((ContentControl)this.gObject.Component).Content).Children[0]).Resources.Contains(SystemColors.HighlightBrushKey)) {
          ((ListBox)((Grid)((ContentControl)this.gObject.Component).Content).Children[0]).Resources.Add(SystemColors.HighlightBrushKey, new SolidColorBrush(Color.FromRgb(157, 167, 195)));
        }

        if (!((ListBox)((Grid)((ContentControl)this.gObject.Component).Content).Children[0]).Resources.Contains(SystemColors.HighlightTextBrushKey)) {
          ((ListBox)((Grid)((ContentControl)this.gObject.Component).Content).Children[0]).Resources.Add(SystemColors.HighlightTextBrushKey, Brushes.Black);
        }
      }
    }

    public System.Collections.Generic.List<string> Items {
      // Reads on the dispatcher, like the other accessors. Any failure, or a component that is
      // not a Grid, yields an empty list; a null item content becomes an empty string.
      get {
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        this.gObject.Component.Dispatcher.Invoke(() => {
        try {
          if (this.gObject.Component is Grid && ((Grid)this.gObject.Component).Children.Count > 0) {
            foreach (ListBoxItem item in ((ListBox)((Grid)this.gObject.Component).Children[0]).Items) {
              list.Add((item.Content ?? "").ToString());
            }
          }
        } catch { }
        });
        return list;
      }

      set {
        this.gObject.Component.Dispatcher.Invoke(() => {
          try {
            // A null or empty list leaves the current items untouched, so scripts cannot clear the
            // list through this setter.
            if (value != null && value.Count > 0 && this.gObject.Component is Grid) {
              switch (((Grid)this.gObject.Component).Children.Count) {
                case 0:
                  break;

                // The GListBox text dictionary is cleared along with the ListBox items, so both
                // rebuild together. Each string then goes in at its own index, so ["A","B"] yields
                // A at 0 and B at 1.
                default:
                  ((GListBox)this.gObject).ClearItemTextDictionary();
                  ((ListBox)((Grid)this.gObject.Component).Children[0]).Items.Clear();

                  for (var i = 0; i < value.Count; i++) {
                    ((GListBox)this.gObject).InsertItem(null, value[i], null, i);
                  }

                  break;
              }
            }
          } catch { }
        });
      }
    }

    public int SelectedIndex {
      get {
        // The value 0 is returned when the component is not a Grid, has no children or throws, so
        // it cannot be told apart from a real selection of the first item.
        int rval = 0;

        this.gObject.Component.Dispatcher.Invoke(() => {
          try {
            if (this.gObject.Component is Grid) {
              switch (((Grid)this.gObject.Component).Children.Count) {
                case 0:
                  break;

                default:
                  rval = ((ListBox)((Grid)this.gObject.Component).Children[0]).SelectedIndex;

                  break;
              }
            }
          } catch { }
        });

        return rval;
      }

      set {
        this.gObject.Component.Dispatcher.Invoke(() => {
          try {
            if (this.gObject.Component is Grid) {
              switch (((Grid)this.gObject.Component).Children.Count) {
                case 0:
                  break;

                default:
                  // When not subscribed, the index is stored as text, so 3 becomes "3" in
                  // OnOpenValue rather than changing the ListBox.
                  if (this.gObject.IsSubscribed) {
                    ((ListBox)((Grid)this.gObject.Component).Children[0]).SelectedIndex = value;
                  } else {
                    ((GListBox)this.gObject).SelectedIndex.OnOpenValue = value.ToString();
                  }

                  break;
              }
            }
          } catch { }
        });
      }
    }

    public string SelectedText {
      get {
        // The result stays "" when nothing is selected, when the selected item is not a
        // ListBoxItem, or when its content is null.
        string rval = "";
        this.gObject.Component.Dispatcher.Invoke(() => {
        try {
          if (this.gObject.Component is Grid) {
            switch (((Grid)this.gObject.Component).Children.Count) {
              case 0:
                break;

              default:
                var SelectedListBoxItem = ((ListBox)((Grid)this.gObject.Component).Children[0]).SelectedItem as ListBoxItem;

                if (SelectedListBoxItem != null && SelectedListBoxItem.Content != null) {
                  rval = ((ContentControl)SelectedListBoxItem).Content.ToString();
                }

                break;
            }
          } else {
            rval = "";
          }
        } catch (Exception) {
        }
        });

        return rval;
      }

      set {
        this.gObject.Component.Dispatcher.Invoke(() => {
          try {
            if (this.gObject.Component is Grid && ((Grid)this.gObject.Component).Children.Count > 0) {
              var LB = ((ListBox)((Grid)this.gObject.Component).Children[0]);

              if (this.gObject.IsSubscribed) {
                // Walks the items in order and selects the first whose content text equals value;
                // with items "A","B","B" and value "B", index 1 is chosen and the loop stops.
                for (int i = 0; i < LB.Items.Count; i++) {
                  var li = LB.Items[i] as ListBoxItem;
                  if (li != null && li.Content != null && li.Content.ToString() == value) {
                    LB.SelectedIndex = i;
                    break;
                  }

                  LB.SelectedValue = value;
                }
              } else {
                ((GListBox)this.gObject).SelectedText.OnOpenValue = value;
              }
            }
          } catch { }
        });
      }
    }

    public string FontColor {
      get {
        string rval = null;

        // Reads the stored brush directly, without the dispatcher, and returns "" if conversion
        // fails.
        try {
          BrushConverter foreground = new BrushConverter();
          rval = (string)foreground.ConvertToString(((GListBox)this.gObject).Foreground.SelectedBrush);

          // BrushConverter writes a solid colour as #AARRGGBB; dropping the first three characters
          // removes "#" and the alpha, so "#FF1E90FF" becomes "#1E90FF". A shorter string is
          // returned unchanged.
          if (rval.Length > 3) {
            rval = "#" + rval.Substring(3);
          }
        } catch (Exception) {
        }

        return rval ?? "";
      }

      set {
        // An unparsable colour string throws inside ConvertFromString and is caught, so neither
        // the stored brush nor any item changes.
        this.gObject.Component.Dispatcher.Invoke(() => {
          try {
            (this.gObject as Graphics.Objects.GListBox).Foreground.SelectedBrush = (new BrushConverter()).ConvertFromString(value) as SolidColorBrush;
            if (this.gObject.Component is Grid && ((Grid)this.gObject.Component).Children[0] is ListBox) {
              // The loop bound comes from the GListBox's LBItems count, not from the ListBox, and
              // each ListBoxItem gets its own foreground because item-level values take precedence
              // over the list's.
              for (int i = 0; i < ((GListBox)this.gObject).LBItems.Count; i++) {
                var li = ((ListBox)((Grid)this.gObject.Component).Children[0]).Items.GetItemAt(i) as ListBoxItem;
                if (li != null) {
                  li.Foreground = (new BrushConverter()).ConvertFromString(value) as SolidColorBrush;
                }
              }
            }
          } catch { }
        });
      }
    }

    /// <summary>
    /// Adds value as literal item text, with the from-tag flag false, no sub-group and no blank
    /// item.
    /// </summary>
    public void InsertItem(string value) {
      this.gObject.Component.Dispatcher.Invoke(() => {
        ((GListBox)this.gObject).InsertRuntimeItems(value, "", false, false);
      });
    }

    /// <summary>
    /// Each tag overload passes the from-tag flag as true, so tagPath is read as a tag source
    /// rather than item text. Missing arguments default to an empty sub-group and no blank item.
    /// </summary>
    public void InsertItemsFromTag(string tagPath, bool AddBlankItem) {
      this.gObject.Component.Dispatcher.Invoke(() => {
        ((GListBox)this.gObject).InsertRuntimeItems(tagPath, "", true, AddBlankItem);
      });
    }

    public void InsertItemsFromTag(string tagPath) {
      this.gObject.Component.Dispatcher.Invoke(() => {
        ((GListBox)this.gObject).InsertRuntimeItems(tagPath, "", true, false);
      });
    }

    public void InsertItemsFromTag(string tagPath, string subGrp) {
      this.gObject.Component.Dispatcher.Invoke(() => {
        ((GListBox)this.gObject).InsertRuntimeItems(tagPath, subGrp, true, false);
      });
    }

    public void InsertItemsFromTag(string tagPath, string subGrp, bool AddBlankItem) {
      this.gObject.Component.Dispatcher.Invoke(() => {
        ((GListBox)this.gObject).InsertRuntimeItems(tagPath, subGrp, true, AddBlankItem);
      });
    }

    /// <summary>
    /// The remove methods only marshal to the dispatcher and catch nothing, unlike the property
    /// accessors, so an exception from GListBox reaches the caller.
    /// </summary>
    public void RemoveSelectedItem() {
      this.gObject.Component.Dispatcher.Invoke(() => ((GListBox)this.gObject).RemoveSelectedItem());
    }

    public void RemoveItem(int index) {
      this.gObject.Component.Dispatcher.Invoke(() => ((GListBox)this.gObject).RemoveItemAt(index));
    }

    public void RemoveAllItems() {
      this.gObject.Component.Dispatcher.Invoke(() => ((GListBox)this.gObject).RemoveAllItems());
    }
  }
}
