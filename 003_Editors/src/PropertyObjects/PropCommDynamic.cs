using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using Kernel.Tag;
using System.Linq;
using Kernel.Helpers;
using System.Windows;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// Dynamic comm properties used by a dynamic vector
    /// </summary>
    public class PropCommDynamic : AbstractPropertyContainer
    {
        /// <summary>
        /// The dynamic tag that represents this object
        /// </summary>
        private DynamicVector tag;

        /// <summary>
        /// A list of valid server types used for the client applications
        /// </summary>
        private ObservableCollection<string> validClientTypes;

        /// <summary>
        /// Controls wether or not this property is shown in the property browser
        /// </summary>
        private Visibility isVisible;

        /// <summary>
        /// A collection of valid server types
        /// </summary>
        private ObservableCollection<KeyValuePair<string, string>> validServerTypes;

        /// <summary>
        /// Initializes new instance of the PropCommDynamic
        /// class
        /// </summary>
        public PropCommDynamic(DynamicVector tag)
        {
            validClientTypes = new ObservableCollection<string>();
            validServerTypes = new ObservableCollection<KeyValuePair<string, string>>();

            // The order added here is the order shown, and None comes last.
            validClientTypes.Add(ServerType.OpcDa.ToString());
            validClientTypes.Add(ServerType.OpcUa.ToString());

            // PiHda is offered only when PI is installed. The check runs once, here in the
            // constructor.
            if (ConfigHelper.HasPIInstalled)
                validClientTypes.Add(ServerType.PiHda.ToString());

            // Unlike PropComm, OpcHDA is always offered here, whatever the vector's data type.
            validClientTypes.Add(ServerType.OpcHDA.ToString());
            validClientTypes.Add(ServerType.None.ToString());

            this.tag = tag;
        }

        /// <summary>
        /// Gets a instance of the DynamicVector held by this instance
        /// </summary>
        public DynamicVector Tag
        {
            get { return tag; }
        }

        /// <summary>
        /// Gets or sets a value indicating if this property is visible in the property brouwser
        /// </summary>
        public Visibility IsVisible
        {
            get { return isVisible; }
            set
            {
                // The field is assigned before the notification is raised, so listeners reading it
                // during the event see the new visibility.
                isVisible = value;
                SetChanged("IsVisible");
            }
        }

        /// <summary>
        /// Gets or sets a list of valid server types
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> ValidServerTypes
        {
            get
            {
                // With no vector the getter returns null instead of an empty collection, so bound
                // controls get no list.
                if (tag == null)
                    return null;
                else
                {
                    // The same collection is cleared and refilled on each read, so a bound view
                    // keeps its reference and sees reset and add events.
                    validServerTypes.Clear();

                    foreach (string s in validClientTypes)
                    {
                        KeyValuePair<string, string> pair =
                            new KeyValuePair<string, string>(s, s == "None" ? StringTable.Communication_None : s);

                        if (!validServerTypes.Contains(pair, new KeyValueComparer()))
                            validServerTypes.Add(pair);
                    }

                    return validServerTypes;
                }
            }
            set { validServerTypes = value; }
        }

        public Dictionary<string, List<string>> Groups
        {
            get
            {
                Dictionary<string, List<string>> res = new Dictionary<string, List<string>>();

                foreach (IEditor editor in AbstractEditor.SupportedServers)
                    res.Add(editor.ComboName, editor.Groups.ToList());

                return res;
            }
            set { }
        }
    }
}
