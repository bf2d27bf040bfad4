/*
 * Creates tag objects: single atomic tags chosen by EnumTagType, instances of user-defined types
 * (UDTs) through TagManager, and one-, two- and three-dimensional vectors whose slots are each
 * filled with a new element. The string-based overloads first classify a type name as atomic or
 * UDT. Atomic names are mapped to the enum and handed to the enum overloads, while UDT names go
 * through TagManager.GetManager and CreateInstance. A shared instance built by the static
 * constructor backs the static CreateTag and CreateDynamicVector helpers. Non-positive sizes, a
 * null source vector or an unmapped type give null instead of throwing.
 */
using System;
using System.Collections.Generic;
using TagReferences;
using TagTypes;

namespace Kernel.Tag
{
    public class TagFactory
    {
        /// <summary>
        /// Shared factory used by the static CreateTag and CreateDynamicVector helpers; it is
        /// assigned once in the static constructor.
        /// </summary>
        private static TagFactory instance;

        public ITagReference CreateTagReference(string tagName)
        {
            return new TagReference(tagName);
        }

        public ITagReference CreateTagReference(ITag tag)
        {
            return new TagReference(tag);
        }

        /// <summary>
        /// Each atomic enum value maps to a new tag built with the argument true; None or any other
        /// value falls to default and yields null.
        /// </summary>
        public ITag Create(EnumTagType type)
        {
            switch (type)
            {
                case EnumTagType.Integer:
                    return new TagInteger(true);
                case EnumTagType.String:
                    return new TagString(true);
                case EnumTagType.Float:
                    return new TagFloat(true);
                case EnumTagType.Boolean:
                    return new TagBool(true);
                case EnumTagType.DateTime:
                    return new TagDateTime(true);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The vector is named by the string form of the type, for example Integer gives "Integer",
        /// and each slot gets its own new tag rather than a shared one.
        /// </summary>
        public Vector1Dim Create(EnumTagType type, int size)
        {
            Vector1Dim ret;

            if (size <= 0)
            {
                return null;
            }

            ret = new Vector1Dim(Converter(type), size);

            for (int i = 0; i < size; i++)
                ret[i] = (AbstractTypeString)Create(type);
            return ret;
        }

        /// <summary>
        /// Wraps an existing one-dimensional vector as dynamic or fixed; a null source or the None
        /// type is rejected before anything is built.
        /// </summary>
        public Vector1Dim Create(EnumTagType type, bool bDynamic,
            Vector1Dim oldTag)
        {
            Vector1Dim ret;

            if (oldTag == null)
            {
                return null;
            }

            if (type == EnumTagType.None)
            {
                return null;
            }

            if (bDynamic)
            {
                // A source that is already dynamic is rebuilt from the type name, its current
                // Size1 value and the source itself.
                if (oldTag is DynamicVector)
                {
                    ret = new DynamicVector(type.ToString(),
                        oldTag.Size1.ValueInt, oldTag);
                }
                else
                {
                    // A fixed source is turned into a dynamic one through the single-argument
                    // constructor.
                    ret = new DynamicVector(oldTag);
                }
            }
            else
            {
                ret = new Vector1Dim(oldTag as DynamicVector);
            }

            return ret;
        }

        /// <summary>
        /// <param type="type">Tag type.</param>
        /// <param size1="size1">The first dimension size.</param>
        /// <param size2="size2">The second dimension.</param>
        /// <return>The tag vector created.</return>
        /// </summary>
        public Vector2Dim Create(EnumTagType type, int size1, int size2)
        {
            Vector2Dim ret;

            if (size1 <= 0
                || size2 <= 0)
            {
                return null;
            }

            // Worked example: size1 = 2 and size2 = 3 give a 2 by 3 vector, and the nested loops
            // fill all 6 slots.
            ret = new Vector2Dim(Converter(type), size1, size2);

            for (int i = 0; i < size1; i++)
            {
                for (int j = 0; j < size2; j++)
                {
                    ret[i, j] = (AbstractTypeString)Create(type);
                }
            }
            return ret;
        }

        /// <summary>
        /// <param type="type">Tag type.</param>
        /// <param size1="size1">The first dimension size.</param>
        /// <param size2="size2">The second dimension.</param>
        /// <param size3="size3">The third dimension</param>
        /// <return>The tag vector created.</return>
        /// </summary>
        public Vector3Dim Create(EnumTagType type,
            int size1, int size2, int size3)
        {
            Vector3Dim ret;

            if (size1 <= 0
                || size2 <= 0
                || size3 <= 0)
            {
                return null;
            }

            // All three sizes must be positive. For example, 2, 2 and 2 produce 8 separately
            // created tags.
            ret = new Vector3Dim(Converter(type),
                size1, size2, size3);

            for (int i = 0; i < size1; i++)
            {
                for (int j = 0; j < size2; j++)
                {
                    for (int k = 0; k < size3; k++)
                    {
                        ret[i, j, k] = (AbstractTypeString)Create(type);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// The comparison ignores case, so "integer" or "BOOLEAN" count as atomic. String.Compare
        /// puts null before any string, so null is not atomic.
        /// </summary>
        public static bool IsAtomic(string type)
        {
            if (String.Compare(type, "Boolean", true) == 0
                || String.Compare(type, "Integer", true) == 0
                || String.Compare(type, "Float", true) == 0
                || String.Compare(type, "String", true) == 0
                || String.Compare(type, "DateTime", true) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any name outside the five atomic ones counts as a UDT, including unknown names, so IsUDT
        /// alone does not prove a type exists.
        /// </summary>
        public static bool IsUDT(string type)
        {
            return !IsAtomic(type);
        }

        public static bool IsValidType(string type)
        {
            if (IsAtomic(type))
            {
                return true;
            }

            // A name that is not atomic is valid only if it matches a registered UDT name,
            // ignoring case.
            foreach (string item in TagManager.UDTList)
            {
                if (String.Compare(item, type, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public static IList<string> TagTypes
        {
            get
            {
                IList<string> lst;

                lst = TagManager.UDTList;
                // Each Insert(0) pushes earlier entries right, so inserting DateTime first and
                // Boolean last gives Boolean, Integer, Float, String, DateTime, followed by the
                // UDT names.
                lst.Insert(0, "DateTime");
                lst.Insert(0, "String");
                lst.Insert(0, "Float");
                lst.Insert(0, "Integer");
                lst.Insert(0, "Boolean");
                return lst;
            }
        }

        public static IList<string> TagTypesScreenTags
        {
            get
            {
                IList<string> lst;

                lst = TagTypes;
                // "Generic" goes ahead of the list from TagTypes, so it becomes the first entry.
                lst.Insert(0, "Generic");
                return lst;
            }
        }

        /// <summary>
        /// Case-insensitive name-to-enum mapping; any unrecognized string, including a UDT name,
        /// gives None.
        /// </summary>
        private EnumTagType Converter(string c)
        {
            if (String.Compare(c, "Boolean", true) == 0)
            {
                return EnumTagType.Boolean;
            }
            else
            {
                if (String.Compare(c, "Integer", true) == 0)
                {
                    return EnumTagType.Integer;
                }
                else
                {
                    if (String.Compare(c, "Float", true) == 0)
                    {
                        return EnumTagType.Float;
                    }
                    else
                    {
                        if (String.Compare(c, "String", true) == 0)
                        {
                            return EnumTagType.String;
                        }
                        else
                        {

                            if (String.Compare(c, "DateTime", true) == 0)
                            {
                                return (EnumTagType.DateTime);
                            }
                            else
                            {
                                return EnumTagType.None;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of the string mapping. None and any other value give the text "None".
        /// </summary>
        private string Converter(EnumTagType c)
        {
            switch (c)
            {
                case EnumTagType.Integer:
                    return ("Integer");
                case EnumTagType.String:
                    return ("String");
                case EnumTagType.Float:
                    return ("Float");
                case EnumTagType.Boolean:
                    return ("Boolean");
                case EnumTagType.DateTime:
                    return ("DateTime");
                default:
                    return ("None");
            }
        }

        /// <summary>
        /// Returns object because the result is either an ITag for an atomic name or whatever the
        /// UDT manager's CreateInstance yields. An unknown UDT name gives null when GetManager
        /// returns no manager.
        /// </summary>
        public object Create(string type)
        {
            if (IsUDT(type))
            {
                TagManager temp = TagManager.GetManager(type, true);

                if (temp == null)
                {
                    return null;
                }

                return temp.CreateInstance();
            }
            else
            {
                return Create(Converter(type));
            }
        }

        /// <summary>
        /// Atomic names are sent to the enum overload, which repeats the size check. UDT names
        /// build a vector named by the type string itself.
        /// </summary>
        public Vector1Dim Create(string type, int size)
        {
            Vector1Dim ret;

            if (size <= 0)
            {
                return null;
            }

            if (!IsUDT(type))
            {
                return Create(Converter(type), size);
            }

            ret = new Vector1Dim(type, size);

            for (int i = 0; i < size; i++)
                ret[i] = (TagManager)Create(type);
            return ret;
        }

        /// <summary>
        /// The null check comes first, so it covers both paths. Atomic names are delegated to the
        /// enum overload, and UDT names follow the same dynamic or fixed rules using the name as
        /// given.
        /// </summary>
        public Vector1Dim Create(string type, bool bDynamic,
            Vector1Dim oldTag)
        {
            Vector1Dim ret;

            if (oldTag == null)
            {
                return null;
            }

            if (!IsUDT(type))
            {
                return Create(Converter(type), bDynamic, oldTag);
            }

            if (bDynamic)
            {
                if (oldTag is DynamicVector)
                {
                    ret = new DynamicVector(type, oldTag.Size1.ValueInt, oldTag);
                }
                else
                {
                    ret = new DynamicVector(oldTag);
                }
            }
            else
            {
                ret = new Vector1Dim(oldTag as DynamicVector);
            }

            return ret;
        }

        /// <summary>
        /// <param type="type">Tag type.</param>
        /// <param size1="size1">The first dimension size.</param>
        /// <param size2="size2">The second dimension.</param>
        /// <return>The tag vector created.</return>
        /// </summary>
        public Vector2Dim Create(string type, int size1, int size2)
        {
            Vector2Dim ret;

            if (size1 <= 0
                || size2 <= 0)
            {
                return null;
            }

            if (!IsUDT(type))
            {
                return Create(Converter(type), size1, size2);
            }

            // UDT path: each of the size1 × size2 slots receives its own new instance created from
            // the type name.
            ret = new Vector2Dim(type, size1, size2);

            for (int i = 0; i < size1; i++)
                for (int j = 0; j < size2; j++)
                    ret[i, j] = (TagManager)Create(type);
            return ret;
        }

        /// <summary>
        /// <param type="type">Tag type.</param>
        /// <param size1="size1">The first dimension size.</param>
        /// <param size2="size2">The second dimension.</param>
        /// <param size3="size3">The third dimension</param>
        /// <return>The tag vector created.</return>
        /// </summary>
        public Vector3Dim Create(string type, int size1, int size2, int size3)
        {
            Vector3Dim ret;

            if (size1 <= 0
                || size2 <= 0
                || size3 <= 0)
            {
                return (null);
            }

            if (!IsUDT(type))
            {
                return Create(Converter(type), size1, size2, size3);
            }

            // UDT path: each of the size1 × size2 × size3 slots receives its own instance. For
            // example, 1, 2 and 3 create 6.
            ret = new Vector3Dim(type, size1, size2, size3);

            for (int i = 0; i < size1; i++)
                for (int j = 0; j < size2; j++)
                    for (int k = 0; k < size3; k++)
                        ret[i, j, k] = (TagManager)Create(type);
            return (ret);
        }

        /// <summary>
        /// The static helpers forward to the shared instance and return object, so callers must
        /// cast the result to the expected tag or vector type.
        /// </summary>
        public static object CreateTag(string type)
        {
            return (instance.Create(type));
        }

        public static object CreateTag(string type, int dim1)
        {
            return (instance.Create(type, dim1));
        }

        public static object CreateTag(string type, int dim1, int dim2)
        {
            return (instance.Create(type, dim1, dim2));
        }

        public static object CreateTag(string type, int dim1, int dim2, int dim3)
        {
            return (instance.Create(type, dim1, dim2, dim3));
        }

        public static object CreateTag(EnumTagType type)
        {
            return (instance.Create(type));
        }

        /// <summary>
        /// Builds a one-element vector first and then converts it. That vector is a plain
        /// Vector1Dim, so the conversion takes the branch that wraps a non-dynamic source. If the
        /// one-element vector cannot be built, oldTag is null and the result is null.
        /// </summary>
        public static object CreateDynamicVector(string type)
        {
            Vector1Dim oldTag;

            oldTag = CreateTag(type, 1) as Vector1Dim;
            return (instance.Create(type, true, oldTag));
        }

        /// <summary>
        /// Public, so separate factories can exist besides the shared instance.
        /// </summary>
        public TagFactory()
        {
        }

        /// <summary>
        /// The static constructor runs before the first static member is used, so instance is set
        /// before any CreateTag call reaches it.
        /// </summary>
        static TagFactory()
        {
            instance = new TagFactory();
        }

    }
}
