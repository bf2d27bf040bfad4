namespace Kernel.Helpers
{
    using Newtonsoft.Json;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    /// <summary>
    /// Classe de acesso aos dados de uma URI de um driver SNMP
    /// </summary>
    public class DriverSnmpURI : CommURI, IDriverSnmpURI
    {
        #region Fields
        #endregion

        #region Constructor
        /// <summary>
        /// Construtor da classe <see cref="DriverSnmpURI" /> que herda de <see cref="CommURI" />
        /// </summary>
        /// <param name="uri">URI a ser tratada</param>
        public DriverSnmpURI(string uri) : base(uri) { }
        #endregion

        #region Properties
        /// <summary>
        /// Obtém ou Define a versão de um dispositivo SNMP
        /// </summary>
        [JsonProperty("Version")]
        public string Version
        {
            // Field 1 stores a version name, and the getter returns that name's position in
            // DeviceSNMPVersions as text. For example, the name at position 2 returns "2". An
            // unknown or empty field returns "0".
            get
            {
                int index = Enum.GetNames(typeof(DeviceSNMPVersions)).ToList().IndexOf(StringLine.GetElement(this.Item, 1, '¨'));
                return (index < 0 ? 0 : index).ToString();
            }

            // An index text is written to field 1 as the matching name, any other value as given,
            // and the change test compares it with the getter's index text.
            set
            {
                bool changed = this.Version != value;
                this.Item = StringLine.SetElement(this.Item, 1, ToEnumName(typeof(DeviceSNMPVersions), value), '¨');
                if (changed)
                {
                    this.SetChanged("Version");
                }
            }
        }

        /// <summary>
        /// Obtém ou Define a habilitação do Trap de um driver snmp
        /// </summary>
        [JsonProperty("Trap")]
        public bool Trap
        {
            // Field 2 of the line, read and written as a boolean.
            get { return StringLine.GetElementBool(this.Item, 2, '¨'); }

            set
            {
                bool changed = this.Trap != value;
                this.Item = StringLine.SetElementBool(this.Item, 2, value, '¨');
                if (changed)
                {
                    this.SetChanged("Trap");
                }
            }
        }

        /// <summary>
        /// Obtém ou Define o tipo de dispositivo de um driver snmp
        /// </summary>
        [JsonProperty("Type")]
        public string Type
        {
            // Field 3 stores a name from DeviceSNMPTypes, and the getter returns its position as
            // text. A name that is not found gives "0".
            get
            {
                int index = Enum.GetNames(typeof(DeviceSNMPTypes)).ToList().IndexOf(StringLine.GetElement(this.Item, 3, '¨'));
                return (index < 0 ? 0 : index).ToString();
            }

            set
            {
                bool changed = this.Type != value;
                this.Item = StringLine.SetElement(this.Item, 3, ToEnumName(typeof(DeviceSNMPTypes), value), '¨');
                if (changed)
                {
                    this.SetChanged("Type");
                }
            }
        }

        /// <summary>
        /// Obtém ou Define o tipo de Trap de um driver snmp
        /// </summary>
        [JsonProperty("TypeTrap")]
        public string TypeTrap
        {
            // Field 4 stores a name from TrapDeviceSNMPTypes, and the getter returns its position
            // as text. A name that is not found gives "0".
            get
            {
                int index = Enum.GetNames(typeof(TrapDeviceSNMPTypes)).ToList().IndexOf(StringLine.GetElement(this.Item, 4, '¨'));
                return (index < 0 ? 0 : index).ToString();
            }

            set
            {
                bool changed = this.TypeTrap != value;
                this.Item = StringLine.SetElement(this.Item, 4, ToEnumName(typeof(TrapDeviceSNMPTypes), value), '¨');
                if (changed)
                {
                    this.SetChanged("TypeTrap");
                }
            }
        }

        /// <summary>
        /// Obtém ou Define o OID de um driver snmp
        /// </summary>
        [JsonProperty("Oid")]
        public string Oid
        {
            // Field 5 holds the OID text as stored, with no conversion.
            get { return StringLine.GetElement(this.Item, 5, '¨'); }
            set
            {
                bool changed = this.Oid != value;
                this.Item = StringLine.SetElement(this.Item, 5, value, '¨');
                if (changed)
                {
                    this.SetChanged("Oid");
                }
            }
        }
        #endregion

        #region Methods
        private static string ToEnumName(System.Type enumType, string value)
        {
            int index;
            string[] names = Enum.GetNames(enumType);
            return int.TryParse(value, out index) && index >= 0 && index < names.Length ? names[index] : value;
        }
        #endregion
    }
}
