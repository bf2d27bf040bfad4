/*
 * Creates tag objects by type name and size through one shared factory, and rebuilds an existing
 * tag as a new type or shape. The realloc overloads, except the bDynamic one, first create the new
 * tag and then move the old tag's settings into it. The copy matches the ranks of the two tags and
 * copies the overlapping part of any vector. It then copies each element by reflection, matching
 * properties by name and type. Some rules block conversions that would not fit, such as float
 * limits into integer tags.
 */
using Kernel.Alarm;
using Kernel.Tag;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
 
namespace TagsEditor.Controls.TagsList
{
    /// <summary>
    /// Has no state of its own, so every instance shares the same static factory.
    /// </summary>
    public class TagItemAllocator
    {
        /// <summary>
        /// Static, so all allocator instances share one factory for creation.
        /// </summary>
        private static TagFactory tagFactory = new TagFactory();
        /// <summary>
        /// Each alloc overload forwards its type name and zero to three sizes to the matching
        /// factory Create overload, and returns whatever the factory builds.
        /// </summary>
        public object alloc(string sType)
        {
            return tagFactory.Create(sType);
        }

        public object alloc(string sType, int nSize1)
        {
            return tagFactory.Create(sType, nSize1);
        }

        public object alloc(string sType, int nSize1, int nSize2)
        {
            return tagFactory.Create(sType, nSize1, nSize2);
        }

        public object alloc(string sType, int nSize1, int nSize2, int nSize3)
        {
            return tagFactory.Create(sType, nSize1, nSize2, nSize3);
        }

        /// <summary>
        /// Builds a fresh tag of the requested type, then copies the old tag's settings and name
        /// into it. The old tag is read but not changed.
        /// </summary>
        public object realloc(object oldTag, string sType)
        {
            object obj = null;
            obj = tagFactory.Create(sType);
            copyData(ref obj, oldTag);
            return obj;
        }

        public object realloc(object oldTag, string sType, int nSize1)
        {
            object obj = null;
            obj = tagFactory.Create(sType, nSize1);
            this.copyData(ref obj, oldTag);
            return obj;
        }

        /// <summary>
        /// Does not call copyData. It hands the old tag to the factory as a Vector1Dim, which is
        /// null when the old tag is not one-dimensional, and leaves any copying to the factory.
        /// </summary>
        public object realloc(object oldTag, string sType, bool bDynamic)
        {
            return tagFactory.Create(sType, bDynamic, oldTag as Vector1Dim);
        }

        /// <summary>
        /// For example, turning a 1-dim tag of length 5 into a 3x2 tag copies old [0..2] into new
        /// [0..2, 0]; old elements 3 and 4 are dropped.
        /// </summary>
        public object realloc(object oldTag, string sType, int nSize1, int nSize2)
        {
            object obj = null;
            obj = tagFactory.Create(sType, nSize1, nSize2);
            copyData(ref obj, oldTag);
            return obj;
        }

        public object realloc(object oldTag, string sType, int nSize1, int nSize2, int nSize3)
        {
            object obj = null;
            obj = tagFactory.Create(sType, nSize1, nSize2, nSize3);
            this.copyData(ref obj, oldTag);
            return obj;
        }

