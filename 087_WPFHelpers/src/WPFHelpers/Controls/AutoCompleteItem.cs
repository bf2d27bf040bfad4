/*
 * Wraps one autocomplete suggestion: a name, a category string derived from a tag type, and the
 * raw type name. The FullName property and GetFullName method turn the category into the text to
 * insert, adding "[" for lists and "." for managers. CompareTo lets a collection of items be
 * sorted by name.
 */
using Kernel.Helpers;
using System;

namespace WPFHelpers.Controls
{
    public class AutoCompleteItem : IComparable
    {
        private string _name;
        private string _type;
        private string _tagType;
        private bool _insertBracketInVectors = true;
        public AutoCompleteItem(string name)
        {
            _name = name;
        }
        /// <summary>
        /// Stores the string only as TagType. Type stays null, so FullName returns the bare name.
        /// </summary>
        public AutoCompleteItem(string name, string type) : this(name)
        {
            _tagType = type;
        }
        /// <summary>
        /// The chained constructor sets TagType to type.Name first. This body then overwrites it
        /// with stringType, while Type keeps the category derived from the Type.
        /// </summary>
        public AutoCompleteItem(string name, Type type, string stringType) : this(name, type)
        {
            _tagType = stringType;
        }
        public AutoCompleteItem(string name, Type type)
        {
            _name = name;

            if (type != null)
            {
                string _typeString = type.Name;

                // Matching is by the simple type name only, without the namespace. A name that
                // matches none of the branches leaves _type null.
                if (_typeString == "TagBool" || _typeString == "TagInteger" || _typeString == "TagFloat" || _typeString == "TagString" || _typeString == "TagDateTime")
                {
                    _type = AutoCompleteItemTypes.Variable.ToString();
                }
                else if (_typeString == "TagProperty")
                {
                    _type = AutoCompleteItemTypes.Property.ToString();
                }
                else if (_typeString == "TagManager")
                {
                    _type = AutoCompleteItemTypes.Manager.ToString();
                }
                else if (_typeString == "Vector1Dim" || _typeString == "Vector2Dim" || _typeString == "Vector3Dim" || _typeString == "DynamicVector")
                {
                    _type = AutoCompleteItemTypes.List.ToString();
                }
            }

            // TagType is set even when the name matched no category. It is null when type is null.
            _tagType = type?.Name;
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }
        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
            }
        }
        public string TagType
        {
            get
            {
                return _tagType;
            }

            set
            {
                _tagType = value;
            }
        }
        public bool InsertBracketInVectors
        {
            get
            {
                return _insertBracketInVectors;
            }

            set
            {
                _insertBracketInVectors = value;
            }
        }

        /// <summary>
        /// Ignores InsertBracketInVectors, so a List named "Values" always gives "Values[". A
        /// Manager named "Plant" gives "Plant.".
        /// </summary>
        public string FullName
        {
            get
            {
                if (_type != null)
                {
                    if (_type.Equals(AutoCompleteItemTypes.List.ToString()))
                    {
                        return $"{_name}[";
                    }
                    else if (_type.Equals(AutoCompleteItemTypes.Manager.ToString()))
                    {
                        return $"{_name}.";
                    }
                }
                return _name;
            }
        }

        /// <summary>
        /// With the argument false, a List named "Values" gives "Values". A Manager still gets its
        /// "." appended.
        /// </summary>
        public string GetFullName(bool InsertBracketInVectors)
        {
            if (_type != null)
            {
                if (_type.Equals(AutoCompleteItemTypes.List.ToString()) && InsertBracketInVectors)
                {
                    return $"{_name}[";
                }
                else if (_type.Equals(AutoCompleteItemTypes.Manager.ToString()))
                {
                    return $"{_name}.";
                }
            }
            return _name;
        }
        public int CompareTo(object obj)
        {
            AutoCompleteItem autocomplete = obj as AutoCompleteItem;
            if (autocomplete != null && autocomplete.Name != null && Name != null)
            {
                // Compares the other item's name against this one, not the reverse, so a sort
                // orders names from last to first. String.CompareTo uses culture-sensitive
                // comparison.
                return autocomplete.Name.ToString().CompareTo(Name.ToString());
            }
            else
            {
                // A null argument, an object that is not an AutoCompleteItem, or a null name on
                // either side all return 1.
                return 1;
            }
        }
    }
}
