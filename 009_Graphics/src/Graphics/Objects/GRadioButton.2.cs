/*
 * Routes property-change notifications from the radio button's sub-objects to its WPF visual, and
 * records each change under a property name through SetChanged. HandlePropertyChanged compares the
 * sender with each sub-object in turn, and the first match returns. The visual is a Grid whose
 * first child is the RadioButton. ContentControlComponent is used when it is set, and Component
 * otherwise. Senders that match none of the branches fall through to base.ProcessPropertyChanged.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GRadioButton : AbstractGObjectWithActionRotatable, ICloneable, INumberOfDecimals, IEventHandler, IScriptSetText
    {
        #region Event handlers

        /// <summary>
        /// Identifies the source by reference. Foreground is tested before Foreground.Expression,
        /// and Background and SelectionBorder follow the same order, so a change raised by a brush
        /// object is handled as a static brush change.
        /// </summary>
        private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Until the component exists there is no visual to update, so every notification is
            // dropped, including those the base class would handle.
            if (_component == null)
            {
                return;
            }
            // Notifications named IsCommonPropertyEqual or Error are ignored for every sender.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }
            if (e.PropertyName == "Error")
            {
                return;
            }

            // Text and font changes both rebuild the button through UpdateRadioButton before
            // deciding what to report.
            if (sender == _iDynamicText || sender == FontFamily)
            {
                UpdateRadioButton();
                // An AcceptReservedWords change only needs the rebuild. It is raised on the
                // dynamic text itself, for example when the Tag branch sets
                // ValueIfSelected.AcceptReservedWords, and it is not reported as a Text or Format
                // change.
                if ((e.PropertyName == "AcceptReservedWords"))
                {
                    return;
                }
                if (sender == _iDynamicText)
                {
                    SetChanged("Text");
                    return;
                }

                // A negative FamilyIndex (a family that is not installed) keeps the current family.
                if (FontFamily.FamilyIndex >= 0) ContentControl.FontFamily = FontFamily.FontFamilyCollection.ElementAt(FontFamily.FamilyIndex);
                // A font family change is reported as Format even when the family index is
                // negative and the font is left unchanged.
                SetChanged("Format");
                return;
            }

            if (sender == Tag)
            {
                // The tag expression is rewritten or examined only while the object is not
                // subscribed.
                if (!IsSubscribed)
                {
                    // A non-empty expression with no leading "@" and no '#' is treated as a bare
                    // tag name and gains the prefix, so "Pump1" becomes "@Pump1".
                    if (!string.IsNullOrEmpty(Tag.Expression) && !Tag.Expression.StartsWith("@") && Tag.Expression.IndexOf('#') == -1)
                    {
                        // InUndoRedo stays true only while the expression is rewritten here. It is
                        // reset after the alarm check.
                        Tag.InUndoRedo = true;
                        Tag.Expression = "@" + Tag.Expression;
                        using TagEnumerator d = new TagEnumerator(Tag.Expression, ParentDocument.ScreenTags.Dic);
                        bool isAlarm = false;
                        // Only the first item the enumerator yields is checked. It must parse with
                        // NoError before the tag lookup is attempted.
                        if (d.MoveNext() && d.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                        {
                            GeneralTagEnumerator getTag = new GeneralTagEnumerator(Tag.Expression, null);
                            ITypeString tts = getTag.FindTag(d.Current);
                            getTag.Dispose();
                            // A tag counts as an alarm only if the lookup finds it and its
                            // StringType is exactly "Alarm". A null result leaves the value false.
                            isAlarm = tts != null && tts.StringType == "Alarm";
                        }
                        // Reserved words in the selected value are allowed only for alarm tags,
                        // and the flag is cleared for any other tag.
                        ValueIfSelected.AcceptReservedWords = isAlarm;
                        Tag.InUndoRedo = false;
                    }
                    else if (Tag.Expression.StartsWith("@"))
                    {
                        using TagEnumerator h = new TagEnumerator(Tag.Expression, ParentDocument.ScreenTags.Dic);
                        bool isAlarm = false;
                        // Runs the same alarm check for an expression that already starts with
                        // "@", without rewriting it or touching InUndoRedo.
                        if (h.MoveNext() && h.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                        {
                            GeneralTagEnumerator tteAlarm = new GeneralTagEnumerator(Tag.Expression, null);
                            ITypeString ttes = tteAlarm.FindTag(h.Current);
                            tteAlarm.Dispose();
                            isAlarm = ttes != null && ttes.StringType == "Alarm";
                        }
                        ValueIfSelected.AcceptReservedWords = isAlarm;
                    }
                }

                // Runs for every tag change, whether subscribed or not.
                UpdateRadioButton();
                SetChanged("Tag");
                return;
            }

            if (sender == ValueIfSelected)
            {
                // While subscribed and checked, a new selected value is copied into the tag
                // expression, unless the tag's logical expression is missing or is a string
                // constant.
                if (IsSubscribed && Tag.LogicalExpr != null && !Tag.LogicalExpr.IsStringConstant && ContentControl.IsChecked.Value)
                {
                    Tag.Expression = ValueIfSelected.Expression;
                }

                UpdateRadioButton();
                SetChanged("ValueIfSelected");
                return;
            }

            if (sender == Esign)
            {
                SetChanged("Esign");
                return;
            }

            if (sender == Foreground)
            {
                // The foreground is applied to the RadioButton child, not to the surrounding Grid.
                if ((ContentControlComponent != null))
                {
                    ((RadioButton)((Grid)ContentControlComponent).Children[0]).Foreground = Foreground.SelectedBrush;
                }
                else
                {
                    ((RadioButton)((Grid)Component).Children[0]).Foreground = Foreground.SelectedBrush;
                }
                SetChanged("Foreground");
                return;
            }

            if (sender == Foreground.Expression)
            {
                // A dynamic brush is applied only when conversion yields a brush. DynamicChanged
                // is set only in that case, but the change is reported either way.
                if ((Foreground.IsDynamic == true))
                {
                    Brush selectedBrush = Foreground.ConvertToBrush(true);
                    if (selectedBrush != null)
                    {
                        if ((ContentControlComponent != null))
                        {
                            ((RadioButton)((Grid)ContentControlComponent).Children[0]).Foreground = selectedBrush;
                        }
                        else
                        {
                            ((RadioButton)((Grid)Component).Children[0]).Foreground = selectedBrush;
                        }
                        Foreground.DynamicChanged = true;
                    }
                }

                SetChanged("Foreground.Expression");
                return;
            }

            if (sender == Background)
            {
                if ((ContentControlComponent != null))
                {
                    ((Grid)ContentControlComponent).Background = Background.SelectedBrush;
                    // After the Grid's background is set, a refresh is queued on the dispatcher.
                    // It is skipped if DispatcherObject is null.
                    DispatcherObject?.InvokeAsync(new Action(RefreshContentBackground));
                }
                else
                {
                    ((Grid)Component).Background = Background.SelectedBrush;
                    DispatcherObject?.InvokeAsync(new Action(RefreshComponentBackground));
                }
                SetChanged("Background");
                return;
            }

            // This follows the dynamic foreground pattern but sets the Grid's background and
            // queues the matching dynamic refresh.
            if (sender == Background.Expression)
            {
                if ((Background.IsDynamic == true))
                {
                    Brush backgroundBrush = Background.ConvertToBrush(true);
                    if (backgroundBrush != null)
                    {
                        if ((ContentControlComponent != null))
                        {
                            ((Grid)ContentControlComponent).Background = backgroundBrush;
                            DispatcherObject?.InvokeAsync(new Action(RefreshContentDynamicBackground));
                        }
                        else
                        {
                            ((Grid)Component).Background = backgroundBrush;
                            DispatcherObject?.InvokeAsync(new Action(RefreshComponentDynamicBackground));
                        }
                        Background.DynamicChanged = true;
                    }
                }

                SetChanged("Background.Expression");
                return;
            }

            // The selection border brush is written to the RadioButton child's Background
            // property.
            if (sender == SelectionBorder)
            {
                if ((ContentControlComponent != null))
                {
                    ((RadioButton)((Grid)ContentControlComponent).Children[0]).Background = SelectionBorder.SelectedBrush;
                }
                else
                {
                    ((RadioButton)((Grid)Component).Children[0]).Background = SelectionBorder.SelectedBrush;
                }
                SetChanged("SelectionBorder");
                return;
            }

            if (sender == SelectionBorder.Expression)
            {
                if (SelectionBorder.IsDynamic)
                {
                    Brush selectionBrush = SelectionBorder.ConvertToBrush(true);
                    if (selectionBrush != null)
                    {
                        if ((ContentControlComponent != null))
                        {
                            ((RadioButton)((Grid)ContentControlComponent).Children[0]).Background = selectionBrush;
                        }
                        else
                        {
                            ((RadioButton)((Grid)Component).Children[0]).Background = selectionBrush;
                        }
                        SelectionBorder.DynamicChanged = true;
                    }
                }

                SetChanged("SelectionBorder.Expression");
                return;
            }

            // Reported only. The visual is not updated here.
            if (sender == cNumberOfDecimals)
            {
                SetChanged("NumberOfDecimals");
                return;
            }

            // Any sender not matched above is passed to the base class.
            base.ProcessPropertyChanged(sender, e);
        }
        #endregion
    }
}
