/*
 * Releases the four sides of a button thickness when the object is disposed. Each side has a size
 * object and a tag. Each one still present is unhooked from this object's change and changing
 * handlers, disposed and set to null, in the order left, right, top, bottom. A tag that has a
 * container first has the container's expression-value handler removed. Base disposal then runs
 * and the disposed flag is set, so any later call returns at once.
 */
using System;
using System.CodeDom;
using System.ComponentModel;

using Editors.ObjectEditor;

using Kernel.Helpers;

using Editors;

namespace Graphics.Objects.Properties
{
    public partial class GButtonThickness : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// The managed members are released only when disposing is true. On a finalizer-style call
        /// with false, only the base cleanup runs and the flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Guards against repeated disposal. The flag is set only at the very end, so if
            // base.Dispose throws, the object is not marked as disposed.
            if (isDisposed)
                return;

            if (disposing)
            {
                // Each member is checked for null on its own. A side that was never assigned, or
                // was already cleared, is skipped without affecting the others.
                if (null != leftSize)
                {
                    // The size object is detached from the same two handlers that the tags use, so
                    // both kinds of member report changes through HandleTagChanged and
                    // HandleTagChanging.
                    leftSize.UnregisterOnPropertyChanged(this.HandleTagChanged);
                    leftSize.UnregisterOnPropertyChanging(this.HandleTagChanging);
                    leftSize.Dispose();
                    leftSize = null;
                }

                if (null != _LeftTag)
                {
                    // A tag with no container skips this step and goes straight to handler removal
                    // and disposal.
                    if (null != _LeftTag.Container)
                    {
                        // The container's handler is taken from its own type. Only AbstractGObject
                        // is tested; any other container is assumed to be a GViewElement.
                        if (this._LeftTag.Container is AbstractGObject)
                        {
                            this._LeftTag.UnregisterOnAcceptExpressionValueEvent(((AbstractGObject)this._LeftTag.Container).DisplayTags_AcceptExpressionValueEvent);
                        }
                        else
                        {
                            // This explicit cast throws InvalidCastException if the container is
                            // neither an AbstractGObject nor a GViewElement, so containers must be
                            // one of those two types.
                            this._LeftTag.UnregisterOnAcceptExpressionValueEvent(((GViewElement)this._LeftTag.Container).DisplayTags_AcceptExpressionValueEvent);
                        }
                    }

                    // Handlers are removed before the tag is disposed, so the tag is detached from
                    // this object before it is torn down.
                    _LeftTag.UnregisterOnPropertyChanged(this.HandleTagChanged);
                    _LeftTag.UnregisterOnPropertyChanging(this.HandleTagChanging);
                    _LeftTag.Dispose();
                    // Clearing the field means later reads of this side see null rather than a
                    // disposed tag.
                    _LeftTag = null;
                }

                if (null != rightSize)
                {
                    rightSize.UnregisterOnPropertyChanged(this.HandleTagChanged);
                    rightSize.UnregisterOnPropertyChanging(this.HandleTagChanging);
                    rightSize.Dispose();
                    rightSize = null;
                }

                // The right, top and bottom sides repeat the left side's steps exactly. A change
                // to one side's cleanup should be mirrored in all four.
                if (null != _RightTag)
                {
                    if (null != _RightTag.Container)
                    {
                        if (this._RightTag.Container is AbstractGObject)
                        {
                            this._RightTag.UnregisterOnAcceptExpressionValueEvent(((AbstractGObject)this._RightTag.Container).DisplayTags_AcceptExpressionValueEvent);
                        }
                        else
                        {
                            this._RightTag.UnregisterOnAcceptExpressionValueEvent(((GViewElement)this._RightTag.Container).DisplayTags_AcceptExpressionValueEvent);
                        }
                    }

                    _RightTag.UnregisterOnPropertyChanged(this.HandleTagChanged);
                    _RightTag.UnregisterOnPropertyChanging(this.HandleTagChanging);
                    _RightTag.Dispose();
                    _RightTag = null;
                }

                if (null != topSize)
                {
                    topSize.UnregisterOnPropertyChanged(this.HandleTagChanged);
                    topSize.UnregisterOnPropertyChanging(this.HandleTagChanging);
                    topSize.Dispose();
                    topSize = null;
                }

                if (null != _TopTag)
                {
                    if (null != _TopTag.Container)
                    {
                        if (this._TopTag.Container is AbstractGObject)
                        {
                            this._TopTag.UnregisterOnAcceptExpressionValueEvent(((AbstractGObject)this._TopTag.Container).DisplayTags_AcceptExpressionValueEvent);
                        }
                        else
                        {
                            this._TopTag.UnregisterOnAcceptExpressionValueEvent(((GViewElement)this._TopTag.Container).DisplayTags_AcceptExpressionValueEvent);
                        }
                    }

                    _TopTag.UnregisterOnPropertyChanged(this.HandleTagChanged);
                    _TopTag.UnregisterOnPropertyChanging(this.HandleTagChanging);
                    _TopTag.Dispose();
                    _TopTag = null;
                }

                if (null != bottomSize)
                {
                    bottomSize.UnregisterOnPropertyChanged(this.HandleTagChanged);
                    bottomSize.UnregisterOnPropertyChanging(this.HandleTagChanging);
                    bottomSize.Dispose();
                    bottomSize = null;
                }

                if (null != _BottomTag)
                {
                    if (null != _BottomTag.Container)
                    {
                        if (this._BottomTag.Container is AbstractGObject)
                        {
                            this._BottomTag.UnregisterOnAcceptExpressionValueEvent(((AbstractGObject)this._BottomTag.Container).DisplayTags_AcceptExpressionValueEvent);
                        }
                        else
                        {
                            this._BottomTag.UnregisterOnAcceptExpressionValueEvent(((GViewElement)this._BottomTag.Container).DisplayTags_AcceptExpressionValueEvent);
                        }
                    }

                    _BottomTag.UnregisterOnPropertyChanged(this.HandleTagChanged);
                    _BottomTag.UnregisterOnPropertyChanging(this.HandleTagChanging);
                    _BottomTag.Dispose();
                    _BottomTag = null;
                }
            }

            // Base cleanup runs after the side members are released, and it receives the same
            // disposing value.
            base.Dispose(disposing);

            // The flag is set only after all cleanup succeeds. It is what makes the early return
            // above stop any second pass.
            this.isDisposed = true;
        }
    }
}
