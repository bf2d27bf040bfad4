using System.Windows;
using Kernel.Messages;

namespace Editors.Controls
{
    /// <summary>
    /// The dependency properties of the first piece registered, the members the pieces call and no
    /// piece declares, and OnValidateTagEvent (the event the pickers of the property grid handle).
    /// </summary>
    public partial class TagPicker
    {
        /// <summary>Set while NameTag puts its value in the text box.</summary>
        private bool settingText;

        static TagPicker()
        {
            TagPickerProperty = DependencyProperty.Register("TPNameTag", typeof(string), typeof(TagPicker),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTPNameTagChanged));
            TPHasErrorProperty = DependencyProperty.Register("TPHasError", typeof(bool), typeof(TagPicker),
                new PropertyMetadata(false));
            TagPickerTypeProperty = DependencyProperty.Register("Type", typeof(string), typeof(TagPicker),
                new PropertyMetadata(""));
            AcceptTagIndexProperty = DependencyProperty.Register("AcceptTagIndex", typeof(bool), typeof(TagPicker),
                new PropertyMetadata(false));
            AdressesITagProperty = DependencyProperty.Register("AdressesITag", typeof(bool), typeof(TagPicker),
                new PropertyMetadata(false));
            AcceptsDataTypeProperty = DependencyProperty.Register("AcceptsDataType", typeof(bool), typeof(TagPicker),
                new PropertyMetadata(false));
            AcceptReservedWordsProperty = DependencyProperty.RegisterAttached("AcceptReservedWords", typeof(bool), typeof(TagPicker),
                new PropertyMetadata(false));
        }

        /// <summary>
        /// The tag name bound from outside (TagPickerProperty). A new value is checked as NameTag;
        /// an accepted NameTag is written back here.
        /// </summary>
        public string TPNameTag
        {
            get { return (string)GetValue(TagPickerProperty); }
            set { SetValue(TagPickerProperty, value); }
        }

        private static void OnTPNameTagChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (TagPicker)d;
            string value = (string)e.NewValue ?? "";
            if (picker.NameTag != value)
                picker.NameTag = value;
        }

        /// <summary>Set while the text of the picker is not an accepted tag.</summary>
        public bool TPHasError
        {
            get { return (bool)GetValue(TPHasErrorProperty); }
            set { SetValue(TPHasErrorProperty, value); }
        }

        /// <summary>
        /// The type name (System type's Name) the tag must have; empty accepts any.
        /// </summary>
        public string Type
        {
            get { return (string)GetValue(TagPickerTypeProperty); }
            set { SetValue(TagPickerTypeProperty, value); }
        }

        /// <summary>An element of a vector ("Tank[3]") is accepted.</summary>
        public bool AcceptTagIndex
        {
            get { return (bool)GetValue(AcceptTagIndexProperty); }
            set { SetValue(AcceptTagIndexProperty, value); }
        }

        public static bool GetAcceptReservedWords(DependencyObject element)
        {
            return (bool)element.GetValue(AcceptReservedWordsProperty);
        }

        public static void SetAcceptReservedWords(DependencyObject element, bool value)
        {
            element.SetValue(AcceptReservedWordsProperty, value);
        }

        /// <summary>
        /// The accepted tag name. Setting it shows the text in the box and checks it
        /// (TryToChangeTag): an accepted name is kept and written to TPNameTag, a rejected one
        /// sets the error state. The text committed in the box comes here too.
        /// </summary>
        public string NameTag
        {
            get { return m_nameTag; }
            set
            {
                value = value ?? "";
                TryToChangeTag(value);
                settingText = true;
                try
                {
                    if (ptbTagName.Valor != value)
                        ptbTagName.Valor = value;
                }
                finally
                {
                    settingText = false;
                }
            }
        }

        /// <summary>
        /// The text box committed its text (a suggestion chosen, the focus left).
        /// </summary>
        private void PtbTagName_ValorChanged(object sender)
        {
            if (!settingText && ptbTagName.Valor != NameTag)
                NameTag = ptbTagName.Valor;
        }

        /// <summary>Raised when a tag was accepted or created through the picker.</summary>
        public event OnValidateTag OnValidateTagEvent
        {
            add { ValidateTagHandler += value; }
            remove { ValidateTagHandler -= value; }
        }

        /// <summary>
        /// Adds a handler called when the tag browser of this picker closes; a handler of the same
        /// method registered before is dropped first.
        /// </summary>
        public void RegisterOnTagBrowserClosed(TagBrowserClose handler)
        {
            if (EditorButtonClosing != null)
                foreach (var registered in EditorButtonClosing.GetInvocationList())
                    if (registered.Method == handler.Method)
                        EditorButtonClosing -= (TagBrowserClose)registered;

            EditorButtonClosing += handler;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            InformarMudanca(propertyName);
        }

        /// <summary>
        /// Shows the error state in the text box: the NameTag indexer colours it.
        /// </summary>
        private void RefreshValidation()
        {
            string unused = this["NameTag"];
        }

        /// <summary>
        /// The editor the picker works for (the active view's reference), named in the log
        /// messages of a rejected tag.
        /// </summary>
        private EditorReference GetEditorReference()
        {
            return OnGetActiveViewReference();
        }

        /// <summary>
        /// After the NewTag dialog saved the tag: whether the reference typed in the picker is now
        /// an accepted tag (the message of the check is kept).
        /// </summary>
        private bool CreateTag(string value)
        {
            return IsValidDynTag(value);
        }
    }
}
