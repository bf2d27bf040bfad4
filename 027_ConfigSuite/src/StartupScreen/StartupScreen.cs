/*
 * Exposes a static refresh event on the startup screen that any code can subscribe to and fire
 * through OnRefresh.
 */
using System.Windows;

namespace ConfigSuite.StartupScreen
{
	/// <summary>
	/// Pantalla de inicio.
	/// </summary>
    public partial class StartupScreen
    {
        /// <summary>
        /// Eventos de refresh
        /// </summary>
        public static event Refresh refresh;

        /// <summary>
        /// Método que ejecuta los eventos
        /// </summary>
        public static void OnRefresh()
        {
            // The null check skips the call when no handler is subscribed, because invoking the
            // empty event would throw.
            if (refresh != null) refresh();
        }

        /// <summary>
        /// Constructor por defecto
        /// </summary>
        public StartupScreen()
        {
        }
    }
}
