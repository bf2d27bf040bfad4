using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Kernel.DataBaseHelper
{
    /// <summary>
    /// Represents a database column value
    /// </summary>    
    [DataContract(Name = "DbItem", Namespace = "Kernel.DataBaseHelper")]
    [Serializable]
    public class DbItem
    {
        #region Propiedades
        /// <summary>
        /// Valores de los campos de la base de datos.
        /// </summary>
        [DataMember(Name = "DbValues", Order = 1)]
        private List<string> dbValues;
        /// <summary>
        /// The list may be null; the setter stores the given list without copying it.
        /// </summary>
        public List<string> DbValues { get => this.dbValues; set => this.dbValues = value; }
        #endregion        
    }
}
