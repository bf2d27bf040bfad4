/*
 * Wraps a tag name used in scripts and resolves it to live tag properties through ViewerTagManager
 * each time a value is read or written. An optional suffix after a dot in the name is parsed into
 * a PropArrayNames value, which picks the property index to subscribe to. GetMember, GetIndex and
 * GetProp build new wrappers by extending or looking up the name, and some of those wrappers carry
 * an already-resolved property. A shared default instance, marked in the static constructor,
 * short-circuits every accessor, either returning "?????" or handing itself back. Names wrapped in
 * double quotes are treated as string literals and served from a property held locally.
 */
using System;
using System.Collections.Generic;
using ConfigSuite.Internationalization;
using ServiceCommonTypes.Tags;
using System.Collections;
using Kernel.Helpers;
using Kernel.Messages;

namespace Kernel.Tag
{
    public class ScriptTagWrapper : ITypeString, IDisposable, ICloneable
    {
        /// <summary>
        /// Built once, on the first GetSubscribedProperty call for a quoted name, and returned on
        /// every later call.
        /// </summary>
        private TagProperty stringProperty = null;


        /// <summary>
        /// The only instance with the default flag set; the static constructor assigns it before
        /// any other code can use the class.
        /// </summary>
        static ScriptTagWrapper defaultInstance;

        public static ScriptTagWrapper Default => defaultInstance;
        /// <summary>
        /// Property index used when no index is passed; it stays at the enum's zero value unless a
        /// dotted suffix parses.
        /// </summary>
        private PropArrayNames propArrayName;
        /// <summary>
        /// Keyed by ConfiguredTag plus member and filled on first lookup. Null or empty results are
        /// stored too, so a failed lookup is not repeated. Dispose sets it to null, and GetMember
        /// recreates it.
        /// </summary>
        private Dictionary<string, string> propertyNameCache = new Dictionary<string, string>();
        private bool isDefaultInstance;
        /// <summary>
        /// Selects the typed read in the Value getter. Empty means ValueScript.
        /// </summary>
        private string propType = "";
        /// <summary>
        /// Set only through the private constructor used by GetMember and GetProp. When present,
        /// reads use it directly and skip name resolution.
        /// </summary>
        private ITagProperty internalProperty = null;
        private IEnumerator<AbstractTypeString> internalReferences = null;

        static ScriptTagWrapper()
        {
            ScriptTagWrapper wrapper = new ScriptTagWrapper();
            wrapper.IsDefaultInstance = true;
            defaultInstance = wrapper;
        }

        public ScriptTagWrapper()
        {
            IsDefaultInstance = false;
            internalReferences = null;
        }
        public ScriptTagWrapper(string tag) : this()
        {
            ConfiguredTag = tag;
        }
        /// <summary>
        /// Chains through this(configuredTag) and then this(), so the default flag is cleared and
        /// the name is set before the property is attached.
        /// </summary>
        private ScriptTagWrapper(ITagProperty prop, string configuredTag) : this(configuredTag)
        {
            InternalProperty = prop;
        }
        private string configuredTag;
        private bool IsDefaultInstance
        {
            get
            {
                return isDefaultInstance;
            }
            set
            {
                isDefaultInstance = value;
            }
        }

        public string ConfiguredTag
        {
            get
            {
                return configuredTag;
            }
            set
            {
                configuredTag = value;
            }
        }
        public void SetName(TagManager parent, string name)
        {
        }
        public TagManager GetParent()
        {
            return null;
        }

        public string StringType
        {
            get
            {
                return "";
            }
        }
        public string AtomicName
        {
            get
            {
                return ConfiguredTag;
            }
        }
        public string _Name
        {
            get
            {
                return ConfiguredTag;
            }
        }
        /// <summary>
        /// "Tank[2]" gives "Tank". Only a bracket group at the very end is removed, so "A[1].B" is
        /// returned unchanged.
        /// </summary>
        public string _NameWithoutIndexes
        {
            get
            {

                return RemoveIndexes(_Name);
            }
        }
        /// <summary>
        /// "Area/Tank.Level" gives "Area/Tank". A dot at index 0 is ignored. With no usable dot and
        /// no slash, LastIndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public string _ParentName
        {
            get
            {
                if (_Name.LastIndexOf('.') > 0)
                {
                    return _Name.Substring(0, _Name.LastIndexOf('.'));
                }
                return _Name.Substring(0, _Name.LastIndexOf('/'));
            }
        }

