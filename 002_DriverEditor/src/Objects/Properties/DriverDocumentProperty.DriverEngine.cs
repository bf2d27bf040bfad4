using System.Runtime.Serialization;

namespace DriverEditor.Objects.Properties
{
    public partial class DriverDocumentProperty
    {
        [DataMember(Name = "Group")]
        private string _group;

        /// <summary>
        /// The section of the driver's properties the property belongs to ("GENERAL", "AUTOREAD"): the driver
        /// engine reads the auto read blocker and the graphics refresh by group and name (029 DriverEngine.AutoRead.cs).
        /// </summary>
        public string Group
        {
            get => _group;
            set => _group = value;
        }
    }
}
