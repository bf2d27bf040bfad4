/*
 * Defines a subclass of GPropEditDouble that adds no members or behaviour of its own.
 */
namespace Graphics.Objects.Properties
{
    public class GPropEditDoubleMinMax : GPropEditDouble
    {
        /// <summary>
        /// Does nothing beyond running the base constructor.
        /// </summary>
        public GPropEditDoubleMinMax()
        {
            
        }
    }
}
