namespace ServiceCommonTypes.Tags
{
    using System;

    /// <summary>
    /// Classe per definire una chiave composta da una coppia &lt;Stringa, Byte&gt;.
    /// la stringa viene formattata eliminado i nomi dei manager e formattando tutti i caratteri in maiuscolo
    /// evitando di dover fare dei confronti migliori nel GetHashCode e nel Equals
    /// </summary>
    public partial class TagKey : IEquatable<TagKey>
    {
        #region Private Members

        private string m_sName;

        private byte m_byPropertyIndex;

        #endregion

        #region Public Properties

        public string Name
        {
            get { return m_sName; }
            private set { m_sName = value; }

        }

        public byte PropertyIndex
        {
            get { return m_byPropertyIndex; }
            private set { m_byPropertyIndex = value; }

        }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Accepts "NAME;INDEX" or a plain name. With "Line1/Motor 1;3" the name is "MOTOR1" and
        /// the index is 3.
        /// </summary>
        public TagKey(string propertyName)
        {
            // Il nome del tag puo' contenere il valore della propeta' desiderata .
            // Per tag semplici propertyIndex = 0.
            // vedere comando nettagattributes di plcnettagprovider
            if (propertyName.Contains(";"))
            {
                // Formatting strips the path before the split. A path segment that contains ';'
                // would also be cut away here.
                propertyName = FormatTagName(propertyName);
                string[] splittedName = propertyName.ToUpper().Split(';');

                Name = splittedName[0];
                // Throws if the part after ';' is empty, not numeric or greater than 255.
                byte propertyIndex = byte.Parse(splittedName[1]);
                PropertyIndex = propertyIndex;

                splittedName[0] = null;
                splittedName[1] = null;
                splittedName = null;
            }
            else
            {
                Name = FormatTagName(propertyName);
                PropertyIndex = 0;
            }

            propertyName = null;
        }

        /// <summary>
        /// The key of an item as a client sends it: "NAME;INDEX" (the subscribed key's ToString) or
        /// a plain name with the item's PropertyIndex.
        /// </summary>
        public TagKey(ChangedItem item)
            : this(new TagKey(item.Key).Name, item.PropertyIndex)
        {
        }

        public TagKey(ChangedItemWithTypeServer item)
            : this(item.Key, item.PropertyIndex)
        {
        }

        public TagKey(string name, byte index)
        {
            Name = FormatTagName(name);
            PropertyIndex = index;

            name = null;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Returns null or empty input unchanged. Otherwise it returns the last path segment with
        /// spaces removed, upper-cased.
        /// </summary>
        public static string FormatTagName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            var res = FormatTagNameNormalCase(name);

            // A name that ends with a separator has an empty last segment, so the original input
            // is returned unchanged and not upper-cased.
            if (string.IsNullOrEmpty(res))
                return name;

            return res.ToUpper();
        }

        public static string FormatTagNameNormalCase(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            // '\' is handled before '/', so "A\B/C" becomes "C".
            if (name.Contains(@"\"))
            {
                string[] splittedName = name.Split(@"\".ToCharArray());
                name = splittedName[splittedName.Length - 1];
            }
            if (name.Contains("/"))
            {
                string[] splittedName = name.Split("/".ToCharArray());
                name = splittedName[splittedName.Length - 1];
            }

            return name.Replace(" ", "");
        }

        /// <summary>
        /// Like FormatTagNameNormalCase, but spaces and case are kept.
        /// </summary>
        public static string RemoveManagerName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            if (name.Contains(@"\"))
            {
                string[] splittedName = name.Split(@"\".ToCharArray());
                name = splittedName[splittedName.Length - 1];
            }
            if (name.Contains("/"))
            {
                string[] splittedName = name.Split("/".ToCharArray());
                name = splittedName[splittedName.Length - 1];
            }

            return name;
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return Name + ";" + PropertyIndex;
        }

        public override int GetHashCode()
        {
            // Names are already upper-cased by FormatTagName, so this ordinal hash agrees with the
            // case-insensitive Equals for keys built by the constructors.
            return Name.GetHashCode() + PropertyIndex;
        }

        #endregion

        #region Implementa la classe IEquatable<TagKey>

        public bool Equals(TagKey other)
        {
            // Throws on a null argument, so keys must never be compared with null.
            if (!Name.Equals(other.Name, StringComparison.CurrentCultureIgnoreCase))
                return false;

            return PropertyIndex == other.PropertyIndex;
        }

        #endregion
    }
}
