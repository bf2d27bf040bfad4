namespace Kernel.Tag
{
    /// <summary>
    /// Tells the tag pickers' feeder (003 TagPickerFeeder, which registers here) of each tag added
    /// to a document, so the pickers offer it at once.
    /// </summary>
    public partial class TagManager
    {
        public delegate void UpdateTagPickerFeederHandler(string name, string type, string document);

        private static UpdateTagPickerFeederHandler onUpdateTagPickerFeeder;

        public static void RegisterOnUpdateTagPickerFeeder(UpdateTagPickerFeederHandler handler)
        {
            onUpdateTagPickerFeeder -= handler;
            onUpdateTagPickerFeeder += handler;
        }

        public static void UnregisterOnUpdateTagPickerFeeder(UpdateTagPickerFeederHandler handler)
        {
            onUpdateTagPickerFeeder -= handler;
        }

        /// <summary>
        /// A tag of the given type name was added to the document.
        /// </summary>
        private static void OnUpdateTagPickerFeeder(string name, string type, string document)
        {
            UpdateTagPickerFeederHandler handler = onUpdateTagPickerFeeder;
            if (handler != null)
                handler(name, type, document);
        }
    }
}
