/*
 * Supplies defaults for an HTML save, the template web list and the target web folder, then
 * delegates to the SaveHTML overload taking an explicit folder.
 */
using ConfigSuite.ProjectSettings;
using Graphics.Objects;
using Kernel.ProjectInfo;
using System.Collections.Generic;
using System.Threading;

namespace Graphics
{ 
    public partial class GDocument
    {
        public void SaveHTML(Objects.GTab parentTab = null, string templateDocFrameName = null, GUserObject templateObj = null, CancellationTokenSource tokenSource = null, bool isTemplate = false, List<string> templates = null)
        {
            // Only null triggers filling; an empty list is kept.
            if (templates == null)
            {
                templates = FillTemplateWebList();
            }

            if (string.IsNullOrEmpty(ProjectSettingsHandler.DefaultWebFolder))
            {
                // Stored back in the shared settings, so later saves reuse it; project Demo gives
                // C:\inetpub\wwwroot\Demo.
                ProjectSettingsHandler.DefaultWebFolder = "C:\\inetpub\\wwwroot\\" + ProjectInfo.Info.ProjectName;
            }
            SaveHTML(ProjectSettingsHandler.DefaultWebFolder, parentTab, templateDocFrameName, templateObj, tokenSource, isTemplate, templates);
        }
    }
}
