/*
 * Stores six values for one indexed chart entry: a tag index and tag name, a tag property to
 * subscribe to, a series number, an integer index and an index type string. The constructor sets
 * every field at once, and the properties only read and write them, with no validation and no
 * change notification, so callers see exactly what was last assigned.
 */
namespace Editors.PropertyObjects
{
    public class ChartVectorIndexItem
    {
        string tagIndex;
        string tagName;
        Kernel.Tag.ITagProperty propToSubscribe;
        string indexType;
        int serieNumber;
        int index;

        /// <summary>
        /// Arguments are stored as given, so null strings or a null property object are kept and
        /// handed back by the getters.
        /// </summary>
        public ChartVectorIndexItem(string tagIndex, string tagName, Kernel.Tag.ITagProperty propToSubscribe, int serieNumber, int index, string indexType)
        {
            this.tagIndex = tagIndex;
            this.tagName = tagName;
            this.propToSubscribe = propToSubscribe;
            this.serieNumber = serieNumber;
            this.index = index;
            this.indexType = indexType;
        }

        public string TagIndex
        {
            get
            {
                return tagIndex;
            }
            set
            {
                tagIndex = value;
            }
        }

        public string TagName
        {
            get
            {
                return tagName;
            }
            set
            {
                // Skipping equal values changes nothing observable here, since the setter raises
                // no event either way.
                if (tagName == value)
                    return;
                tagName = value;
            }
        }

        public Kernel.Tag.ITagProperty PropToSubscribe
        {
            get
            {
                return propToSubscribe;
            }
            set
            {
                // The comparison is by reference, because operators cannot be declared on an
                // interface, so a different object with equal content still replaces the stored
                // one.
                if (propToSubscribe == value)
                    return;
                propToSubscribe = value;
            }
        }

        public int SerieNumber
        {
            get
            {
                return serieNumber;
            }
            set
            {
                serieNumber = value;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                if (index == value)
                    return;
                index = value;
            }
        }

        public string IndexType
        {
            get
            {
                return indexType;
            }
            set
            {
                if (indexType == value)
                    return;
                indexType = value;
            }
        }
    }
}
