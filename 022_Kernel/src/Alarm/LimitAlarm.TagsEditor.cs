namespace Kernel.Alarm
{
    using Kernel.Tag;
    using System.Runtime.Serialization;

    public partial interface ILimitAlarm
    {
        /// <summary>
        /// The band, as text like the limit, by which the value must come back inside the limit
        /// before the alarm clears; the tags editor edits it with the limit.
        /// </summary>
        ITagProperty Hysteresis { get; }
    }

    public partial class LimitAlarm
    {
        [DataMember(Name = "Hysteresis", Order = 8, IsRequired = false)]
        private TagProperty hysteresisProperty;

        /// <summary>
        /// Created on first use, a text property after the limit and the enabled flag; an alarm
        /// saved without it starts with an empty band.
        /// </summary>
        public ITagProperty Hysteresis
        {
            get
            {
                if (this.hysteresisProperty == null)
                {
                    this.hysteresisProperty = new TagProperty(this.ParentTag);
                    this.hysteresisProperty.Init(EnumTagType.String, (byte)(base.NumParams + 2));
                }
                return this.hysteresisProperty;
            }
        }
    }
}
