namespace App.MessageBox
{
    internal partial class MessageBoxDialog
    {
        /// <summary>
        /// The parameterless constructor that Avalonia's XAML compiler requires of a window's
        /// class; the program itself opens the box through the constructors that take the text.
        /// </summary>
        public MessageBoxDialog()
        {
            this.BindDataContext(this);
        }
    }
}
