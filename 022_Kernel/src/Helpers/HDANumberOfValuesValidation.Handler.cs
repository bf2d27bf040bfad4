namespace Kernel.Helpers
{
    public partial class HDANumberOfValuesValidation
    {
        /// <summary>
        /// Decides whether a number of values is accepted (the HDA editor's ValidateNumberOfValues);
        /// a rejection's message goes back through <paramref name="error"/>. The last argument is
        /// the tag name.
        /// </summary>
        public delegate bool AcceptNumberOfValuesHandler(object sender, int? numberOfValues, ref string error, object value);
    }
}
