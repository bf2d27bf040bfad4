/*
 * Base for tag-tree nodes (tags, tag managers and vectors) that holds a node's name, its previous
 * name and its owning TagManager, and joins the three subtypes into one protobuf and DataContract
 * hierarchy. Subclasses override the type string, the serialization hooks, retentive-list feeding,
 * disposal and cloning; the base versions of those hooks do nothing or only clear these fields.
 */
using ProtoBuf;
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Kernel.Tag
{
    /// <summary>
    /// The ProtoInclude field numbers identify each subtype in the protobuf stream, so changing
    /// them stops data already written from being read as the same type.
    /// </summary>
    [ProtoInclude(1001, typeof(AbstractTag))]
    [ProtoInclude(1002, typeof(TagManager))]
    [ProtoInclude(1011, typeof(AbstractVector))]
    [DataContract(Name = "AbstractTypeString", Namespace = "Kernel.Tag")]
    public abstract class AbstractTypeString : ITypeString, IDisposable, ICloneable
    {
        #region Member

        /// <summary>
        /// Only the name is a data member; _lastName and _parent carry no DataMember and so are not
        /// serialized.
        /// </summary>
        [DataMember(Name = "TagName", Order = 1), DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected string _name;

        protected string _lastName = "";

        protected TagManager _parent;

        #endregion class private member

        #region Memberfunction(s)

        public abstract string StringType
        {
            get;
        }

        /// <summary>
        /// The old name moves into _lastName before being overwritten, so one previous name is
        /// kept; setting the same name twice leaves both fields equal.
        /// </summary>
        public virtual void SetName(TagManager parent, string name)
        {
            _parent = parent;
            _lastName = _name;
            _name = name;
        }

        public virtual TagManager GetParent()
        {
            return _parent;
        }

        /// <summary>
        /// A property of this element when it is a tag (ITag.GetProperty), as the custom logic
        /// reads a vector's element (vector[i].GetProperty(key)); null for vectors and folders.
        /// </summary>
        public virtual ITagProperty GetProperty(int propertyKey)
        {
            return (this as ITag)?.GetProperty(propertyKey);
        }

        public virtual string AtomicName
        {
            get
            {
                return _name;
            }
        }

        #endregion Memberfunction(s)

        [OnDeserialized]
        protected virtual void Deserialized(StreamingContext context)
        {
        }

        [OnSerializing]
        protected virtual void Serializing(StreamingContext context)
        {
        }

        public virtual void feedRetentiveLists(System.Collections.Generic.List<ITagProperty> listValue, System.Collections.Generic.List<ITagProperty> listParam)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls return at once; with disposing false only the
        /// flag is set.
        /// </summary>
        public virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                _name = null;
                _lastName = null;
                _parent = null;
            }

            disposed = true;
        }

        /// <summary>
        /// Creates an empty instance of the runtime type through its parameterless constructor; no
        /// field is copied here, so overrides such as AbstractVector.Clone copy their own state.
        /// </summary>
        public virtual object Clone()
        {
            var type = this.GetType();
            AbstractTypeString newObject = Activator.CreateInstance(type) as AbstractTypeString;
            return newObject;
        }

        private bool disposed = false;
    }
}
