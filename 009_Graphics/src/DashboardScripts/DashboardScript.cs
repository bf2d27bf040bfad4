using System; using System.Linq;using Graphics.Objects.ScriptObjects;
namespace DashboardScripts
{
    /// <summary>
    /// Script-facing wrapper. Every member forwards to the wrapped GDashboard unchanged and adds no
    /// checks of its own.
    /// </summary>
    class DashboardScript: ScriptAbstracGObject, IGDashboard
    {
        
        private Graphics.Objects.GDashboard _dashboard;
        /// <summary>
        /// Keeps the typed GDashboard alongside the base-class reference so dashboard members can
        /// be called without casting.
        /// </summary>
        public DashboardScript(Graphics.Objects.GDashboard gObject) : base(gObject)
        {
            _dashboard = gObject;
        }

		/// <summary>
		/// Configoration dialog window opening.
		/// </summary>
        public void ShowConfigDialog()
        {
            _dashboard.ShowConfigDialog(true);
        }

        /// <summary>
        /// Changes visibilities of buttons
        /// </summary>
        /// <param name="visible">If true then visible</param>
        public void ChangeButtonsVisibility(bool visible)
        {
            _dashboard.ChangeButtonsVisibility(visible);
        }

        /// <summary>
        /// Changes the lock of the dashboard
        /// </summary>
        public void ChangeLock()
        {
            _dashboard.ChangeLock();
        }

        /// <summary>
        /// Inserts item from template
        /// </summary>
        /// <param name="label">Label of template item</param>
        /// <param name="elements">Dictionary of elements where key is element name and value is value</param>
        /// <returns>if not exists then false</returns>
        public bool InsertTemplate(string label, System.Collections.Generic.Dictionary<string, string> elements)
        {
            // The dashboard's result is returned as is. A null label or dictionary is not rejected
            // here.
            return _dashboard.InsertTemplate(label, elements);
        }

        /// <summary>
        /// Saves all templates
        /// </summary>
        public void SaveTemplates()
        {
            _dashboard.SaveTemplates();
        }

        /// <summary>
        /// Clears all templates
        /// </summary>
        public void ClearTemplates()
        {
            _dashboard.ClearTemplates();
        }
    }
}
