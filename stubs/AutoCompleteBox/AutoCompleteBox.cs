// Stands in for the AutoCompleteBox assembly: System.Windows.Controls.AutoCompleteBox, an
// AutoCompleteBox of the WPF Toolkit kind with the program's own additions (the adapter's
// highlighted item, text-box change callbacks, ShowPopup, HandleKeyDown, ...). A text box with a
// drop-down list: typing raises Populating, the handler fills ItemsSource (and, having set
// Cancel, calls PopulateComplete), the list opens; arrows move through it, Enter, Space or a
// click commits the highlighted item, which raises SelectionChanged; the owner writes the text.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    [TemplatePart(Name = "Text", Type = typeof(TextBox))]
    [TemplatePart(Name = "Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "Selector", Type = typeof(ListBox))]
    public class AutoCompleteBox : Control
    {
        /// <summary>
        /// Called after every change of the inner text box's text.
        /// </summary>
        public delegate void TextBoxChangedDelegate();

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextPropertyChanged));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(null, OnItemsSourcePropertyChanged));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenPropertyChanged));

        public static readonly RoutedEvent PopulatingEvent = EventManager.RegisterRoutedEvent(
            "Populating", RoutingStrategy.Bubble, typeof(PopulatingEventHandler), typeof(AutoCompleteBox));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(AutoCompleteBox));

        public static readonly RoutedEvent TextSelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "TextSelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoCompleteBox));

        private static readonly ControlTemplate DefaultTemplate = CreateTemplate();

        private static readonly DataTemplate ItemDisplayTemplate = CreateItemTemplate();

        private TextBox textBox;
        private Popup popup;
        private ListBox selector;
        private object adapterSelectedItem;
        private object selectedItem;
        private bool acceptsReturn;
        private bool settingText;
        private TextBoxChangedDelegate textBoxChanged;
        private DependencyPropertyChangedEventHandler focusableChanged;

        public AutoCompleteBox()
        {
            Template = DefaultTemplate;
            ApplyTemplate();
        }

        public event PopulatingEventHandler Populating
        {
            add { AddHandler(PopulatingEvent, value); }
            remove { RemoveHandler(PopulatingEvent, value); }
        }

        /// <summary>
        /// Raised when an item of the list is committed, with it as the added item.
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        /// <summary>
        /// Raised when the text selection (or the caret) of the inner text box changes.
        /// </summary>
        public event RoutedEventHandler TextSelectionChanged
        {
            add { AddHandler(TextSelectionChangedEvent, value); }
            remove { RemoveHandler(TextSelectionChangedEvent, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The suggestions; they are shown as given, the Populating handler chooses them.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// The inner text box.
        /// </summary>
        public TextBox TextBox
        {
            get { return textBox; }
        }

        /// <summary>
        /// The popup that holds the suggestion list.
        /// </summary>
        public Popup DropDownPopup
        {
            get { return popup; }
        }

        /// <summary>
        /// The item highlighted in the drop-down list, which a commit takes.
        /// </summary>
        public object AdapterSelectedItem
        {
            get { return adapterSelectedItem; }
            set
            {
                adapterSelectedItem = value;
                if (selector != null)
                    selector.SelectedItem = value;
            }
        }

        /// <summary>
        /// The last item committed.
        /// </summary>
        public object SelectedItem
        {
            get { return selectedItem; }
        }

        /// <summary>
        /// Set when an item is committed with Space; the owner adds the space and clears it.
        /// </summary>
        public bool InsertSpaceOnComplete { get; set; }

        /// <summary>
        /// Whether the drop-down may open at all.
        /// </summary>
        public bool ShowPopup { get; set; } = true;

        /// <summary>
        /// Whether the owner may add entries to the suggestions it keeps.
        /// </summary>
        public bool AcceptsLib { get; set; } = true;

        /// <summary>
        /// Whether the owner offers the tags of the running viewer.
        /// </summary>
        public bool ShowViewerTags { get; set; } = true;

        /// <summary>
        /// Whether the text box takes Enter as a new line.
        /// </summary>
        public bool AcceptsReturn
        {
            get { return acceptsReturn; }
            set
            {
                acceptsReturn = value;
                if (textBox != null)
                    textBox.AcceptsReturn = value;
            }
        }

        /// <summary>
        /// The handler of the inner text box's FocusableChanged; setting it replaces the one set
        /// before.
        /// </summary>
        public DependencyPropertyChangedEventHandler tbFocusableChanged
        {
            get { return focusableChanged; }
            set
            {
                if (textBox != null && focusableChanged != null)
                    textBox.FocusableChanged -= focusableChanged;
                focusableChanged = value;
                if (textBox != null && focusableChanged != null)
                    textBox.FocusableChanged += focusableChanged;
            }
        }

        public void RegisterTextBoxChanged(TextBoxChangedDelegate handler)
        {
            textBoxChanged -= handler;
            textBoxChanged += handler;
        }

        public void UnregisterTextBoxChanged(TextBoxChangedDelegate handler)
        {
            textBoxChanged -= handler;
        }

        /// <summary>
        /// Raises Populating with the text; unless a handler cancels it (and then calls
        /// PopulateComplete itself), the items are shown at once.
        /// </summary>
        public void Populate()
        {
            PopulatingEventArgs args = new PopulatingEventArgs(Text, PopulatingEvent);
            RaiseEvent(args);
            if (!args.Cancel)
                PopulateComplete(true);
        }

        /// <summary>
        /// Shows the current ItemsSource in the list with nothing highlighted; with openDropDown
        /// the list opens when it has items. An empty list closes.
        /// </summary>
        public void PopulateComplete(bool openDropDown)
        {
            if (selector == null)
                return;
            selector.ItemsSource = ItemsSource;
            AdapterSelectedItem = null;
            if (selector.Items.Count == 0)
                CloseDropDown(false);
            else if (openDropDown)
                OpenDropDown(false);
        }

        /// <summary>
        /// Opens the drop-down when ShowPopup allows it and the list has items; with force it
        /// opens even on an empty list.
        /// </summary>
        public void OpenDropDown(bool force)
        {
            if (!ShowPopup)
                return;
            if (force || (selector != null && selector.Items.Count > 0))
                SetCurrentValue(IsDropDownOpenProperty, true);
        }

        /// <summary>
        /// Closes the drop-down; with clearSelection the highlighted item is dropped too.
        /// </summary>
        public void CloseDropDown(bool clearSelection)
        {
            SetCurrentValue(IsDropDownOpenProperty, false);
            if (clearSelection)
                AdapterSelectedItem = null;
        }

        /// <summary>
        /// Commits the highlighted item: the drop-down closes and SelectionChanged is raised with
        /// it. Nothing highlighted only closes.
        /// </summary>
        public void RiseOnAdapterSelectionComplete()
        {
            object item = adapterSelectedItem;
            CloseDropDown(false);
            if (item == null)
                return;

            object old = selectedItem;
            selectedItem = item;
            IList removed = old == null ? new object[0] : new[] { old };
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, new[] { item }));
        }

        /// <summary>
        /// The keys of the open drop-down: Down and Up move the highlight, Enter (and Tab) commit
        /// the highlighted item, Space commits it asking for a space after it, Escape closes.
        /// Other keys, and every key while closed, are left alone.
        /// </summary>
        public void HandleKeyDown(KeyEventArgs e)
        {
            if (e == null || !IsDropDownOpen || selector == null)
                return;

            int count = selector.Items.Count;
            int index = adapterSelectedItem == null ? -1 : selector.Items.IndexOf(adapterSelectedItem);
            switch (e.Key)
            {
                case Key.Down:
                    if (count > 0)
                        MoveHighlight(Math.Min(index + 1, count - 1));
                    e.Handled = true;
                    break;

                case Key.Up:
                    if (count > 0)
                        MoveHighlight(index <= 0 ? 0 : index - 1);
                    e.Handled = true;
                    break;

                case Key.Enter:
                case Key.Tab:
                    if (adapterSelectedItem != null)
                    {
                        RiseOnAdapterSelectionComplete();
                        e.Handled = true;
                    }
                    else
                    {
                        CloseDropDown(false);
                    }
                    break;

                case Key.Space:
                    if (adapterSelectedItem != null && Keyboard.Modifiers == ModifierKeys.None)
                    {
                        InsertSpaceOnComplete = true;
                        RiseOnAdapterSelectionComplete();
                        e.Handled = true;
                    }
                    break;

                case Key.Escape:
                    CloseDropDown(true);
                    e.Handled = true;
                    break;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (textBox != null)
            {
                textBox.TextChanged -= OnTextBoxTextChanged;
                textBox.SelectionChanged -= OnTextBoxSelectionChanged;
                if (focusableChanged != null)
                    textBox.FocusableChanged -= focusableChanged;
            }
            if (selector != null)
            {
                selector.SelectionChanged -= OnSelectorSelectionChanged;
                selector.PreviewMouseLeftButtonUp -= OnSelectorMouseUp;
            }
            if (popup != null)
                popup.Closed -= OnPopupClosed;

            textBox = GetTemplateChild("Text") as TextBox;
            popup = GetTemplateChild("Popup") as Popup;
            selector = GetTemplateChild("Selector") as ListBox;

            if (textBox != null)
            {
                settingText = true;
                textBox.Text = Text ?? string.Empty;
                settingText = false;
                textBox.AcceptsReturn = acceptsReturn;
                textBox.TextChanged += OnTextBoxTextChanged;
                textBox.SelectionChanged += OnTextBoxSelectionChanged;
                if (focusableChanged != null)
                    textBox.FocusableChanged += focusableChanged;
            }
            if (selector != null)
            {
                if (selector.ItemTemplate == null && selector.ItemTemplateSelector == null)
                    selector.ItemTemplate = ItemDisplayTemplate;
                selector.ItemsSource = ItemsSource;
                selector.SelectionChanged += OnSelectorSelectionChanged;
                selector.PreviewMouseLeftButtonUp += OnSelectorMouseUp;
            }
            if (popup != null)
            {
                popup.IsOpen = IsDropDownOpen;
                popup.Closed += OnPopupClosed;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (!e.Handled)
                HandleKeyDown(e);
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if (!(bool)e.NewValue && (popup == null || !popup.IsKeyboardFocusWithin))
                CloseDropDown(false);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Focus given to the box goes on to its text box.
            if (e.NewFocus == this && textBox != null)
                textBox.Focus();
        }

        private void MoveHighlight(int index)
        {
            AdapterSelectedItem = selector.Items[index];
            selector.ScrollIntoView(adapterSelectedItem);
        }

        private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (settingText)
                return;

            settingText = true;
            SetCurrentValue(TextProperty, textBox.Text);
            settingText = false;

            if (textBoxChanged != null)
                textBoxChanged();

            // Only typing looks for suggestions; text set by code does not.
            if (textBox.IsKeyboardFocusWithin)
                Populate();
        }

        private void OnTextBoxSelectionChanged(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(TextSelectionChangedEvent, this));
        }

        private void OnSelectorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The list's own selection event stops here; the box raises its own on commit.
            e.Handled = true;
            adapterSelectedItem = selector.SelectedItem;
        }

        private void OnSelectorMouseUp(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem container = ItemsControl.ContainerFromElement(selector, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (container == null)
                return;
            adapterSelectedItem = selector.ItemContainerGenerator.ItemFromContainer(container);
            RiseOnAdapterSelectionComplete();
            if (textBox != null)
                textBox.Focus();
        }

        private void OnPopupClosed(object sender, EventArgs e)
        {
            SetCurrentValue(IsDropDownOpenProperty, false);
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox box = (AutoCompleteBox)d;
            if (box.settingText || box.textBox == null)
                return;
            box.settingText = true;
            box.textBox.Text = (string)e.NewValue ?? string.Empty;
            box.settingText = false;
            if (box.textBoxChanged != null)
                box.textBoxChanged();
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox box = (AutoCompleteBox)d;
            if (box.selector != null && box.IsDropDownOpen)
                box.PopulateComplete(true);
        }

        private static void OnIsDropDownOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox box = (AutoCompleteBox)d;
            bool open = (bool)e.NewValue;
            if (open && !box.ShowPopup)
            {
                box.SetCurrentValue(IsDropDownOpenProperty, false);
                return;
            }
            if (box.popup != null)
                box.popup.IsOpen = open;
        }

        private static ControlTemplate CreateTemplate()
        {
            const string xaml =
                "<ControlTemplate TargetType='Control' " +
                "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' " +
                "xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'>" +
                "<Grid>" +
                "<TextBox x:Name='Text' Foreground='{TemplateBinding Foreground}' TextWrapping='Wrap' />" +
                "<Popup x:Name='Popup' StaysOpen='False' Placement='Bottom' AllowsTransparency='True'>" +
                "<Border BorderThickness='1' BorderBrush='Gray' Background='White' MinWidth='{Binding ActualWidth, ElementName=Text}'>" +
                "<ListBox x:Name='Selector' MaxHeight='200' BorderThickness='0' Focusable='False' />" +
                "</Border>" +
                "</Popup>" +
                "</Grid>" +
                "</ControlTemplate>";
            ControlTemplate template = (ControlTemplate)XamlReader.Parse(xaml);
            template.Seal();
            return template;
        }

        /// <summary>
        /// A list item shows the item's text (see ItemTextConverter).
        /// </summary>
        private static DataTemplate CreateItemTemplate()
        {
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding { Converter = new ItemTextConverter() });
            DataTemplate template = new DataTemplate { VisualTree = text };
            template.Seal();
            return template;
        }

        /// <summary>
        /// The text of a suggestion: its own ToString when its type writes one, else its Name
        /// property when it has one, else the type's name.
        /// </summary>
        private sealed class ItemTextConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return string.Empty;
                Type type = value.GetType();
                MethodInfo toString = type.GetMethod("ToString", Type.EmptyTypes);
                if (toString != null && toString.DeclaringType != typeof(object))
                    return value.ToString();
                PropertyInfo name = type.GetProperty("Name", BindingFlags.Public | BindingFlags.Instance);
                if (name != null && name.CanRead && name.GetIndexParameters().Length == 0)
                    return System.Convert.ToString(name.GetValue(value), culture);
                return value.ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
