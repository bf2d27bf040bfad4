/*
 * Shows a file path in a text box and lets the user pick a file through a Windows Forms open
 * dialog. The Path and FontSize dependency properties copy each new value into txtFilePath through
 * their change callbacks, so setting Path in code or by binding updates the box. The button click
 * builds a dialog filter from FileExtensions and, on OK, writes the chosen file into Path, which
 * reaches the text box through that same callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace WPFHelpers.Controls
{
    /// <summary>
    /// Interaction logic for FileSelectorControl.xaml
    /// </summary>
    public partial class FileSelectorControl : UserControl
    {
        /// <summary>
        /// Defaults to null, in which case the click handler sets no filter on the dialog.
        /// </summary>
        public static readonly DependencyProperty FileExtensionsProperty = DependencyProperty.Register("FileExtensions", typeof(string), typeof(FileSelectorControl), new PropertyMetadata(null));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(FileSelectorControl), new PropertyMetadata(OnFontSizePropertyChanged));
        /// <summary>
        /// Reuses FrameworkElement's registration, so the Width and Height wrappers below read and
        /// write the control's ordinary layout size.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = FrameworkElement.WidthProperty;
        public static readonly DependencyProperty HeightProperty = FrameworkElement.HeightProperty;

        public string FileExtensions
        {
            get { return (string)this.GetValue(FileExtensionsProperty); }
            set { this.SetValue(FileExtensionsProperty, value); }
        }

        public double FontSize
        {
            get { return (double)this.GetValue(FontSizeProperty); }
            set { this.SetValue(FontSizeProperty, value); }
        }

        public double Height
        {
            get { return (double)this.GetValue(HeightProperty); }
            set { this.SetValue(HeightProperty, value); }
        }

        public double Width
        {
            get { return (double)this.GetValue(WidthProperty); }
            set { this.SetValue(WidthProperty, value); }
        }

        public static readonly DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(FileSelectorControl), new PropertyMetadata(OnPathPropertyChanged));

        public string Path
        {
            get { return (string)this.GetValue(PathProperty); }
            set { this.SetValue(PathProperty, value); }
        }

        /// <summary>
        /// Only pushes Path into the text box; typing in the box does not write back to Path here.
        /// </summary>
        private static void OnPathPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((FileSelectorControl)dependencyObject).txtFilePath.Text = (string)e.NewValue;
        }

        private static void OnFontSizePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ((FileSelectorControl)dependencyObject).txtFilePath.FontSize = (double)e.NewValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSelectorControl"/> class.
        /// </summary>
        public FileSelectorControl()
        {
            InitializeComponent();
        }
        private void btnSearchFile_Click(object sender, RoutedEventArgs e)
        {


            string strFilter = "";
            // Commas are tried first; a null FileExtensions gives an empty array, so no filter is
            // built.
            string[] arrExtensions = FileExtensions?.Split(',') ?? new string[0];

            if (arrExtensions == null)
            {
                arrExtensions = FileExtensions.Split(";");
            }
            else if (arrExtensions.Length == 1)
            {
                // A single element means no comma was found, so semicolons are tried instead;
                // "pem;cer" and "pem,cer" both give two extensions.
                arrExtensions = FileExtensions.Split(";");
            }


            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Title = "Select a File";
            string[] arrFileExtensions = arrExtensions;
            string strFileExtension;
            string strOwnFilter = "";


            for (int i = 0; i < arrFileExtensions.Length; i++)
            {
                strFileExtension = arrFileExtensions[i];
                // Each extension is used as given, so "pem;cer" builds "*.pem;*.cer;".
                strOwnFilter += "*." + strFileExtension + ";";
            }

            // With no extensions the filter stays empty and the dialog's default filter applies.
            if (strOwnFilter.Length > 0)
            {
                // For "pem;cer" this gives "Certificate (*.pem;*.cer;)|*.pem;*.cer;", the label
                // and the pattern in the dialog's label|pattern form.
                strFilter = "Certificate (" + strOwnFilter + ")|" + strOwnFilter;
                ofd.Filter = strFilter;
            }



            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Setting Path triggers OnPathPropertyChanged, which shows the file in the text
                // box; a cancelled dialog leaves Path unchanged.
                this.Path = ofd.FileName;
            }
            else
            {
                return;
            }
        }



    }
}
