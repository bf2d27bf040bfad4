/*
 * Exposes a dashboard to scripts by forwarding each public call to the wrapped dashboard. A static
 * field also keeps the most recently constructed wrapper, which the internal static methods hand
 * out.
 */
using Graphics.Objects.ScriptObjects;
using System.Collections.Generic;

namespace DashboardScripts
{
    internal class DashboardScriptObject : ScriptAbstracGObject, IGDashboard
    {
        /// <summary>
        /// Typed as object, so every forwarding method casts it back to GDashboard; the constructor
        /// only ever stores a GDashboard here.
        /// </summary>
        object dashboardObject;
        static object instance;

        public DashboardScriptObject(Graphics.Objects.GDashboard dashboard) : base(dashboard)
        {
            dashboardObject = dashboard;
            // Each construction overwrites the shared instance, so earlier wrappers are no longer
            // reachable through GetInstance.
            instance = this;


        }
        public void ShowConfigDialog()
        {
            ((Graphics.Objects.GDashboard)dashboardObject).ShowConfigDialog(true);
        }

        public void ChangeButtonsVisibility(bool visible)
        {
            ((Graphics.Objects.GDashboard)dashboardObject).ChangeButtonsVisibility(visible);
        }

        public void ChangeLock()
        {
            ((Graphics.Objects.GDashboard)dashboardObject).ChangeLock();
        }

        public bool InsertTemplate(string templateName, Dictionary<string, string> parameters)
        {
            return ((Graphics.Objects.GDashboard)dashboardObject).InsertTemplate(templateName, parameters);
        }

        public void SaveTemplates()
        {
            ((Graphics.Objects.GDashboard)dashboardObject).SaveTemplates();
        }

        public void ClearTemplates()
        {
            ((Graphics.Objects.GDashboard)dashboardObject).ClearTemplates();
        }

        internal static bool IsInstanceNull()
        {
            return instance == null;
        }

        /// <summary>
        /// Returns null until the first wrapper is constructed, so callers can check IsInstanceNull
        /// first.
        /// </summary>
        internal static DashboardScriptObject GetInstance()
        {
            return (DashboardScriptObject)instance;
        }
    }
}