        /// <summary>
        /// Copies content from source into destination by their ranks: a tag that is not an
        /// AbstractVector counts as rank 0. Vector-to-vector copies cover only the overlap of each
        /// shared dimension. Any dimension one side lacks is read or written at index 0. Finally
        /// the destination takes the source's parent and atomic name.
        /// </summary>
        private void copyData(ref object destination, object source)
        {
            int destinationRank = 0;
            int sourceRank = 0;
            AbstractVector abstractVector = null;
            AbstractVector abstractVector1 = null;
            object obj = null;
            int i;
            int j;
            int k;
            // The ranks stay 0 for non-vector tags, and the vector locals stay null, so the rank
            // switch below must not index them in the rank-0 branches.
            if (destination is AbstractVector)
            {
                abstractVector = (AbstractVector)destination;
                destinationRank = abstractVector.Rank;
            }
            if (source is AbstractVector)
            {
                abstractVector1 = (AbstractVector)source;
                sourceRank = abstractVector1.Rank;
            }
            switch (destinationRank)
            {
                // Scalar destination: when the source is a vector, only its first element is
                // copied.
                case 0:
                    switch (sourceRank)
                    {
                        case 1:
                            copyProperties(destination, ((Vector1Dim)abstractVector1)[0]);
                            break;
                        case 2:
                            copyProperties(destination, ((Vector2Dim)abstractVector1)[0, 0]);
                            break;
                        case 3:
                            copyProperties(destination, ((Vector3Dim)abstractVector1)[0, 0, 0]);
                            break;
                        // Source rank 0, or any rank beyond 3, copies the two objects' properties
                        // directly.
                        default:
                            copyProperties(destination, source);
                            break;
                    }
                    break;
                case 1:
                    switch (sourceRank)
                    {
                        // Scalar source into a vector: only the first element [0] receives the
                        // settings, and the other elements keep their factory defaults.
                        case 0:
                            obj = ((Vector1Dim)abstractVector)[0];
                            copyProperties(obj, source);
                            break;
                        case 1:
                            // The loop bound is the smaller of the two lengths, so a shrink drops
                            // the tail and a grow leaves the new tail at defaults. Length 4 into
                            // length 6 copies indices 0 to 3.
                            for (i = 0; i < abstractVector.GetLength(0) && i < abstractVector1.GetLength(0); i++)
                            {
                                copyElement(((Vector1Dim)abstractVector)[i], ((Vector1Dim)abstractVector1)[i]);
                            }
                            break;
                        // A 2-dim source feeds the 1-dim destination from its first column [i, 0]
                        // only.
                        case 2:
                            for (i = 0; i < abstractVector.GetLength(0) && i < abstractVector1.GetLength(0); i++)
                            {
                                copyElement(((Vector1Dim)abstractVector)[i], ((Vector2Dim)abstractVector1)[i, 0]);
                            }
                            break;
                        case 3:
                            for (i = 0; i < abstractVector.GetLength(0) && i < abstractVector1.GetLength(0); i++)
                            {
                                copyElement(((Vector1Dim)abstractVector)[i], ((Vector3Dim)abstractVector1)[i, 0, 0]);
                            }
                            break;
                    }
                    break;
                case 2:
                    switch (sourceRank)
                    {
                        case 0:
                            obj = ((Vector2Dim)abstractVector)[0, 0];
                            copyProperties(obj, source);
                            break;
                        case 1:
                            for (i = 0; i < abstractVector.GetLength(0) && i < abstractVector1.GetLength(0); i++)
                            {
                                copyElement(((Vector2Dim)abstractVector)[i, 0], ((Vector1Dim)abstractVector1)[i]);
                            }
                            break;
                        // Both loops stop at the shorter side. A 3x4 source into a 2x5 destination
                        // copies rows 0 to 1 and columns 0 to 3.
                        case 2:
                            for (i = 0; i < abstractVector.GetLength(0) && i < abstractVector1.GetLength(0); i++)
                            {
                                for (j = 0; j < abstractVector.GetLength(1) && j < abstractVector1.GetLength(1); j++)
                                {
                                    copyElement(((Vector2Dim)abstractVector)[i, j], ((Vector2Dim)abstractVector1)[i, j]);
                                }
                            }
                            break;
                        case 3:
                            for (i = 0; i < abstractVector.GetLength(0) && i < abstractVector1.GetLength(0); i++)
                            {
                                for (j = 0; j < abstractVector.GetLength(1) && j < abstractVector1.GetLength(1); j++)
                                {
                                    // A 3-dim source is read only at depth 0 when the destination
                                    // has two dimensions.
                                    copyElement(((Vector2Dim)abstractVector)[i, j], ((Vector3Dim)abstractVector1)[i, j, 0]);
                                }
                            }
                            break;
                    }
                    break;
                case 3:
                    switch (sourceRank)
                    {
                        // As with the other vector ranks, a scalar source fills only the first
                        // element [0, 0, 0].
                        case 0:
                            obj = ((Vector3Dim)abstractVector)[0, 0, 0];
                            copyProperties(obj, source);
                            break;
                        case 1:
                            for (i = 0; i < abstractVector.GetLength(0) && i < abstractVector1.GetLength(0); i++)
                            {
                                // Lower-rank sources write into the 3-dim destination along index
                                // 0 of each missing dimension.
                                copyElement(((Vector3Dim)abstractVector)[i, 0, 0], ((Vector1Dim)abstractVector1)[i]);
                            }
                            break;
                        case 2:
                            for (i = 0; i < abstractVector.GetLength(0) && i < abstractVector1.GetLength(0); i++)
                            {
                                for (j = 0; j < abstractVector.GetLength(1) && j < abstractVector1.GetLength(1); j++)
                                {
                                    copyElement(((Vector3Dim)abstractVector)[i, j, 0], ((Vector2Dim)abstractVector1)[i, j]);
                                }
                            }
                            break;
                        case 3:
                            for (i = 0; i < abstractVector.GetLength(0) && i < abstractVector1.GetLength(0); i++)
                            {
                                for (j = 0; j < abstractVector.GetLength(1) && j < abstractVector1.GetLength(1); j++)
                                {
                                    // The full overlap in all three dimensions is copied, element
                                    // by element.
                                    for (k = 0; k < abstractVector.GetLength(2) && k < abstractVector1.GetLength(2); k++)
                                    {
                                        copyElement(((Vector3Dim)abstractVector)[i, j, k], ((Vector3Dim)abstractVector1)[i, j, k]);
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }
            // The name is set on the destination tag itself, after the element copies. For vectors
            // it gives the whole new tag the old parent and atomic name.
            if (destination == null)
            {
                return;
            }
            ((AbstractTypeString)destination).SetName(((AbstractTypeString)source).GetParent(), ((AbstractTypeString)source).AtomicName);
        }

        /// <summary>
        /// Copies one element. When both sides are TagManager objects, their flattened child tags
        /// are paired by position. If the counts differ, nothing is copied, so mismatched
        /// structures keep their defaults.
        /// </summary>
        private void copyElement(object destination, object source)
        {
            TagManager tagManager = destination as TagManager;
            if (tagManager != null)
            {
                TagManager tagManager1 = source as TagManager;
                if (tagManager1 != null)
                {
                    IList<ITag> flatTags = tagManager.FlatTags;
                    IList<ITag> tags = tagManager1.FlatTags;
                    if (flatTags.Count != tags.Count)
                        return;
                    for (int index = 0; index < flatTags.Count; index++)
                        copyProperties(flatTags[index], tags[index]);
                    return;
                }
            }
            // Any pair that is not two TagManagers falls back to a plain property copy.
            copyProperties(destination, source);
        }

        /// <summary>
        /// Reflection copy. For each public property on destination, it looks up a source property
        /// with the same name and type. Writable ones are assigned. Read-only ones holding an
        /// ITagProperty or IAlarm are filled in place by recursion. A null destination, or a null
        /// source once a property is found, ends the copy with nothing done.
        /// </summary>
        private void copyProperties(object destination, object source)
        {
            if (destination == null)
            {
                return;
            }
            PropertyInfo[] properties = destination.GetType().GetProperties();
            PropertyInfo propertyInfo = null;
            bool handled = false;
            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo propertyInfo1 = properties[i];
                if (source == null)
                {
                    return;
                }
                // Matching is by name on the source's runtime type, so the two objects need not
                // share a class.
                propertyInfo = source.GetType().GetProperty(propertyInfo1.Name);
                if (propertyInfo == null)
                    continue;
                // The property types must be identical; no conversion is tried, even between
                // numeric types.
                if (propertyInfo.PropertyType != propertyInfo1.PropertyType)
                    continue;
                if (!(propertyInfo.CanRead))
                    continue;
                // The typed value slots of a TagProperty are left alone, so a property object
                // keeps the values it was created with.
                if (destination is TagProperty)
                {
                    if (propertyInfo1.Name == "ValueInt" || propertyInfo1.Name == "ValueReal" || propertyInfo1.Name == "ValueBool" || propertyInfo1.Name == "ValueString" || propertyInfo1.Name == "ValueDateTime" || propertyInfo1.Name == "ValueScript")
                    {
                        continue;
                    }
                }
                if (propertyInfo1.CanWrite)
                {
                    // CSV settings move only when both tags are numeric, so a numeric tag's
                    // settings never reach a non-numeric one.
                    if (propertyInfo.Name == "CSVParams" || propertyInfo.Name == "CSVHeader")
                    {
                        if (!(destination is ITagNumeric) || !(source is ITagNumeric))
                        {
                            continue;
                        }
                    }
                    // A writable property holding another tag is skipped, so the copy never points
                    // the destination at the source's child tags.
                    if (propertyInfo.GetValue(source, null) is ITag)
                    {
                        continue;
                    }
                    propertyInfo1.SetValue(destination, propertyInfo.GetValue(source, null), null);
                    continue;
                }
                // Read-only properties are followed only into property or alarm objects. Any other
                // read-only value is left as the destination built it.
                if (!(propertyInfo1.GetValue(destination, null) is ITagProperty) && !(propertyInfo1.GetValue(destination, null) is IAlarm))
                {
                    continue;
                }
                handled = false;
                // A non-Boolean InitialValue is not copied into a Boolean tag. Boolean-to-Boolean
                // and Boolean-to-other still recurse below.
                if (propertyInfo1.Name == "InitialValue")
                {
                    if (((ITag)source).Type != EnumTagType.Boolean && ((ITag)destination).Type == EnumTagType.Boolean)
                    {
                        continue;
                    }
                }
                else if ((propertyInfo1.Name == "MaxValue" || propertyInfo1.Name == "MinValue") && source is ITagNumeric && destination is ITagNumeric
                    && ((ITag)source).Type == EnumTagType.Float && ((ITag)destination).Type == EnumTagType.Integer)
                {
                    // Applies only to float-to-integer limits. The bounds tested are int.MaxValue
                    // (2147483647) and int.MinValue. A float MaxValue of 3e9 exceeds the bound, so
                    // the nested copy gets int.MaxValue as its source instead of the source's
                    // property object. A MaxValue of 1e6 passes through to the normal recursive
                    // copy.
                    if (propertyInfo1.Name == "MaxValue")
                    {
                        if (((ITagProperty)propertyInfo.GetValue(source, null)).ValueReal > 2.147483647E+09d)
                        {
                            copyProperties(propertyInfo1.GetValue(destination, null), int.MaxValue);
                            handled = true;
                        }
                    }
                    else if (((ITagProperty)propertyInfo.GetValue(source, null)).ValueReal < -2.147483648E+09d)
                    {
                        copyProperties(propertyInfo1.GetValue(destination, null), int.MinValue);
                        handled = true;
                    }
                }
                // Reset at each bounds check, so it skips the generic copy only for the limit just
                // handled.
                if (handled)
                {
                    continue;
                }
                // Recurses into the destination's existing sub-object, so the object already in
                // the destination is reused.
                copyProperties(propertyInfo1.GetValue(destination, null), propertyInfo.GetValue(source, null));
            }
            // Gives an ITypeString destination the source's parent and atomic name as well, which
            // also renames nested property objects reached by recursion.
            ITypeString destinationName = destination as ITypeString;
            if (destinationName != null)
            {
                ITypeString sourceName = source as ITypeString;
                if (sourceName != null)
                {
                    destinationName.SetName(sourceName.GetParent(), sourceName.AtomicName);
                }
            }
        }
    }
}
