using Graphics.Objects;
using Graphics.Objects.ScriptObjects;
using System.Collections.Generic;

namespace DashboardScripts
{
    /// <summary>
    /// Script-facing wrapper. Every member forwards to the wrapped GDashboard, which is stored as
    /// object and cast back on each call.
    /// </summary>
    class DashboardScript : ScriptAbstracGObject, IGDashboard
    {
#if false // repeat of DashboardScript.cs
        public DashboardScript(GDashboard dashboard) : base(dashboard)
        {
            this.dashboard = dashboard;
        }
#endif

        private object dashboard;
#if false // repeat of DashboardScript.cs
        public void ShowConfigDialog() { 
			{
				((GDashboard)dashboard).ShowConfigDialog(true);
			}
		}

        public void ChangeButtonsVisibility(bool visible) { 
			{
				((GDashboard)dashboard).ChangeButtonsVisibility(visible);
			}
		}

        public void ChangeLock() { 
			{
				((GDashboard)dashboard).ChangeLock();
			}
		}

        /// <summary>
        /// Returns GDashboard's own result for the insert, unchanged.
        /// </summary>
        public bool InsertTemplate(string name, Dictionary<string,string> parameters) => ((GDashboard)dashboard).InsertTemplate(name,parameters);

        public void SaveTemplates() { 
			{
				((GDashboard)dashboard).SaveTemplates();
			}
		}

        public void ClearTemplates() { 
			{
				((GDashboard)dashboard).ClearTemplates();
			}
		}
#endif
    }
}
