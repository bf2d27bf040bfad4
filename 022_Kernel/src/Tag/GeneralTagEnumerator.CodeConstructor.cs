namespace Kernel.Tag
{
    public partial class GeneralTagEnumerator
    {
        /// <summary>
        /// The names in code, looked up in TagsMap and with no screen tags (the tags grid's form,
        /// new GeneralTagEnumerator("@" + name)).
        /// </summary>
        public GeneralTagEnumerator(string code) : base(code) { }
    }
}
