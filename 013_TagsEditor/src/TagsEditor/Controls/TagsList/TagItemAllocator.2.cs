/*
 * Creates tag objects of a named type with zero to three sizes through one shared factory, and
 * rebuilds an existing tag as a new type or shape while carrying its values over. Four of the five
 * realloc overloads ask the factory for the new tag and then pass it with the old one to
 * CopyTagValues. That method pairs the elements of the two tags by rank, hands each pair to
 * CopyTagItem, and finally gives the new tag the old one's parent and atomic name. CopyTagItem
 * either matches the flattened sub-tags of two tag managers one to one or falls back to
 * CopyProperties. CopyProperties copies public properties that share a name and type by
 * reflection, and recurses into read-only property objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TagsEditor.Controls.TagsList
{
    public class TagItemAllocator
    {
        #region Fields

        /// <summary>
        /// Shared by every instance and created once by the static constructor, so every alloc and
        /// realloc call goes through the same factory object.
        /// </summary>
        private static Kernel.Tag.TagFactory tagFactory = null;

        #endregion

        /// <summary>
        /// Returns whatever the factory builds for the type name with no size; the overloads below
        /// pass one, two or three extents straight through.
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


        public object realloc(object oldTag, string sType)
        {
            object newVar;
            newVar = tagFactory.Create(sType);
            // The copy has to come after creation because CopyTagValues reads the rank and extents
            // of the already built new tag to decide which elements to fill.
            CopyTagValues(ref newVar, oldTag);
            return newVar;
        }

        public object realloc(object oldTag, string sType, int nSize1)
        {
            object newTag;
            newTag = tagFactory.Create(sType, nSize1);
            CopyTagValues(ref newTag, oldTag);
            return newTag;
        }

        /// <summary>
        /// Unlike the other realloc overloads there is no copy step here. The old tag reaches the
        /// factory only when it is a Vector1Dim; any other old tag becomes null through the as
        /// cast.
        /// </summary>
        public object realloc(object oldTag, string sType, bool bDynamic)
        {
            return tagFactory.Create(sType, bDynamic, oldTag as Kernel.Tag.Vector1Dim);
        }

        public object realloc(object oldTag, string sType, int nSize1, int nSize2)
        {
            object newTag;
            newTag = tagFactory.Create(sType, nSize1, nSize2);
            CopyTagValues(ref newTag, oldTag);
            return newTag;
        }

        public object realloc(object oldTag, string sType, int nSize1, int nSize2, int nSize3)
        {
            object newTag;
            newTag = tagFactory.Create(sType, nSize1, nSize2, nSize3);
            CopyTagValues(ref newTag, oldTag);
            return newTag;
        }


        /// <summary>
        /// A value that is not an AbstractVector counts as rank 0 and is treated as a single tag.
        /// Ranks outside 0 to 3 match no case, so no elements are copied, but the naming step at
        /// the end still runs.
        /// </summary>
        private void CopyTagValues(ref object newTag, object oldTag)
        {
            int nDim;
            int nOldDim;
            Kernel.Tag.AbstractVector props;
            Kernel.Tag.AbstractVector parentProps;

            nDim = 0;
            nOldDim = 0;
            props = null;
            parentProps = null;

            if (newTag is Kernel.Tag.AbstractVector)
            {
                props = (Kernel.Tag.AbstractVector)newTag;
                nDim = props.Rank;
            }

            if (oldTag is Kernel.Tag.AbstractVector)
            {
                parentProps = (Kernel.Tag.AbstractVector)oldTag;
                nOldDim = parentProps.Rank;
            }

            // The outer switch is on the new rank and the inner one on the old rank. When ranks
            // differ, missing indices are fixed at 0 and the shorter extent bounds each loop. For
            // example, a new 1-dim tag of length 3 built from an old 2-dim tag of 5x2 gets old
            // [0,0], [1,0] and [2,0] in new [0], [1] and [2]; the other rows and column 1 are
            // dropped.
            switch (nDim)
            {
                case 0:
                    {
                        switch (nOldDim)
                        {
                            case 0:
                                // Scalar to scalar goes straight to CopyProperties, without the
                                // flat sub-tag matching that CopyTagItem does.
                                CopyProperties(newTag, oldTag);
                                break;

                            case 1:
                                // Shrinking a vector to a scalar keeps only the old first
                                // element's properties.
                                CopyProperties(newTag, ((Kernel.Tag.Vector1Dim)parentProps)[0]);
                                break;

                            case 2:
                                CopyProperties(newTag, ((Kernel.Tag.Vector2Dim)parentProps)[0, 0]);
                                break;

                            case 3:
                                CopyProperties(newTag, ((Kernel.Tag.Vector3Dim)parentProps)[0, 0, 0]);
                                break;
                        }
                    }
                    break;

                case 1:
                    {
                        switch (nOldDim)
                        {
                            case 0:
                                // The old scalar fills element [0] only; every other element keeps
                                // the values the factory gave it.
                                CopyProperties(((Kernel.Tag.Vector1Dim)props)[0], oldTag);
                                break;

                            case 1:
                                // The loop runs over the old length but copies only where the new
                                // vector has that index. A new length 2 from an old length 5
                                // copies indices 0 and 1, while growing leaves the extra tail
                                // elements as created.
                                for (int i = 0; i < parentProps.GetLength(0); i++)
                                {
                                    if (i < props.GetLength(0))
                                    {
                                        CopyTagItem(((Kernel.Tag.Vector1Dim)props)[i], ((Kernel.Tag.Vector1Dim)parentProps)[i]);
                                    }
                                }
                                break;

                            case 2:
                                for (int i = 0; i < props.GetLength(0) && i < parentProps.GetLength(0); i++)
                                {
                                    CopyTagItem(((Kernel.Tag.Vector1Dim)props)[i], ((Kernel.Tag.Vector2Dim)parentProps)[i, 0]);
                                }
                                break;

                            case 3:
                                for (int i = 0; i < props.GetLength(0) && i < parentProps.GetLength(0); i++)
                                {
                                    CopyTagItem(((Kernel.Tag.Vector1Dim)props)[i], ((Kernel.Tag.Vector3Dim)parentProps)[i, 0, 0]);
                                }
                                break;
                        }
                    }
                    break;

                case 2:
                    {
                        switch (nOldDim)
                        {
                            case 0:
                                CopyProperties(((Kernel.Tag.Vector2Dim)props)[0, 0], oldTag);
                                break;

                            case 1:
                                for (int i = 0; i < props.GetLength(0) && i < parentProps.GetLength(0); i++)
                                {
                                    CopyTagItem(((Kernel.Tag.Vector2Dim)props)[i, 0], ((Kernel.Tag.Vector1Dim)parentProps)[i]);
                                }
                                break;

                            case 2:
                                // Same-rank copies keep each element at its own [i,j]. Old 3x4
                                // into new 2x5 copies i in 0..1 and j in 0..3, leaving new column
                                // 4 as created.
                                for (int i = 0; i < parentProps.GetLength(0); i++)
                                {
                                    if (i < props.GetLength(0))
                                    {
                                        for (int j = 0; j < parentProps.GetLength(1); j++)
                                        {
                                            if (j < props.GetLength(1))
                                            {
                                                CopyTagItem(((Kernel.Tag.Vector2Dim)props)[i, j], ((Kernel.Tag.Vector2Dim)parentProps)[i, j]);
                                            }
                                        }
                                    }
                                }
                                break;

                            case 3:
                                // An old 3-dim tag is reduced by reading only its k = 0 plane.
                                for (int i = 0; i < props.GetLength(0) && i < parentProps.GetLength(0); i++)
                                {
                                    for (int j = 0; j < props.GetLength(1) && j < parentProps.GetLength(1); j++)
                                    {
                                        CopyTagItem(((Kernel.Tag.Vector2Dim)props)[i, j], ((Kernel.Tag.Vector3Dim)parentProps)[i, j, 0]);
                                    }
                                }
                                break;
                        }
                    }
                    break;

                case 3:
                    {
                        switch (nOldDim)
                        {
                            case 0:
                                CopyProperties(((Kernel.Tag.Vector3Dim)props)[0, 0, 0], oldTag);
                                break;

                            case 1:
                                // The old vector lands in new [i,0,0]; all positions with nonzero
                                // j or k stay as created.
                                for (int i = 0; i < props.GetLength(0) && i < parentProps.GetLength(0); i++)
                                {
                                    CopyTagItem(((Kernel.Tag.Vector3Dim)props)[i, 0, 0], ((Kernel.Tag.Vector1Dim)parentProps)[i]);
                                }
                                break;

                            case 2:
                                for (int i = 0; i < props.GetLength(0) && i < parentProps.GetLength(0); i++)
                                {
                                    for (int j = 0; j < props.GetLength(1) && j < parentProps.GetLength(1); j++)
                                    {
                                        CopyTagItem(((Kernel.Tag.Vector3Dim)props)[i, j, 0], ((Kernel.Tag.Vector2Dim)parentProps)[i, j]);
                                    }
                                }
                                break;

                            case 3:
                                // Element-by-element copy over the overlap of all three
                                // dimensions, each one bounded by the smaller extent.
                                for (int i = 0; i < parentProps.GetLength(0); i++)
                                {
                                    if (i < props.GetLength(0))
                                    {
                                        for (int j = 0; j < parentProps.GetLength(1); j++)
                                        {
                                            if (j < props.GetLength(1))
                                            {
                                                for (int k = 0; k < parentProps.GetLength(2); k++)
                                                {
                                                    if (k < props.GetLength(2))
                                                    {

                                                        CopyTagItem(((Kernel.Tag.Vector3Dim)props)[i, j, k], ((Kernel.Tag.Vector3Dim)parentProps)[i, j, k]);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    break;
            }

            // After the elements are copied, the new tag takes the old tag's parent and atomic
            // name through SetName. Both tags are cast to AbstractTypeString for this.
            if (newTag != null)
            {
                ((Kernel.Tag.AbstractTypeString)newTag).SetName(((Kernel.Tag.AbstractTypeString)oldTag).GetParent(), ((Kernel.Tag.AbstractTypeString)oldTag).AtomicName);
            }
        }

        /// <summary>
        /// Copies one new element from one old element. When both are TagManager objects, their
        /// FlatTags are copied position by position. When only the new one is a TagManager, or
        /// neither is, the two items go to CopyProperties as whole objects.
        /// </summary>
        private void CopyTagItem(object newItem, object oldItem)
        {
            Kernel.Tag.TagManager tagMan;
            tagMan = newItem as Kernel.Tag.TagManager;
            if (tagMan != null)
            {
                System.Collections.Generic.IList<Kernel.Tag.ITag> parentFlatTags;
                System.Collections.Generic.IList<Kernel.Tag.ITag> flatTags;

                Kernel.Tag.TagManager tagManParent;
                tagManParent = oldItem as Kernel.Tag.TagManager;
                if (tagManParent != null)
                {
                    flatTags = tagMan.FlatTags;
                    parentFlatTags = tagManParent.FlatTags;

                    // Equal counts are the only check that the two flattened lists line up, and
                    // index i of one is assumed to match index i of the other. With different
                    // counts nothing at all is copied for this pair.
                    if (flatTags.Count == parentFlatTags.Count)
                    {
                        for (int i = 0; i < flatTags.Count; i++)
                        {
                            CopyProperties(flatTags[i], parentFlatTags[i]);
                        }
                    }
                }
                else
                {
                    CopyProperties(newItem, oldItem);
                }
            }
            else
            {
                CopyProperties(newItem, oldItem);
            }
        }

        /// <summary>
        /// Copia il valore del tag sorgente nel tag di destinazione.
        /// </summary>
        /// <param name="target">Tag di destinazione</param>
        /// <param name="source">Tag sorgente</param>
        private void CopyProperties(object target, object source)
        {
            // A null target copies nothing, and the naming step is skipped as well.
            if (target != null)
            {
                Kernel.Tag.ITypeString tagTs;
                Kernel.Tag.ITypeString sourceTs;

                System.Reflection.PropertyInfo attributeProperty;

                System.Reflection.PropertyInfo[] pi;
                // Only properties of the target's runtime type are considered. Each one must exist
                // on the source under the same name, with exactly the same type, and be readable.
                pi = target.GetType().GetProperties();

                for (int i = 0; i < pi.Length; i++)
                {
                    System.Reflection.PropertyInfo p;
                    p = pi[i];

                    // A null source leaves the whole method from inside the loop, so the naming
                    // step at the end is skipped too. When the target has no properties, this
                    // check is never reached.
                    if (source == null)
                    {
                        return;
                    }

                    attributeProperty = source.GetType().GetProperty(p.Name);
                    if (attributeProperty == null)
                    {
                        continue;
                    }
                    if (attributeProperty.PropertyType != p.PropertyType)
                    {
                        continue;
                    }
                    if (!attributeProperty.CanRead)
                    {
                        continue;
                    }

                    // On a TagProperty target, the five Value properties and ValueScript are never
                    // copied by this method. They are skipped before the read-only handling below.
                    if (target is Kernel.Tag.TagProperty)
                    {
                        if (p.Name == "ValueInt" || p.Name == "ValueReal" || p.Name == "ValueBool" || p.Name == "ValueString" || p.Name == "ValueDateTime")
                        {
                            continue;
                        }

                        if (p.Name == "ValueScript")
                        {
                            continue;
                        }
                    }

                    // Read-only properties are copied only when the target's current value is an
                    // ITagProperty or an IAlarm. Recursion then copies into that existing object
                    // instead of replacing it.
                    if (!p.CanWrite)
                    {
                        if (!(p.GetValue(target, null) is Kernel.Tag.ITagProperty) && !(p.GetValue(target, null) is Kernel.Alarm.IAlarm))
                        {
                            continue;
                        }

                        bool bContinue;
                        bContinue = false;

                        // InitialValue is left uncopied when the target's type is (EnumTagType)2
                        // and the source's type is not.
                        if (p.Name == "InitialValue")
                        {
                            if (((Kernel.Tag.ITag)source).Type != (Kernel.Tag.EnumTagType)2 && ((Kernel.Tag.ITag)target).Type == (Kernel.Tag.EnumTagType)2)
                            {
                                continue;
                            }
                        }
                        else if ((p.Name == "MaxValue" || p.Name == "MinValue") && source is Kernel.Tag.ITagNumeric && target is Kernel.Tag.ITagNumeric
                            && ((Kernel.Tag.ITag)source).Type == Kernel.Tag.EnumTagType.TAG_REAL && ((Kernel.Tag.ITag)target).Type == Kernel.Tag.EnumTagType.TAG_INT)
                        {
                            // From a real source to an int target, a MaxValue above int.MaxValue
                            // or a MinValue below int.MinValue is not copied as is. Instead,
                            // recursion runs with the boxed int limit as the source. For example,
                            // a source MaxValue of 3e10 exceeds 2147483647 and takes this path.
                            // Values in range fall through to the normal recursive copy.
                            if (p.Name == "MaxValue")
                            {
                                if (((Kernel.Tag.ITagProperty)attributeProperty.GetValue(source, null)).ValueReal > int.MaxValue)
                                {
                                    CopyProperties(p.GetValue(target, null), int.MaxValue);
                                    bContinue = true;
                                }
                            }
                            else
                            {
                                if (((Kernel.Tag.ITagProperty)attributeProperty.GetValue(source, null)).ValueReal < int.MinValue)
                                {
                                    CopyProperties(p.GetValue(target, null), int.MinValue);
                                    bContinue = true;
                                }
                            }
                        }

                        // Every read-only property that reaches this point ends with continue, so
                        // it is never passed to SetValue below.
                        if (!bContinue)
                        {
                            CopyProperties(p.GetValue(target, null), attributeProperty.GetValue(source, null));
                        }
                        continue;
                    }

                    // CSVParams and CSVHeader are copied only when both target and source are
                    // ITagNumeric.
                    if (p.Name == "CSVParams" && !(target is Kernel.Tag.ITagNumeric && source is Kernel.Tag.ITagNumeric))
                    {
                        continue;
                    }
                    if (p.Name == "CSVHeader" && !(target is Kernel.Tag.ITagNumeric && source is Kernel.Tag.ITagNumeric))
                    {
                        continue;
                    }

                    // A property whose source value is itself an ITag is never assigned, so the
                    // target keeps its own value for it.
                    if (attributeProperty.GetValue(source, null) is Kernel.Tag.ITag)
                    {
                        continue;
                    }

                    // Every remaining writable property receives the source value directly. For
                    // reference types, the target then points at the same object as the source.
                    p.SetValue(target, attributeProperty.GetValue(source, null), null);
                }

                // The name is copied here as well for every ITypeString pair. That includes each
                // recursively copied property object and each flat sub-tag, which all take the
                // source's parent and atomic name.
                tagTs = target as Kernel.Tag.ITypeString;
                sourceTs = source as Kernel.Tag.ITypeString;
                if (tagTs != null && sourceTs != null)
                {
                    tagTs.SetName(sourceTs.GetParent(), sourceTs.AtomicName);
                }
            }
        }

        #region Constructors        

        /// <summary>
        /// Runs before the class is first used, so tagFactory is set before any alloc or realloc
        /// call can reach it.
        /// </summary>
        static TagItemAllocator()
        {
            tagFactory = new Kernel.Tag.TagFactory();
        }

        //Costruttore
        public TagItemAllocator()
        {
        }
        #endregion
    }

}
