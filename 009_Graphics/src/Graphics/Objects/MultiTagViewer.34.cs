/*
 * Part of MultiTagViewer that fetches the parent document's screen tag dictionary.
 */
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Printing;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        private Dictionary<string, string> ResolveScreenTags()
        {
            // Both checks are needed, because the parent document or its screen tags may be
            // missing.
            if (ParentDocument != null && ParentDocument.ScreenTags != null)
            {
                return ParentDocument.ScreenTags.Dic;
            }

            // Callers must handle null, which means no screen tags are available.
            return null;
        }
    }
}
