using System.Security.Principal;

namespace ConfigSuite.Security
{
    /// <summary>
    /// Reajusta los diferentes comportamientos de seguridad para el grafico seleccionado.
    /// </summary>
    public class GraphicSecurity : IGraphicSecurity
    {
        #region IMPLEMENTACION DE INTERFAZ
        /// <summary>
        /// ¿Puedese editar el grafico?
        /// </summary>
        public LocalSecurityConfig CanEditDoAction { get; set; }
        /// <summary>
        /// ¿Puede abrir el grafico específico?
        /// </summary>
        public LocalSecurityConfig CanOpenThisGraphic { get; set; }
        /// <summary>
        /// ¿Puede cerrar el grafico específico?
        /// </summary>
        public LocalSecurityConfig CanCloseThisGraphic { get; set; }
        #endregion
    }
}
