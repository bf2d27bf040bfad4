/*
 * Rebuilds a tag under a new data type and carries the old tag's contents into it.
 * reallocDataTypeObject asks the shared TagFactory for an empty tag of the requested type, shaped
 * like the old one: a structure, a dynamic vector, or a vector of one to three dimensions. It then
 * hands both tags to copyByTypStructure, which walks them in step. Structure members are paired by
 * name, optionally through a rename map, and vector elements are paired by index over the part
 * both sides share. Every other pair reaches copyPropsByName, which copies matching public
 * properties by reflection and then sets the name, communication value, description, retentive
 * value and type-specific clone state.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;


namespace Kernel.Tag
{
    /// <summary>
    /// All members are static, so callers never need an instance; the factory below is the only
    /// shared state.
    /// </summary>
    public class Reallocator
    {
        /// <summary>
        /// Single factory shared by every call; reallocDataTypeObject uses it to build the empty
        /// replacement tag that the copy then fills.
        /// </summary>
        private static TagFactory tagFactory = new TagFactory();

        /// <summary>
        /// Returns a new tag of type sType shaped like oOldTag, or null when oOldTag is not a
        /// TagManager, DynamicVector, Vector1Dim, Vector2Dim or Vector3Dim. A null oOldTag also
        /// gives null, because every is-test fails on null. membersToReplace maps an old member
        /// name to a new one and applies only to the direct members of a top-level TagManager.
        /// </summary>
        public static Object reallocDataTypeObject(Object oOldTag, string sType, 
            Dictionary<string, string> membersToReplace = null) 
        {
            Object myNewTag = null;

            if (oOldTag is TagManager)
            {
                // Only the type name is passed for a structure, so its member layout is whatever
                // the factory builds for sType; old members are matched to it afterwards by name.
                myNewTag = tagFactory.Create(sType);
            }
            else if (oOldTag is DynamicVector)
            {
                // Tested ahead of Vector1Dim, so a DynamicVector that is also a Vector1Dim takes
                // this branch rather than the fixed-size one; the as-cast hands the factory null
                // for anything that is not a Vector1Dim.
                myNewTag = tagFactory.Create(sType, true, oOldTag as Vector1Dim);
            }
            else if (oOldTag is Vector1Dim)
            {
                // The old element count is carried over, e.g. an old vector of size 10 gives a new
                // 10-element vector of sType.
                myNewTag = tagFactory.Create(sType, (oOldTag as Vector1Dim).Size1.ValueInt);
            }
            else if (oOldTag is Vector2Dim)
            {
                // Both sizes are passed in order, so an old 4x3 array yields a new 4x3 array.
                myNewTag = tagFactory.Create(sType,
                    (oOldTag as Vector2Dim).Size1.ValueInt,
                    (oOldTag as Vector2Dim).Size2.ValueInt);
            }
            else if (oOldTag is Vector3Dim)
            {
                myNewTag = tagFactory.Create(sType,
                    (oOldTag as Vector3Dim).Size1.ValueInt,
                    (oOldTag as Vector3Dim).Size2.ValueInt,
                    (oOldTag as Vector3Dim).Size3.ValueInt);
            }
            // Covers old tags of any other kind and a factory that returns null; nothing is copied
            // in either case.
            if (myNewTag == null)
            {
                return null;
            }
            // The map is forwarded whether or not it is null; with null, members match only on
            // identical AtomicName.
            if (membersToReplace != null)
            {
                copyByTypStructure(ref myNewTag, oOldTag, membersToReplace);
            }
            else 
            {
                copyByTypStructure(ref myNewTag, oOldTag, null);
            }
            // The new tag now holds old values wherever names, types and indices matched;
            // unmatched parts keep what the factory gave them.
            return myNewTag;
        }

       
        /// <summary>
        /// Copies source d into target c, choosing a path by shape: two TagManagers go member by
        /// member, a vector on either side goes element by element, and anything else gets a
        /// reflective property copy. None of the recursive calls pass membersToReplace on.
        /// </summary>
        private static void copyByTypStructure(ref Object c, Object d, Dictionary<string,string> 
            membersToReplace = null) 
        {
            // A side that is not an AbstractVector keeps rank 0, so the switch below treats it as
            // a scalar.
            int cRank = 0;
            int dRank = 0;
            // tmpDimType_Getter ends up holding the target c and tmpDimType_Setter the source d;
            // target elements are read into tmpO and filled from source elements.
            AbstractVector tmpDimType_Getter = null;
            AbstractVector tmpDimType_Setter = null;
            List<Object> copySource = new List<Object>();

            if (c is TagManager && d is TagManager)
            {
                // Naming rule shared by all three branches: take the member list of d's parent
                // type (its StringType, or its Name when that is null). If c's own AtomicName is
                // in that list, c keeps it; otherwise c takes d's AtomicName.
                if (TagManager.GetUDTMembers(((TagManager)d).GetParent().StringType 
                    ?? ((TagManager)d).GetParent().Name).Contains(((TagManager)c).AtomicName))
                {
                    copyPropsByName(ref c, d, ((TagManager)c).AtomicName);
                }
                else
                {
                    copyPropsByName(ref c, d, ((TagManager)d).AtomicName);
                }
                // Members are matched by name, not by position. The index walks all of c's members,
                // so every member of c is looked up in d's member list by name.
                for (int i = 0; i < ((TagManager)c).Tags.Count; i++)
                {
                    Object copySourceTag = null;
                    Object cTag = ((TagManager)c).Tags[i];
                    // With the map {"OldA": "NewA"}, target member "NewA" matches a source member
                    // named "NewA" or one named "OldA".
                    if (membersToReplace != null)
                    {
                        copySource = ((TagManager)d).Tags
                           .Where(oldTag => ((ITypeString)oldTag).AtomicName == ((ITypeString)cTag).AtomicName
                           || (membersToReplace.ContainsKey(((ITypeString)oldTag).AtomicName)
                           && membersToReplace[((ITypeString)oldTag).AtomicName] 
                           == ((ITypeString)cTag).AtomicName)).ToList();
                    }
                    else 
                    {
                        copySource = ((TagManager)d).Tags.Where(oldTag => ((ITypeString)oldTag).AtomicName == ((ITypeString)cTag).AtomicName).ToList();
                    }
                    // Only the first match in d's member order is used; a target member with no
                    // match keeps its created state.
                    if (copySource.Count > 0)
                    {
                        copySourceTag = copySource[0];
                    }
                    if (copySourceTag != null)
                    {
                        // The list entry is not replaced; cTag is filled through its own
                        // properties, and the map is not passed down, so renames reach only this
                        // level.
                        copyByTypStructure(ref cTag, copySourceTag);
                    }
                }
            }
            else if (c is AbstractVector || d is AbstractVector)
            {
                Object tmpO = null;
                if (c is AbstractVector)
                {
                    tmpDimType_Getter = c as AbstractVector;
                    cRank = tmpDimType_Getter.Rank;
                }
                else
                {
                    cRank = 0;
                }
                if (d is AbstractVector)
                {
                    tmpDimType_Setter = d as AbstractVector;
                    dRank = tmpDimType_Setter.Rank;
                }
                else
                {
                    dRank = 0;
                }

                switch (cRank)
                {
                    //c is Scalar
                    case 0:
                        // A scalar target takes only the source's first element, d[0], d[0,0] or
                        // d[0,0,0]; the rest of d is dropped.
                        switch (dRank)
                        {
                            case 0:
                                copyByTypStructure(ref c, d);
                                break;
                            case 1:
                                Vector1Dim tmpTag1_Getter = tmpDimType_Setter as Vector1Dim;
                                copyByTypStructure(ref c, tmpTag1_Getter[0]);
                                break;
                            case 2:
                                Vector2Dim tmpTag2_Getter = tmpDimType_Setter as Vector2Dim;
                                copyByTypStructure(ref c, tmpTag2_Getter[0, 0]);
                                break;
                            case 3:
                                Vector3Dim tmpTag3_Getter = tmpDimType_Setter as Vector3Dim;
                                copyByTypStructure(ref c, tmpTag3_Getter[0, 0, 0]);
                                break;
                        }
                        break;
                    //c is Vector1Dim
                    case 1:
                        switch (dRank)
                        {
                            // A scalar source fills only the target's first element; all other
                            // elements keep their created values.
                            case 0:
                                Vector1Dim tmpTag1_setter0 = tmpDimType_Getter as Vector1Dim;
                                tmpO = tmpTag1_setter0[0];
                                copyByTypStructure(ref tmpO, d);
                                break;
                            case 1:
                                // Each loop stops at the shorter length: 5 source elements into a
                                // 3-element target copy indices 0..2, and an 8-element target fed
                                // from 5 leaves 5..7 untouched.
                                for (int i = 0; i < tmpDimType_Getter.GetLength(0) && i < tmpDimType_Setter.GetLength(0); i++)
                                {
                                    Vector1Dim tmpTag1_setter = tmpDimType_Getter as Vector1Dim;
                                    Vector1Dim tmpTag1_getter = tmpDimType_Setter as Vector1Dim;
                                    tmpO = tmpTag1_setter[i];
                                    copyByTypStructure(ref tmpO, tmpTag1_getter[i]);
                                }
                                break;
                            case 2:
                                // A 2D source is read down its first column only: with a 5-element
                                // target and a 3x4 source, c[0..2] takes d[0..2,0].
                                for (int i = 0; i < tmpDimType_Getter.GetLength(0) && i < tmpDimType_Setter.GetLength(0); i++)
                                {
                                    Vector1Dim tmpTag1_setter = tmpDimType_Getter as Vector1Dim;
                                    Vector2Dim tmpTag2_getter = tmpDimType_Setter as Vector2Dim;
                                    tmpO = tmpTag1_setter[i];
                                    copyByTypStructure(ref tmpO, tmpTag2_getter[i, 0]);
                                }
                                break;
                            case 3:
                                // A 3D source is read along d[i,0,0] only.
                                for (int i = 0; i < tmpDimType_Getter.GetLength(0) && i < tmpDimType_Setter.GetLength(0); i++)
                                {
                                    Vector1Dim tmpTag1_setter = tmpDimType_Getter as Vector1Dim;
                                    Vector3Dim tmpTag3_getter = tmpDimType_Setter as Vector3Dim;
                                    tmpO = tmpTag1_setter[i];
                                    copyByTypStructure(ref tmpO, tmpTag3_getter[i, 0, 0]);
                                }
                                break;
                        }
                        break;
                    //c is Vector2Dim
                    case 2:
                        switch (dRank)
                        {
                            case 0:
                                Vector2Dim tmpTag2_setter0 = tmpDimType_Getter as Vector2Dim;
                                // The scalar source lands in c[0,0] alone.
                                tmpO = tmpTag2_setter0[0, 0];
                                copyByTypStructure(ref tmpO, d);
                                break;
                            case 1:
                                // Only column 0 of the target is written: c[i,0] takes d[i].
                                for (int i = 0; i < tmpDimType_Getter.GetLength(0) && i < tmpDimType_Setter.GetLength(0); i++)
                                {
                                    Vector2Dim tmpTag2_setter = tmpDimType_Getter as Vector2Dim;
                                    Vector1Dim tmpTag1_getter = tmpDimType_Setter as Vector1Dim;
                                    tmpO = tmpTag2_setter[i, 0];
                                    copyByTypStructure(ref tmpO, tmpTag1_getter[i]);
                                }
                                break;
                            case 2:
                                // Each dimension is clipped on its own: a 3x3 target from a 2x4
                                // source copies i 0..1 and j 0..2.
                                for (int i = 0; i < tmpDimType_Getter.GetLength(0) && i < tmpDimType_Setter.GetLength(0); i++)
                                {
                                    for (int j = 0; j < tmpDimType_Getter.GetLength(1) && j < tmpDimType_Setter.GetLength(1); j++)
                                    {
                                        Vector2Dim tmpTag2_setter = tmpDimType_Getter as Vector2Dim;
                                        Vector2Dim tmpTag2_getter = tmpDimType_Setter as Vector2Dim;
                                        tmpO = tmpTag2_setter[i, j];
                                        copyByTypStructure(ref tmpO, tmpTag2_getter[i, j]);
                                    }
                                }
                                break;
                            case 3:
                                // The source's third index is fixed at 0: c[i,j] takes d[i,j,0].
                                for (int i = 0; i < tmpDimType_Getter.GetLength(0) && i < tmpDimType_Setter.GetLength(0); i++)
                                {
                                    for (int j = 0; j < tmpDimType_Getter.GetLength(1) && j < tmpDimType_Setter.GetLength(1); j++)
                                    {
                                        Vector2Dim tmpTag2_setter = tmpDimType_Getter as Vector2Dim;
                                        Vector3Dim tmpTag3_getter = tmpDimType_Setter as Vector3Dim;
                                        tmpO = tmpTag2_setter[i, j];
                                        copyByTypStructure(ref tmpO, tmpTag3_getter[i, j, 0]);
                                    }
                                }
                                break;
                        }
                        break;
                    //c is Vector3Dim
                    case 3:
                        switch (dRank)
                        {
                            case 0:
                                Vector3Dim tmpTag3_setter0 = tmpDimType_Getter as Vector3Dim;
                                // The scalar source lands in c[0,0,0] alone.
                                tmpO = tmpTag3_setter0[0, 0, 0];
                                copyByTypStructure(ref tmpO, d);
                                break;
                            case 1:
                                // Only the target's first row along the last two dimensions is
                                // written: c[i,0,0] takes d[i].
                                for (int i = 0; i < tmpDimType_Getter.GetLength(0) && i < tmpDimType_Setter.GetLength(0); i++)
                                {
                                    Vector3Dim tmpTag3_setter = tmpDimType_Getter as Vector3Dim;
                                    Vector1Dim tmpdimType_getter = tmpDimType_Setter as Vector1Dim;
                                    tmpO = tmpTag3_setter[i, 0, 0];
                                    copyByTypStructure(ref tmpO, tmpdimType_getter[i]);
                                }
                                break;
                            case 2:
                                // The target's third index is fixed at 0: c[i,j,0] takes d[i,j].
                                for (int i = 0; i < tmpDimType_Getter.GetLength(0) && i < tmpDimType_Setter.GetLength(0); i++)
                                {
                                    for (int j = 0; j < tmpDimType_Getter.GetLength(1) && j < tmpDimType_Setter.GetLength(1); j++)
                                    {
                                        Vector3Dim tmpTag3_setter = tmpDimType_Getter as Vector3Dim;
                                        Vector2Dim tmptag2_getter = tmpDimType_Setter as Vector2Dim;
                                        tmpO = tmpTag3_setter[i, j, 0];
                                        copyByTypStructure(ref tmpO, tmptag2_getter[i, j]);
                                    }
                                }
                                break;
                            case 3:
                                // All three dimensions are clipped to the smaller length, e.g. a
                                // 2x2x2 target from a 3x1x4 source copies the 2x1x2 overlap.
                                for (int i = 0; i < tmpDimType_Getter.GetLength(0) && i < tmpDimType_Setter.GetLength(0); i++)
                                {
                                    for (int j = 0; j < tmpDimType_Getter.GetLength(1) && j < tmpDimType_Setter.GetLength(1); j++)
                                    {
                                        for (int k = 0; k < tmpDimType_Getter.GetLength(2) && k < tmpDimType_Setter.GetLength(2); k++)
                                        {
                                            Vector3Dim tmpTag3_setter = tmpDimType_Getter as Vector3Dim;
                                            Vector3Dim tmpTag3_getter = tmpDimType_Setter as Vector3Dim;
                                            tmpO = tmpTag3_setter[i, j, k];
                                            copyByTypStructure(ref tmpO, tmpTag3_getter[i, j, k]);
                                        }
                                    }
                                }
                                break;
                        }
                        break;
                }

                // After its elements, the vector object itself is only renamed, with d's parent
                // and the naming rule above; its own properties are not copied by reflection. Both
                // c and d must cast to these types even when one is a scalar, or the casts throw.
                if (TagManager.GetUDTMembers(((ITypeString)d).GetParent().StringType 
                    ?? ((ITypeString)d).GetParent().Name).Contains(((ITypeString)c).AtomicName))
                {
                    ((AbstractTypeString)c).SetName(((AbstractTypeString)d).GetParent(),((AbstractTypeString)c).AtomicName);
                }
                else
                {
                    ((AbstractTypeString)c).SetName(((AbstractTypeString)d).GetParent(), ((AbstractTypeString)d).AtomicName);
                }
                // Returning here keeps a vector pair out of copyPropsByName.
                return;
            }
            else
            {
                // Reached by scalar pairs and by a TagManager paired with a non-vector that is not
                // a TagManager; properties then match by name and type whatever the two classes
                // are.
                if (TagManager.GetUDTMembers(((ITypeString)d).GetParent().StringType 
                    ?? ((ITypeString)d).GetParent().Name).Contains(((ITypeString)c).AtomicName))
                {
                    copyPropsByName(ref c, d, ((ITypeString)c).AtomicName);
                }
                else
                {
                    copyPropsByName(ref c, d, ((ITypeString)d).AtomicName);
                }
            }
        }

        /// <summary>
        /// Copies d's matching public properties onto c, then sets the name to e, the comm value,
        /// the description, the retentive value and the clone state, in that order. The naming and
        /// comm steps return early when either object lacks the needed interface, which skips every
        /// step after them.
        /// </summary>
        private static void copyPropsByName(ref Object c, Object d, Object e)
        {
            PropertyInfo[] fisCArray = c.GetType().GetProperties();
            PropertyInfo[] fisDArray = d.GetType().GetProperties();
            PropertyInfo fisD = null;
            PropertyInfo[] fisCArray_2 = fisCArray;
            for (int iC = 0; iC < fisCArray_2.Length; iC++)
            {
                PropertyInfo fisC = fisCArray_2[iC];
                fisD = null;
                // Only properties that can be both read and written take part, and CSVParams is
                // never copied.
                if (fisC.CanRead && fisC.CanWrite && fisC.Name != "CSVParams")
                {
                    for (int iD = 0; iD < fisDArray.Length; iD++)
                    {
                        if (!fisDArray[iD].CanRead || !fisDArray[iD].CanWrite) { continue; }
                        // Properties pair only on equal name and identical PropertyType, e.g. an
                        // int Count on d does not feed a long Count on c.
                        if (fisC.Name != fisDArray[iD].Name || fisC.PropertyType != fisDArray[iD].PropertyType) { continue; }

                        fisD = fisDArray[iD];
                        break;
                    }
                    if (fisD != null)
                    {
                        // The value of the first matching property of d is assigned through c's
                        // setter.
                        fisC.SetValue(c, fisD.GetValue(d, null), null);
                    }
                }
            }


            ITypeString newTypAsTypeString = c as ITypeString;
            if (newTypAsTypeString != null)
            {
                ITypeString old = d as ITypeString;
                if (old != null)
                {
                    // SetName receives d's parent and e as a string; an e that is not a string
                    // arrives as null.
                    newTypAsTypeString.SetName(old.GetParent(), e as String);
                }
                else 
                {
                    return;
                }
            }
            else
            {
                return;
            }
            ITagComm newAsITagComm = c as ITagComm;
            if (newAsITagComm != null)
            {
                ITagComm oldAsITagComm = d as ITagComm;
                if (oldAsITagComm != null)
                {
                    // The comm value is copied when the new tag is a TagNumeric, or when the old
                    // tag's server is not the Simulation server name. Otherwise it is set to the
                    // fixed "None\t\t" string. Example: a TagBool rebuilt from a simulated tag
                    // gets "None\t\t", while a TagNumeric rebuilt from the same tag keeps the old
                    // comm value.
                    if (newAsITagComm is TagNumeric || oldAsITagComm.CommUri.Server != Helpers.ServerType.Simulation.ToString())
                    {
                        newAsITagComm.Comm.Value = oldAsITagComm.Comm.Value;
                    }
                    else
                    {
                        newAsITagComm.Comm.Value = "None\t\t";
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
            // Reached only when both objects are ITypeString and ITagComm; description and
            // retentive value are copied only if d is also an ITag.
            if (c != null && c is ITag)
            {
                ITag newTagTyp = c as ITag;
                ITag oldTag = d as ITag;
                if (oldTag != null)
                {
                    newTagTyp.Description.Value = oldTag.Description.Value;
                    newTagTyp.RetentiveValue.Value = oldTag.RetentiveValue.Value;

                }
            }
            // Clone state is taken only between tags of the same kind, TagNumeric to TagNumeric or
            // TagBool to TagBool; a TagNumeric rebuilt from a TagBool gets neither call.
            TagNumeric c_Numeric = c as TagNumeric;
            if (c_Numeric != null)
            {
                TagNumeric d_Numeric = d as TagNumeric;
                if (d_Numeric != null)
                {
                    c_Numeric.initClone(d_Numeric);
                }
            }
            
            TagBool c_Bool  = c as TagBool;
            if (c_Bool != null)
            {
                TagBool d_Bool = d as TagBool;
                if (d_Bool != null)
                {
                    c_Bool.initClone(d_Bool);
                }
            }
           

            return;
        }
        
    }
}
