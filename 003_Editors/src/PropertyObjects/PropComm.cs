using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using Kernel.Tag;
using ConfigSuite.Configuration;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// The communication properties define how the tag value/sample value is aquired from the server.
    /// </summary>
    public class PropComm : AbstractPropertyContainer, ICloneable, IComparable, ICommonTagProperty
    {
        /// <summary>
        /// An internal instance of the tag whos properties you want to display
        /// </summary>
        private ITagComm tag;

        private ObservableCollection<string> validServerTypes;

        /// <summary>
        /// Controls wether or not this property is shown in the property browser
        /// </summary>
        private Visibility isVisible;

        /// <summary>
        /// A list of valid server types, this is used to determain what to chose in the editors
        /// </summary>
        private ObservableCollection<KeyValuePair<string, string>> validServerTypesWithNames;

        /// <summary>
        /// Connection url
        /// </summary>
        private string commUri;

        /// <summary>
        /// Tag manager only. Is the value of the property the same for all tags\virtual tags
        /// that are edited in the tag editor.
        /// </summary>
        private bool isCommonPropertyEqual;

        /// <summary>
        /// Tag manager only. If true, the comm Uri for the tags included in the tag
        /// manager template doesnt hold true information. If the propery hasnt been
        /// edited in the GUI, this is set to false.
        /// </summary>
        private bool isSampleProperty;

        /// <summary>
        /// Initializes a new instance of the PropertyComm
        /// class
        /// </summary>
        public PropComm()
        {
            validServerTypes = new ObservableCollection<string>();
            validServerTypesWithNames = new ObservableCollection<KeyValuePair<string, string>>();
            commUri = "";
            isCommonPropertyEqual = true;
        }

        /// <summary>
        /// Initializes a new instance of the PropertyComm
        /// class
        /// </summary>
        /// <param name="tag">The Tag whos properties will be presented</param>
        public PropComm(ITagComm tag)
        {
            validServerTypes = new ObservableCollection<string>();
            validServerTypesWithNames = new ObservableCollection<KeyValuePair<string, string>>();
            commUri = "";
            isCommonPropertyEqual = true;

            this.tag = tag;

            // None is always offered first, so the list never comes out empty even when the tag
            // has no server set.
            validServerTypes.Add(ServerType.None.ToString());

            // The tag's current server is added so the editor can show it, and the check keeps
            // None from going in twice.
            if (tag.CommUri.Server != ServerType.None.ToString())
                validServerTypes.Add(tag.CommUri.Server);

            // Only an ITag carries a Comm value to seed the text from; any other tag keeps the
            // empty string set above.
            if (Tag is ITag)
                commUri = tag.Comm.ValueString;
        }

        /// <summary>
        /// Gets or sets the internal instance of tag held by this objects.
        /// </summary>
        public ITagComm Tag
        {
            get { return tag; }
            set
            {
                tag = value;

                // The setter reloads the cached text from the new tag but raises no change
                // notification and records no undo step.
                if (Tag is ITag)
                    commUri = tag.Comm.ValueString;
            }
        }

        /// <summary>
        /// Gets a value indicating if the internal <see cref="Kernel.Tag.ITag"/> is actually a <see cref="Kernel.Tag.TagManager"/>.
        /// </summary>
        public bool IsTagManager
        {
            get
            {
                return Tag is TagManager;
            }
        }

        /// <summary>
        /// Gets or sets the value of the Comm Uri for this tag
        /// </summary>
        public string CommUri
        {
            get { return commUri; }
            set
            {
                if (commUri != value)
                {
                    // During undo or redo the change is not recorded again, but SetChanged still
                    // runs so bindings refresh.
                    if (!InUndoRedo)
                        SetChanging("CommUri");

                    commUri = value;

                    SetChanged("CommUri");
                }
            }
        }

        /// <summary>
        /// Gets or sets Visibility of the property in the property browser
        /// </summary>
        public Visibility IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                SetChanged("IsVisible");
            }
        }

        /// <summary>
        /// Gets or sets a collection of the valid server types that can be used for the comm uri.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> ValidServerTypes
        {
            get
            {
                // This copy keeps the server name as it was before any reset further down, so the
                // OpcHDA check below sees the old choice.
                ICommURI uri = new CommURI("");
                uri.Server = Tag.CommUri.Server;
                uri.Group = Tag.CommUri.Group;
                uri.Item = Tag.CommUri.Item;

                if (Tag is ITagNumeric)
                {
                    // This getter changes state on every read. A numeric tag gets OpcHDA whenever
                    // the count is below the number of ServerType members, so repeated reads can
                    // add it again.
                    if (validServerTypes.Count != Enum.GetValues(typeof (ServerType)).Length) 
                        validServerTypes.Add(ServerType.OpcHDA.ToString());
                }
                else
                {
                    // The count is compared with the member total minus one, which stands for
                    // every type except OpcHDA, and the removal only runs when it differs.
                    if (validServerTypes.Count != Enum.GetValues(typeof(ServerType)).Length - 1)
                    {
                        // This item needs to be removed. OpcHDA can not be chosen for a boolean tag.
                        int nr = validServerTypes.IndexOf(ServerType.OpcHDA.ToString());

                        if (nr != -1)
                            validServerTypes.RemoveAt(nr);

                        // If we have already selected OpcHDA and then change the datatype to boolean, reset the uri.
                        if (uri.Server == ServerType.OpcHDA.ToString())
                        {
                            if (Tag is ITag)
                            {
                                ICommURI emptyUri = new CommURI("");
                                ((ITag) Tag).Comm.Value = emptyUri.Uri;
                                emptyUri.Dispose();
                            }
                            else if (Tag is DynamicVector)
                                ((DynamicVector)Tag).CommUri = new CommURI("");
                        }
                    }
                }

                // We need to check if PI exists, otherwise remove PiHda from the list.
                if (validServerTypes.Contains(ServerType.PiHda.ToString()) && !ConfigHelper.HasPIInstalled)
                    validServerTypes.RemoveAt(validServerTypes.IndexOf(ServerType.PiHda.ToString()));

                // Entries taken out of validServerTypes above, such as OpcHDA, are dropped from
                // the named list too.
                for (int i = validServerTypesWithNames.Count - 1; i >= 0; i--)
                    if (!validServerTypes.Contains(validServerTypesWithNames[i].Key))
                        validServerTypesWithNames.RemoveAt(i);

                foreach (string s in validServerTypes)
                {
                    KeyValuePair<string, string> pair =
                        new KeyValuePair<string, string>(s, s == "None" ? StringTable.Communication_None : s);

                    // A new comparer is passed in because the default comparison would not be used
                    // here; it matches on key and value together.
                    if (!validServerTypesWithNames.Contains(pair, new KeyValueComparer()))
                        validServerTypesWithNames.Add(pair);
                }

                uri.Dispose();

                return validServerTypesWithNames;
            }
            set { validServerTypesWithNames = value; }
        }

        public Dictionary<string, List<string>> Groups
        {
            get
            {
                Dictionary<string, List<string>> res = new Dictionary<string, List<string>>();

                // A fresh dictionary is built on each read. Add throws if two supported editors
                // share a ComboName.
                foreach (IEditor editor in AbstractEditor.SupportedServers)
                    res.Add(editor.ComboName, editor.Groups.ToList());

                return res;
            }
            // The setter does nothing, so any value assigned from the UI is thrown away.
            set { }
        }

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
        /// <returns>A new object of same type as this object, containing identical properties.</returns>
        public object Clone()
        {
            // Activator keeps the runtime type, so a subclass clones as that subclass. It needs a
            // public parameterless constructor, and the clone shares this Tag.
            PropComm newComm = (PropComm)Activator.CreateInstance(GetType());
            newComm.Tag = this.Tag;

            // The lists are copied through the fields so the clone keeps the same choices.
            foreach (KeyValuePair<string, string> pair in this.ValidServerTypes)
            {
                newComm.validServerTypes.Add(pair.Key);
                newComm.validServerTypesWithNames.Add(pair);
            }
            
            newComm.IsVisible = this.IsVisible;
			
			return newComm;
        }

        /// <summary>
        /// Compares this object with a given one
        /// </summary>
        /// <param name="obj">The new object to be compared</param>
        /// <returns>zero if they are equal</returns>
        public int CompareTo(object obj)
        {
            // Every instance compares as equal to every other one, whatever it holds.
            return 0;
        }

        /// <summary>
        /// Set a new value for a this parameter
        /// </summary>
        /// <param name="newValue">The new Value</param>
        /// <param name="propertyName">The parameters name</param>
        public void SetValue(object newValue, string propertyName)
        {
        }

        /// <summary>
        /// Tag manager only. Gets or sets a value indicating if the value of this property
        /// is equal for all tags\virtual tags that are edited in the tag editor. If this
        /// property is false, this property will be displayed in brackets abobe the property
        /// grid.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                if (isCommonPropertyEqual == value)
                    return;

                // The field changes before the notification fires, so a handler reading the
                // property during the event sees the new value.
                isCommonPropertyEqual = value;
                SetChanged("IsCommonPropertyEqual");
            }
        }

        /// <summary>
        /// Tag manager only. Gets or sets a value indicating if the value of this property is sample data. 
        /// If this property is true, this property will be displayed in brackets in the property grid.
        /// </summary>
        [Browsable(false)]
        public bool IsSampleProperty
        {
            get { return isSampleProperty; }
            set
            {
                // No change notification is raised, so bindings only pick up the new value on
                // their next refresh.
                isSampleProperty = value;
            }
        }
    }
}