        /// <summary>
        /// Re-derives propArrayName from ConfiguredTag with the same rules as the implicit
        /// conversion, but leaves ConfiguredTag as it is. The resolved full name is used only to
        /// find the last path segment.
        /// </summary>
        public void CheckTagProperty()
        {
            string preConfiguredTag = ConfiguredTag;
            string finalTag = preConfiguredTag;

            if (preConfiguredTag != null && !preConfiguredTag.Contains("/"))
            {
                finalTag = ViewerTagManager.GetFullTagName(preConfiguredTag);
            }

            // The full-name lookup above has already run even when this returns for a name without
            // a dot.
            if (preConfiguredTag == null || !preConfiguredTag.Contains("."))
            {
                return;
            }

            string str;
            if (finalTag.Contains("/"))
            {
                // If "Tank.Level" resolved to "Area/Tank", str becomes "Tank" and the remainder
                // below is ".Level", trimmed to "Level".
                str = finalTag.Substring(finalTag.LastIndexOf("/") + 1);
            }
            else
            {
                str = finalTag;
            }

            if (!preConfiguredTag.Contains(str))
            {
                return;
            }

            // IndexOf finds the first occurrence, so a segment text that appears earlier in the
            // name shifts where the suffix starts.
            string name = preConfiguredTag.Substring(preConfiguredTag.IndexOf(str) + str.Length);
            if (name.StartsWith("."))
            {
                name = name.Substring(1);
            }

            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // Enum.TryParse also accepts numeric text, so "3" yields index 3 even if no member is
            // named for it. A suffix that fails to parse leaves the previous value.
            if (!Enum.TryParse(name, out PropArrayNames type))
            {
                return;
            }
            propArrayName = type;
        }
        public string PropType
        {
            get
            {
                return propType;
            }
            set
            {
                propType = value;
            }
        }

        private ITagProperty InternalProperty
        {
            get
            {
                return internalProperty;
            }
            set
            {
                internalProperty = value;
            }
        }

        private IEnumerator<AbstractTypeString> InternalReferences
        {
            get
            {
                return internalReferences;
            }
        }

        public void UpdateInternalTagReference()
        {
        }


