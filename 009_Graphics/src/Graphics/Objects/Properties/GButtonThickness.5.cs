/*
 * Wires change tracking for the four sides of a button thickness property, where each side has a
 * size object and a tag object. SetNotificationChange hooks them to this container's
 * HandleTagChanged and HandleTagChanging handlers, and each tag to the
 * DisplayTags_AcceptExpressionValueEvent method of the tag's container. Which hooks are added or
 * removed depends on two global flags, LogicalCompiler.ValidatingApplication and
 * RuntimeConfiguration.Program.IsRuntime, and on the inherited IsSubscribed state. The eight size
 * and tag fields are used without null checks, so they must be assigned before the call.
 */
namespace Graphics.Objects.Properties
{
    using System;
    using System.ComponentModel;
    using ConfigSuite;
    using Editors;

    using Kernel.Helpers;
    using Kernel.XMLConfiguration;
    using Kernel.Logic;
    using Kernel.Runtime;

    using Memento;

    public partial class GButtonThickness : AbstractPropertyContainer, INotifyPropertyChanged, INotifyPropertyChanging,
        ICloneable, IComparable, IGraphicProperty, ICommonProperty
    {
        /// <summary>
        /// Sets the notification change to enable watched and save on modification state.
        /// </summary>
        public bool SetNotificationChange()
        {
            // While the application is being validated, no changed or changing handlers are
            // attached, and the method only adds or removes expression handlers below.
            if (LogicalCompiler.ValidatingApplication == false)
            {
                // Size objects get changed handlers only outside runtime, but the tags below get
                // them in both modes, so at runtime a size edit does not reach HandleTagChanged
                // through this registration.
                if (RuntimeConfiguration.Program.IsRuntime == false)
                {
                    this.leftSize.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandleTagChanged));
                    this.rightSize.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandleTagChanged));
                    this.topSize.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandleTagChanged));
                    this.bottomSize.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandleTagChanged));
                }

                this._LeftTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandleTagChanged));
                this._RightTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandleTagChanged));
                this._TopTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandleTagChanged));
                this._BottomTag.RegisterOnPropertyChanged(new PropertyChangedEventHandler(HandleTagChanged));
            }

            // Either an existing subscription or runtime mode takes the removal branch, and the
            // attaching branch runs only when both are false. So in runtime mode this method never
            // attaches changing handlers or expression handlers.
            if (base.IsSubscribed == true || RuntimeConfiguration.Program.IsRuntime == true)
            {
                // The container picks the handler: an AbstractGObject container supplies its own
                // method, and any other non-null container is cast to GViewElement. A null
                // container skips that side entirely.
                if (this._LeftTag.Container != null && this._LeftTag.Container is AbstractGObject == true)
                {
                    // A new delegate is built for removal; C# delegates compare equal when target
                    // and method match, so this can match a handler added earlier for the same
                    // container method.
                    this._LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                }
                else if (this._LeftTag.Container != null)
                {
                    this._LeftTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }

                if (this._RightTag.Container != null && this._RightTag.Container is AbstractGObject == true)
                {
                    this._RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._RightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                }
                else if (this._RightTag.Container != null)
                {
                    this._RightTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }

                if (this._TopTag.Container != null && this._TopTag.Container is AbstractGObject == true)
                {
                    this._TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                }
                else if (this._TopTag.Container != null)
                {
                    this._TopTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }

                // Each side is tested on its own, so a side whose tag has no container does not
                // stop the other sides from being handled.
                if (this._BottomTag.Container != null && this._BottomTag.Container is AbstractGObject == true)
                {
                    this._BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._BottomTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                }
                else if (this._BottomTag.Container != null)
                {
                    this._BottomTag.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
            }
            else
            {
                // This branch runs only outside runtime, because runtime always takes the removal
                // branch above. For example, in design mode with validation off and IsSubscribed
                // false, all eight objects get both changed and changing handlers, and each tag
                // with a container also gets an expression handler.
                if (LogicalCompiler.ValidatingApplication == false)
                {
                    this.leftSize.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandleTagChanging));
                    this.rightSize.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandleTagChanging));
                    this.topSize.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandleTagChanging));
                    this.bottomSize.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandleTagChanging));
                    this._LeftTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandleTagChanging));
                    this._RightTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandleTagChanging));
                    this._TopTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandleTagChanging));
                    this._BottomTag.RegisterOnPropertyChanging(new PropertyChangingEventHandler(HandleTagChanging));
                }

                // Attaching uses the same container test as the removal branch, so both branches
                // target the same container method for a given tag.
                if (this._LeftTag.Container != null && this._LeftTag.Container is AbstractGObject == true)
                {
                    this._LeftTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._LeftTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                }
                else if (this._LeftTag.Container != null)
                {
                    this._LeftTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._LeftTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }

                if (this._RightTag.Container != null && this._RightTag.Container is AbstractGObject == true)
                {
                    this._RightTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._RightTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                }
                else if (this._RightTag.Container != null)
                {
                    this._RightTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._RightTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }

                if (this._TopTag.Container != null && this._TopTag.Container is AbstractGObject == true)
                {
                    this._TopTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._TopTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                }
                else if (this._TopTag.Container != null)
                {
                    this._TopTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._TopTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }

                if (this._BottomTag.Container != null && this._BottomTag.Container is AbstractGObject == true)
                {
                    this._BottomTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._BottomTag.Container as AbstractGObject).DisplayTags_AcceptExpressionValueEvent));
                }
                else if (this._BottomTag.Container != null)
                {
                    this._BottomTag.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler((this._BottomTag.Container as GViewElement).DisplayTags_AcceptExpressionValueEvent));
                }
            }
            // The result is true on every path, so it tells the caller nothing beyond the call
            // having finished.
            return true;
        }
    }
}
