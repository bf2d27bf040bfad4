/*
 * Wraps a TDocument as a generic AvalonDock document property under a display-name key, and
 * defines a property container whose single text value raises a "Text" change notification only
 * when the new value differs.
 */
using Editors;

using System;

using ConfigSuite.AttributeHelper;

using ConfigSuite.Languages;
using ConfigSuite;

using TagsEditor.Design;

namespace TagsEditor.PropertyObjects
{
    [AttributeDisplayName("DisplayName_DTDocument")]
    public class DTDocProperty : AvalonDock.GenericDocProperty
    {
        public DTDocProperty(TDocument doc)
            : base(doc)
        {

        }
    }

    public class PropReadOnly : AbstractPropertyContainer
    {
        private String msText;

        [Editors.HidePropertyAttribute()]
        public virtual String Text
        {
            get { return msText; }
            set
            {
                // With no current value the comparison is skipped, so a set from null always
                // notifies, even when the new value is also null.
                if (msText != null)
                {
                    if (msText.Equals(value))
                        return;
                }

                msText = value;
                SetChanged("Text");
            }
        }
    };
}
