using Newtonsoft.Json;
using System;
using System.Dynamic;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using Ookii.Dialogs.Wpf;
using System.Windows;
using Microsoft.Win32;

namespace WPFHelpers.Compilers
{
    /// <summary>
    /// Represents a collection of <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see>s.
    /// </summary>
    public class CsToJsStructure : IDisposable
    {
        private List<string> csToJsObjectsIndex;
        private List<CsToJsObject> csToJsObjects;
        private bool disposed;

        /// <summary>
        /// The <see cref="List{string}">List</see> of all the function names in all of the <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see>s of this instance of the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.
        /// </summary>
        public List<string> CsToJsObjectsIndex
        {
            get
            {
                return csToJsObjectsIndex;
            }
        }

        /// <summary>
        /// The <see cref="List{CsToJsObject}">List</see> of all the <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see>s in this instance of the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.
        /// </summary>
        public List<CsToJsObject> CsToJsObjects
        {
            get
            {
                return csToJsObjects;
            }
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see> class.
        /// </summary>
        public CsToJsStructure()
        {
            // Both lists start empty, so every lookup returns null until something is added.
            this.csToJsObjectsIndex = new List<string>();
            csToJsObjects = new List<CsToJsObject>();
        }

        /// <summary>
        /// Adds a <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see> to this instance of the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.
        /// </summary>
        /// <param name="oObject">The <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see> to add to this <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.</param>
        public void Add(CsToJsObject oObject)
        {
            // A name already present is skipped without an error, so the first object added under
            // a name stays in place and later ones with the same name are dropped.
            if (!this.csToJsObjectsIndex.Contains(oObject.FunctionName))
            {
                this.csToJsObjectsIndex.Add(oObject.FunctionName);
                csToJsObjects.Add(oObject);
            }
        }

        /// <summary>
        /// Adds a range of objects to this instance of the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>
        /// </summary>
        /// <param name="oObjects">A <see cref="List{CsToJsObject}">List</see> of <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see>s to add to this <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.</param>
        public void AddRange(IList<CsToJsObject> oObjects)
        {
            foreach (CsToJsObject item in oObjects)
            {
                // The check is made against the index as it grows, so a name repeated inside the
                // same range is also added only once, and the first occurrence wins.
                if (!this.csToJsObjectsIndex.Contains(item.FunctionName))
                {
                    this.csToJsObjectsIndex.Add(item.FunctionName);
                    csToJsObjects.Add(item);
                }
            }
        }

        /// <summary>
        /// Removes to specified <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see> from this instance of the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.
        /// </summary>
        /// <param name="oObject">The <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see> to remove from this <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.</param>
        public void Remove(CsToJsObject oObject)
        {
            // The name is looked up first, so removing an object whose name is not held does
            // nothing.
            if (this.csToJsObjectsIndex.Contains(oObject.FunctionName))
            {
                // The name and the object are both removed here so the two lists stay the same
                // length and in the same order.
                int position = this.csToJsObjectsIndex.IndexOf(oObject.FunctionName);
                this.csToJsObjectsIndex.RemoveAt(position);
                csToJsObjects.RemoveAt(position);
            }
        }

        /// <summary>
        /// Clears this instance of <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see>s from the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.
        /// </summary>
        public void Clear()
        {
            this.csToJsObjectsIndex.Clear();
            csToJsObjects.Clear();
        }

        /// <summary>
        /// Checks whether this instance of the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see> contains a specific function.
        /// </summary>
        /// <param name="funtionName">The name of the function to check.</param>
        /// <returns>True if this <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see> contains the function.</returns>
        public bool Contains(string funtionName)
        {
            // This relies on the string indexer returning null for an unknown name instead of
            // throwing.
            return this[funtionName] != null;
        }

        /// <summary>
        /// The <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see> with the specified functionName in this <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.
        /// </summary>
        /// <param name="functionName">The name of the function to return.</param>
        public CsToJsObject this[string functionName]
        {
            get
            {
                // The two lists are kept in step: the name at position i in the index list belongs
                // to the object at position i in the object list, so the position found by name
                // also selects the object.
                if (csToJsObjectsIndex.Contains(functionName))
                    return csToJsObjects[csToJsObjectsIndex.IndexOf(functionName)];
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see> at the specified index in this <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.
        /// </summary>
        /// <param name="objectIndex">The index of the function to return.</param>
        public CsToJsObject this[int objectIndex]
        {
            get
            {
                // An index below zero or at or past Count gives null instead of an exception, so
                // callers must check for null.
                if (objectIndex >= 0 && objectIndex < this.csToJsObjects.Count)
                {
                    return this.csToJsObjects[objectIndex];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// A <see cref="int">int</see> representing the number of <see cref="WPFHelpers.Compilers.CsToJsObject">CsToJsObject</see>s in this <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see>.
        /// </summary>
        public int Count
        {
            get
            {
                // The count comes from the object list, which always matches the length of the
                // index list.
                return csToJsObjects.Count;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Performs destructor operations defined in the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see> class.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the managed objects have already been released by
            // the call above.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs destructor operations defined in the <see cref="WPFHelpers.Compilers.CsToJsStructure">CsToJsStructure</see> class.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // The flag makes every call after the first do nothing, so the held objects are
            // disposed only once.
            if (this.disposed)
                return;

            // Held objects are disposed only when called with true, as Dispose() does; a call with
            // false only sets the flag.
            if (disposing)
            {
                // Free other state (managed objects).
                if (this.csToJsObjectsIndex != null)
                    this.csToJsObjectsIndex.Clear();

                if (csToJsObjects != null)
                {
                    for (int i = 0; i < csToJsObjects.Count; i++)
                    {
                        // Each held object is disposed in turn, so an object added to this
                        // structure is disposed along with it.
                        csToJsObjects[i].Dispose();
                        csToJsObjects[i] = null;
                    }
                    // Clearing after the loop leaves Count at zero, and the index list was cleared
                    // above, so both lists stay the same length.
                    csToJsObjects.Clear();
                }

            }
            // The flag is set even when disposing is false, so a later call with true will not
            // dispose the held objects.
            this.disposed = true;
        }

        #endregion
    }
}
