/*
 * Maps a Siemens driver URI onto typed properties that read and write fields of the inherited Item
 * string, separated by '¨': the address at position 0, the data type index at 1 and the simulation
 * type index at 2. Every setter rebuilds Item with StringLine, then calls SetChanged only if the
 * new value differs from the old one.
 */
namespace Kernel.Helpers
{
    using Newtonsoft.Json;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Classe de acesso os dados de uma URI para um Driver Siemens
    /// </summary>

    public class DriverSiemensURI : CommURI, IDriverSiemensURI
    {
        #region Fields
        #endregion

        #region Constructor
        /// <summary>
        /// Construtor da classe <see cref="DriverSiemensURI" /> que herda de <see cref="CommURI" />
        /// </summary>
        /// <param name="uri">URI a ser tratada</param>
        public DriverSiemensURI(string uri) : base(uri) { }
        #endregion

        #region Properties
        /// <summary>
        /// Obtém ou Define o Endereco
        /// </summary>
        [JsonProperty("Address")]
        public string Address
        {
            get
            {
                return StringLine.GetElement(this.Item, 0, '¨');
            }
            set
            {
                // The old value must be read before Item is rewritten; comparing afterwards would
                // always find them equal and no change would be reported.
                bool changed = this.Address != value;
                this.Item = StringLine.SetElement(this.Item, 0, value, '¨');
                if (changed)
                {
                    this.SetChanged("TagName");
                }
            }
        }
        
        public int DataTypeIndex
        {
            get
            {
                return StringLine.GetElementInt(this.Item, 1, '¨');
            }

            set
            {
                bool changed = this.DataTypeIndex != value;
                // Only field 1 is replaced, so the address and simulation fields around it stay as
                // they were.
                this.Item = StringLine.SetElementInt(this.Item, 1, value, '¨');
                if (changed)
                {
                    this.SetChanged("DataTypeIndex");
                }
            }
        }

        public int SimulationTypeIndex
        {
            get
            {
                return StringLine.GetElementInt(this.Item, 2, '¨');
            }

            set
            {
                bool changed = this.SimulationTypeIndex != value;
                this.Item = StringLine.SetElementInt(this.Item, 2, value, '¨');
                if (changed)
                {
                    this.SetChanged("SimulationTypeIndex");
                }
            }
        }
        #endregion

        #region Methods
        #endregion
    }
}
