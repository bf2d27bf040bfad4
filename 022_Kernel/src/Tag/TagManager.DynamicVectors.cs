using System;
using System.Collections.Generic;

namespace Kernel.Tag
{
    /// <summary>
    /// Growing and shrinking the dynamic vectors of the documents, by the vector or by its name.
    /// </summary>
    public partial class TagManager
    {
        public delegate void AddDynamicTagToRedundant(string vectorName, Dictionary<string, object> properties);

        public delegate void RemoveDynamicTagToRedundant(string vectorName, int index);

        public delegate void ClearDynamicTagToRedundant(string vectorName);

        private static AddDynamicTagToRedundant onAddDynamicTag;
        private static RemoveDynamicTagToRedundant onRemoveDynamicTag;
        private static ClearDynamicTagToRedundant onClearDynamicTag;

        [ThreadStatic]
        private static bool clearingVector;

        public static void RegisterAddDynamicTagToRedundantEvent(AddDynamicTagToRedundant handler) { onAddDynamicTag += handler; }

        public static void UnregisterAddDynamicTagToRedundantEvent(AddDynamicTagToRedundant handler) { onAddDynamicTag -= handler; }

        public static void RegisterRemoveDynamicTagToRedundantEvent(RemoveDynamicTagToRedundant handler) { onRemoveDynamicTag += handler; }

        public static void UnregisterRemoveDynamicTagToRedundantEvent(RemoveDynamicTagToRedundant handler) { onRemoveDynamicTag -= handler; }

        public static void RegisterClearDynamicTagToRedundantEvent(ClearDynamicTagToRedundant handler) { onClearDynamicTag += handler; }

        public static void UnregisterClearDynamicTagToRedundantEvent(ClearDynamicTagToRedundant handler) { onClearDynamicTag -= handler; }

        public static DynamicVector GetDynamicVector(string name)
        {
            return GetTypeString(name) as DynamicVector;
        }

        /// <summary>
        /// Number of elements of a dynamic vector; -1 if the name is no dynamic vector.
        /// </summary>
        public static int DynamicLength(string name)
        {
            DynamicVector vector = GetDynamicVector(name);
            return vector == null ? -1 : vector.Count;
        }

        /// <summary>
        /// Size of a vector in dimension 1, 2 or 3; -1 if the name is no vector of that many
        /// dimensions.
        /// </summary>
        public static int GetTagSize(string name, int dim)
        {
            ITypeString t = GetTypeString(name);
            if (t is Vector3Dim)
                return dim == 1 ? ((Vector3Dim)t).Size1.ValueInt : dim == 2 ? ((Vector3Dim)t).Size2.ValueInt : dim == 3 ? ((Vector3Dim)t).Size3.ValueInt : -1;
            if (t is Vector2Dim)
                return dim == 1 ? ((Vector2Dim)t).Size1.ValueInt : dim == 2 ? ((Vector2Dim)t).Size2.ValueInt : -1;
            if (t is Vector1Dim)
                return dim == 1 ? ((Vector1Dim)t).Size1.ValueInt : -1;
            return -1;
        }

        /// <summary>
        /// Empties a dynamic vector and tells the redundancy link once; with canSaveManager the
        /// document is saved. False if the name is no dynamic vector.
        /// </summary>
        public static bool ClearDynamicVector(string name, bool isRemovingTun = false, bool canPauseUnpause = true, bool canSaveManager = true)
        {
            DynamicVector vector = GetDynamicVector(name);
            if (vector == null)
                return false;
            clearingVector = true;
            try
            {
                vector.Clear();
            }
            finally
            {
                clearingVector = false;
            }
            if (canSaveManager && vector.GetParent() != null)
                vector.GetParent().Save();
            ClearDynamicTagToRedundant h = onClearDynamicTag;
            if (h != null)
                h(name);
            savedVersion++;
            return true;
        }
        /// <summary>
        /// The name a vector is found by: "Document/.../Vector".
        /// </summary>
        public static string GetVectorFullName(ITypeString vector)
        {
            if (vector == null)
                return null;
            List<string> parts = new List<string> { vector.AtomicName };
            for (TagManager m = vector.GetParent(); m != null; m = m.GetParent())
                parts.Insert(0, m.AtomicName);
            return string.Join("/", parts);
        }

        /// <summary>
        /// Appends a new element of the vector's type and saves the document (not while importing).
        /// </summary>
        public static ITypeString AddTagToDynamicVector(DynamicVector vector, bool isUDT, bool isImport, bool canPauseUnpause)
        {
            if (vector == null)
                return null;
            AbstractTypeString element = TagFactory.CreateTag(vector.StringType) as AbstractTypeString;
            if (element == null)
                return null;
            vector.Add(element);
            if (!isImport && vector.GetParent() != null)
                vector.GetParent().Save();
            AddDynamicTagToRedundant h = onAddDynamicTag;
            if (h != null)
                h(GetVectorFullName(vector), new Dictionary<string, object>());
            savedVersion++;
            return element;
        }

        public static ITypeString AddTagToDynamicVectorFromRecipe(DynamicVector vector)
        {
            // Not saved member by member: the recipe load saves the document at its end (SaveLateManagersList).
            AddLateManager(vector?.GetParent());
            return AddTagToDynamicVector(vector, false, true, true);
        }

        public static bool RemoveTagFromDynamicVector(string vectorFullName, int index)
        {
            return RemoveTagFromDynamicVector(vectorFullName, index, false, true, true, true);
        }

        /// <summary>
        /// Removes the element at index from the dynamic vector of that name; with canSaveManager
        /// the document is saved. False if there is no such vector or element.
        /// </summary>
        public static bool RemoveTagFromDynamicVector(string vectorFullName, int index, bool isRemovingTun, bool canPauseUnpause, bool canSaveManager, bool raiseEvents)
        {
            DynamicVector vector = GetTypeString(vectorFullName) as DynamicVector;
            if (vector == null || index < 0 || index >= vector.Count)
                return false;
            vector.Remove(vector[index]);
            if (canSaveManager && vector.GetParent() != null)
                vector.GetParent().Save();
            RemoveDynamicTagToRedundant h = onRemoveDynamicTag;
            if (raiseEvents && !clearingVector && h != null)
                h(vectorFullName, index);
            savedVersion++;
            return true;
        }

        /// <summary>
        /// Replaces each tag reference ("@Name", "@Name.Prop") of a text by the value it names.
        /// References that name no tag stay as they are.
        /// </summary>
        public static string ChangeTagsNameToValue(string text)
        {
            return UpdateTagsFromDataGridFilter(text);
        }
    }
}
