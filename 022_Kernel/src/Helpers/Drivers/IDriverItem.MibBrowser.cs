namespace Kernel.Helpers.Drivers
{
    public partial interface IDriverItem
    {
        /// <summary>
        /// The row's driver address ('¨'-separated fields), which 037's SNMP tag integration dialog reads
        /// back into its items and 002's driver view sets; every row class holds it.
        /// </summary>
        string Item { get; set; }
    }
}
