/*
 * Adds to the partial AlarmTagConfig user control, which implements IPGUserControl, a delegate
 * type for a parameterless callback that returns a string-to-string dictionary.
 */
#pragma warning disable
using System.Collections.Generic;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ModernDialogHost = Ookii.Dialogs.Wpf;
using System.Windows.Forms;
using WPFHelpers.InterfacesWpf;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;
using Editors;
using Graphics.Objects.Properties;

#pragma warning restore
namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Speciyfing Alarm Tag Configuration
    /// </summary>
    ///
    public partial class AlarmTagConfig : UserControl, IPGUserControl
    {
        /// <summary>
        /// A matching method takes no arguments and returns the whole dictionary in one call, with
        /// string keys mapped to string values.
        /// </summary>
        public delegate Dictionary<string, string> GetScreenTagsHandler();
    }
}
