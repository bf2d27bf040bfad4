/*
 * Copies a .NET-control graphic object by starting from the base class clone, then setting its
 * control type, assembly and browse settings and appending clones of each property, event and
 * method configuration entry to the copy's Config lists.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Dialogs.Controls;
using System;
using System.Windows;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;
using Kernel.Tag;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    [DataContract(Name = "GNetControl", Namespace = "Graphics.Objects")]
    [AttributeDisplayName("DisplayName_GNetControl")]
    public partial class GNetControl : AbstractGObjectNetControls, ICloneable, IEventHandler
    {
        /// <summary>
        /// Holds the property, event and method configuration lists that Clone walks entry by
        /// entry.
        /// </summary>
        public GControlGAC Config { get; set; }
        public string ControlTypeName { get; set; }        
        public string ControlAssemblyName { get; set; }
        public bool IsBrowseable { get; set; }
        public string PathBrowse { get; set; }        

        public override object Clone()
        {
            // The base clone supplies the new object and its inherited state; the lines below then
            // set this class's own members on it.
            GNetControl gNetControl = (GNetControl)base.Clone();

            gNetControl.ControlAssemblyName = ControlAssemblyName.Clone() as string;
            gNetControl.ControlTypeName = ControlTypeName.Clone() as string;
            // When PathBrowse is null, the copy keeps whatever value base.Clone gave it.
            if (PathBrowse != null)
                gNetControl.PathBrowse = PathBrowse.Clone() as string;
            gNetControl.IsBrowseable = IsBrowseable ? true : false;

            // Entries are appended one by one, so the copy's lists keep the source order.
            foreach (PropertiesConfiguration conf in Config.ControlProperties)
            {
                gNetControl.Config.ControlProperties.Add(conf.Clone() as PropertiesConfiguration);
            }

            foreach (EventsConfiguration conf in Config.ControlEvents)
            {
                gNetControl.Config.ControlEvents.Add(conf.Clone() as EventsConfiguration);
            }

            foreach (MethodsConfiguration conf in Config.ControlMethods)
            {
                gNetControl.Config.ControlMethods.Add(conf.Clone() as MethodsConfiguration);
            }

            return gNetControl;
        }
    }
}
