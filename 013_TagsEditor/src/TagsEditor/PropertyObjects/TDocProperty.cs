/*
 * Wraps a TDocument for the generic document property base. IsDataType is always false, and
 * SelectAlarmsSettings only raises a change for "AlarmsSettings" without storing anything.
 */
using System;
using System.ComponentModel;
using Editors;
using ConfigSuite.AttributeHelper;

namespace TagsEditor.PropertyObjects
{
    [AttributeDisplayName("DisplayName_TDocument")]
    public class TDocProperty : AvalonDock.GenericDocProperty, ITagsSettings
    {
        public TDocProperty(TDocument doc):base(doc)
        {
        }

        [BrowsableAttribute(false)]
        public Boolean IsDataType
        {
            get { return false; }
        }

        public void SelectAlarmsSettings()
        {
            SetChanged("AlarmsSettings");
        }
    }
}