        /// <summary>
        /// Names containing a slash are kept as given, and so are names that start or end with a
        /// quote. Any other name is replaced by its resolved full name, which becomes
        /// ConfiguredTag. The suffix is then parsed as in CheckTagProperty.
        /// </summary>
        public static implicit operator ScriptTagWrapper(string tagName)
        {
            string fullName = tagName;
            if (tagName != null && !tagName.Contains("/") && !tagName.StartsWith("\"") && !tagName.EndsWith("\""))
            {
                fullName = ViewerTagManager.GetFullTagName(tagName);
            }

            ScriptTagWrapper result = new ScriptTagWrapper(fullName);

            if (tagName == null || !tagName.Contains("."))
            {
                return result;
            }

            string s;
            if (fullName.Contains("/"))
            {
                s = fullName.Substring(fullName.LastIndexOf("/") + 1);
            }
            else
            {
                s = fullName;
            }

            // If the resolved last segment does not occur in the original text, propArrayName
            // stays at its zero value.
            if (tagName.Contains(s))
            {
                string compliedName = tagName.Substring(tagName.IndexOf(s) + s.Length);

                if (compliedName.StartsWith("."))
                {
                    compliedName = compliedName.Substring(1);
                }

                if (!string.IsNullOrEmpty(compliedName))
                {
                    if (Enum.TryParse(compliedName, out PropArrayNames type))
                    {
                        result.propArrayName = type;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The member string is appended with no separator, so the caller supplies any dot. An
        /// empty lookup result gives a name-only wrapper; otherwise the new wrapper carries the
        /// property found under the formatted key.
        /// </summary>
        public ScriptTagWrapper GetMember(string member)
        {
            if (!IsDefaultInstance)
            {

                if (propertyNameCache == null)
                {
                    propertyNameCache = new Dictionary<string, string>();
                }
                // A null ConfiguredTag concatenates as an empty string here.
                if (!propertyNameCache.TryGetValue(ConfiguredTag + member, out string prop))
                {
                    prop = ViewerTagManager.GetPropertyFromName(ConfiguredTag + member);
                    propertyNameCache.Add(ConfiguredTag + member, prop);
                }

                if (string.IsNullOrEmpty(prop))
                {
                    return new ScriptTagWrapper(ConfiguredTag + member);
                }

                return new ScriptTagWrapper(ViewerTagManager.GetTagProperty(ServiceCommonTypes.Tags.TagKey.FormatTagName(prop), true), ConfiguredTag + member);
            }

            return Default;
        }
        public ScriptTagWrapper GetIndex(params int[] indexes)
        {
            if (!IsDefaultInstance)
            {
                string name = ConfiguredTag;
                // "Tank" with (1, 2) becomes "Tank[1,2]". Zero indexes, or more than three, leave
                // the name unchanged. PropType and propArrayName are not carried over to the new
                // wrapper.
                switch (indexes.Length)
                {
                    case 0: break;

                    case 1: name += "[" + indexes[0] + "]"; break;
                    case 2: name += "[" + indexes[0] + "," + indexes[1] + "]"; break;
                    case 3: name += "[" + indexes[0] + "," + indexes[1] + "," + indexes[2] + "]"; break;
                }
                return new ScriptTagWrapper(name);
            }
            return Default;
        }
        /// <summary>
        /// Same path as the Value getter but without the PropType conversion. An empty name logs an
        /// error and yields a null string instead of "?????".
        /// </summary>
        public ScriptVar GetValue()
        {
            if (IsDefaultInstance)
            {
                return "?????";
            }
            if (InternalProperty != null)
            {
                return InternalProperty.ValueScript;
            }
            if (string.IsNullOrEmpty(ConfiguredTag))
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Graphics, StringTable.ScriptTagWrapper_OldDllVersion);
                return (string)null;
            }
            // The enum value is cast to byte, so only its low eight bits select the index.
            ITagProperty tagProperty = GetSubscribedProperty((byte)propArrayName);
            if (tagProperty == null)
            {
                return "?????";
            }
            return tagProperty.ValueScript;
        }
        /// <summary>
        /// Checks run in order: default instance, attached property, empty name, subscribed
        /// property, then the PropType choice.
        /// </summary>
        public ScriptVar Value
        {
            get
            {
                if (IsDefaultInstance)
                {
                    return "?????";
                }
                if (InternalProperty != null)
                {
                    return InternalProperty.ValueScript;
                }
                if (string.IsNullOrEmpty(ConfiguredTag))
                {
                    return "?????";
                }

                ITagProperty tagProperty = GetSubscribedProperty((byte)propArrayName);
                if (tagProperty == null)
                {
                    return "?????";
                }
                if (string.IsNullOrEmpty(PropType))
                {
                    return tagProperty.ValueScript;
                }

                // Upper-casing lets "integer" or "Float" match. Any unrecognised type falls back
                // to ValueScript.
                string type = PropType.ToUpper();
                if (type == "INTEGER")
                {
                    return tagProperty.ValueInt;
                }
                else if (type == "FLOAT")
                {
                    return tagProperty.ValueReal;
                }
                else if (type == "BOOLEAN")
                {
                    return tagProperty.ValueBool;
                }
                else if (type == "STRING")
                {
                    return tagProperty.ValueString;
                }
                else if (type == "DATETIME")
                {
                    return tagProperty.ValueDateTime;
                }
                return tagProperty.ValueScript;
            }
            // With an attached property, the value is written to it and then, if the name is set,
            // written again to the property subscribed at that property's Index. A missing
            // property is skipped without error.
            set
            {
                if (IsDefaultInstance)
                {
                    return;
                }
                if (InternalProperty != null)
                {
                    InternalProperty.ValueScript = value;
                }

                if (string.IsNullOrEmpty(ConfiguredTag))
                {
                    return;
                }

                if (InternalProperty == null)
                {
                    ITagProperty tagProperty = GetSubscribedProperty((byte)propArrayName);
                    if (tagProperty != null)
                    {
                        tagProperty.ValueScript = value;
                    }
                    return;
                }

                ITagProperty subscribedProperty = GetSubscribedProperty(InternalProperty.Index);
                if (subscribedProperty != null)
                {
                    subscribedProperty.ValueScript = value;
                }
            }
        }


        public ITagProperty GetSubscribedProperty()
        {
            return GetSubscribedProperty((byte)propArrayName);
        }
        /// <summary>
        /// Resolution order: the default instance gives null, an empty name gives the attached
        /// property, a quoted name gives the local string property, and anything else is looked up
        /// by key.
        /// </summary>
        public ITagProperty GetSubscribedProperty(int propIndex)
        {
            if (IsDefaultInstance)
            {
                return null;
            }
            if (string.IsNullOrEmpty(ConfiguredTag))
            {
                if (InternalProperty != null)
                {
                    return InternalProperty;
                }
                return null;
            }

            // Length > 1 keeps a lone quote character from counting as a literal. "\"abc\"" gives
            // "abc". The cached property keeps the first propIndex it was built with, even when a
            // different index is passed later.
            if (ConfiguredTag.Length > 1 && ConfiguredTag.StartsWith("\"") && ConfiguredTag.EndsWith("\""))
            {//STRING
                if (stringProperty == null)
                {
                    stringProperty = new TagProperty(propIndex);
                    stringProperty.SetType(EnumTagType.String);
                    stringProperty.Value = ConfiguredTag.Substring(1, ConfiguredTag.Length - 2);
                }
                return stringProperty;
            }



            string name = ConfiguredTag;
            if (!string.IsNullOrEmpty(name))
            {
                // After trimming, an '@' at position 0 does not trigger the screen-name
                // translation.
                if (name.Trim().LastIndexOf('@') > 0)
                {
                    name = ViewerTagManager.GetTagNameFromScreenTagName(name);
                    if (string.IsNullOrEmpty(name))
                    {
                        return null;
                    }
                }
            }
            // The key joins name and index with a semicolon, e.g. "Area/Tank;3".
            return ViewerTagManager.GetTagProperty(name + ";" + propIndex, true);
        }
        /// <summary>
        /// Uses the same '@' translation as GetSubscribedProperty, but returns null rather than
        /// Default when translation or lookup fails. The new wrapper keeps the untranslated
        /// ConfiguredTag.
        /// </summary>
        public ScriptTagWrapper GetProp(int prop)
        {
            if (!IsDefaultInstance)
            {
                string name = ConfiguredTag;
                if (!string.IsNullOrEmpty(name))
                {
                    if (name.Trim().LastIndexOf('@') > 0)
                    {
                        name = ViewerTagManager.GetTagNameFromScreenTagName(name);
                        if (string.IsNullOrEmpty(name))
                        {
                            return null;
                        }
                    }
                }
                ITagProperty tagProperty = ViewerTagManager.GetTagProperty(name + ";" + prop, true);

                if (tagProperty != null)
                {
                    return new ScriptTagWrapper(tagProperty, ConfiguredTag);
                }
                return null;
            }
            return Default;
        }
        /// <summary>
        /// An empty name matches the check, because -1 equals Length - 1, and then Substring(0, -1)
        /// throws. A name ending in ']' with no '[' throws the same way.
        /// </summary>
        private string RemoveIndexes(string name)
        {
            if (name.LastIndexOf(']') == name.Length - 1)
            {
                return name.Substring(0, name.LastIndexOf('['));
            }
            return name;
        }

        /// <summary>
        /// Only the name cache is released, so the wrapper still works afterwards.
        /// </summary>
        public void Dispose()
        {
            if (propertyNameCache != null)
            {
                propertyNameCache.Clear();
                propertyNameCache = null;
            }
        }
        public object Clone()
        {
            return null;
        }
    }




}
