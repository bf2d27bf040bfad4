namespace Kernel.Tag
{
    public partial class TagManager
    {
        /// <summary>
        /// Whether this document holds a tag of that name (case aside): Contains under the name 037's SNMP
        /// tag integration dialog, 005 and 013 call it by.
        /// </summary>
        public bool CheckExists(string name)
        {
            return Contains(name);
        }
    }
}
