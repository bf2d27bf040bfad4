/*
 * Exposes read-only views of the compiled expression's last result and of the raw expression text.
 * It also manages GExpr's PropertyChanged, PropertyChanging and accept-value handler lists. The
 * custom event accessors replace the stored delegate through a compare-and-exchange retry loop. By
 * default the Register methods first strip any entry with the same method and target, so a handler
 * stays listed once. SetChanged and SetChanging raise their events with a property name, and a
 * change to Expression also clears the validated flag; PropertyChanged and PropertyChanging
 * registrations are skipped while LogicalCompiler.ValidatingApplication is set.
 */
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Web;

namespace Graphics
{
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging,
        ICloneable, IComparable, Objects.Properties.IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
        [Browsable(false)]
        public bool IsBoolean
        {
            get
            {
                // Returns false when there is no compiled expression. The _lexpr check must come
                // first, because ExpressionGeneric would then yield the boolean false, which would
                // otherwise count as a bool result.
                if(_lexpr!=null)
                {
                    // A ScriptVar result is judged by the value it wraps, not by its own type.
                    if (ExpressionGeneric is ScriptVar var)
                    {
                        return var.ScriptVarValue is bool;
                    }

                    return ExpressionGeneric is bool;
                }

                return false;
            }
        }

        [Browsable(false)]
        public object ExpressionGeneric
        {
            get
            {
                if (_lexpr != null)
                {
                    return _lexpr.LastResult;
                }
                // With no compiled expression this branch returns the boxed bool false rather than
                // null.
                return false;
            }
        }
        [Browsable(false)]
        public bool ExpressionBool
        {
            get
            {
                // Works on the Expression text, not on the compiled result, and parses with the
                // current culture. Numeric text is true when nonzero, so "0.5" gives true and "0"
                // gives false.
                bool bResult = double.TryParse(Expression, out double dValue);

                if (!bResult)
                {
                    // Text that is not a number falls back to bool parsing, so "True" gives true.
                    // Text such as "abc" fails both parses and leaves bBoolValue at its default of
                    // false.
                    bool.TryParse(Expression, out bool bBoolValue);
                    return bBoolValue;
                }

                return dValue != 0d;
            }
        }
        [Browsable(false)]
        public bool IsLanguage
        {
            get
            {
                // True only when language support is on and Expr is non-empty text containing
                // neither '@' nor '#'. For example, "Title" yields true, while "@Tag" and "#1"
                // yield false.
                if (LanguageHelper.IsLanguageEnabled)
                {
                    if (string.IsNullOrEmpty(Expr) == false)
                    {
                        if (Expr.Contains('@') == false)
                        {
                            return !Expr.Contains('#');
                        }

                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The incoming sender and event args are ignored: every forwarded change is re-raised from
        /// this object under the property name Expression.
        /// </summary>
        protected virtual void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new System.ComponentModel.PropertyChangedEventArgs("Expression"));
            }
           
        }


        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Lock-free add: read the current list, build a combined copy, and store it only
                // if the field still holds what was read. If another thread swapped the field in
                // between, CompareExchange returns the newer list and the loop retries with it.
                PropertyChangedEventHandler original = this.propertyChangedHandler;
                PropertyChangedEventHandler comparand;
                PropertyChangedEventHandler @event;

                do
                {
                    comparand = original;
                    @event = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    original = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, @event, comparand);
                }
                while (original != (object)comparand);
            }
            remove
            {
                PropertyChangedEventHandler original = this.propertyChangedHandler;
                PropertyChangedEventHandler comparand;
                PropertyChangedEventHandler @event;
                do
                {
                    comparand = original;
                    // Delegate.Remove drops the last occurrence of value and leaves the list
                    // unchanged if value is absent. Removing the only entry stores null.
                    @event = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    original = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChangedHandler, @event, comparand);
                }
                while (original != (object)comparand);
            }
        }

        protected void SetChanged(string name)
        {
            if (propertyChangedHandler != null)
            {
                propertyChangedHandler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
            // The handlers run before m_bValidated is cleared, so during their callbacks the flag
            // still reflects the earlier expression.
            if (name == "Expression")
            {
                m_bValidated = false;
            }
        }


        /// <summary>
        /// Registering a method already present for the same object replaces its earlier
        /// registration, so each handler is called at most once per raise.
        /// </summary>
        public void RegisterOnAcceptExpressionValueEvent(AcceptExpressionValueHandler handler)
        {
            // With no handlers yet there is nothing to strip, so the handler is added directly.
            if (acceptExpressionHandler == null)
            {
                AcceptExpressionValueEvent += handler;
            }
            else
            {
                UnregisterOnAcceptExpressionValueEvent(handler);
                AcceptExpressionValueEvent += handler;
            }
        }

        public void UnregisterOnAcceptExpressionValueEvent(AcceptExpressionValueHandler handler)
        {
            if (acceptExpressionHandler != null)
            {
                // The loop walks a snapshot of the invocation list, so removals made inside it do
                // not shift the entries still being checked. Every matching entry is removed,
                // repeats included.
                Delegate[] list = acceptExpressionHandler.GetInvocationList();
                for (int i = 0; i < list.Length; ++i)
                {
                    var t = list[i];

                    // Matching uses both Method and Target, so entries of that method bound to
                    // another object are kept.
                    if (t.Method == handler.Method && t.Target == handler.Target)
                    {
                        AcceptExpressionValueEvent -= (AcceptExpressionValueHandler)t;
                    }
                }
            }
        }
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler, bool unregister = true)
        {
            // While the application is being validated no handler is attached at all, and the call
            // returns without notice.
            if(LogicalCompiler.ValidatingApplication)
            {
                return;
            }
            if (propertyChangedHandler != null)
            {
                // Passing unregister as false skips the strip step, so the same handler can be
                // listed more than once and is then called once per registration.
                if (unregister)
                {
                    UnregisterOnPropertyChanged(handler);
                }

                PropertyChanged += handler;
                return;
            }

            PropertyChanged += handler;
        }
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // Defaults to replacing any earlier registration of the same method and target.
            RegisterOnPropertyChanged(handler, true);
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChangedHandler != null)
            {
                // Same snapshot walk as for the accept-value list. Each single-cast entry bound to
                // the handler's method and target is removed through the event's remove accessor.
                Delegate[] list = propertyChangedHandler.GetInvocationList();
                for (int i = 0; i < list.Length; ++i)
                {
                    var t = list[i];

                    // Matching uses both Method and Target, so entries of that method bound to
                    // another instance are kept.
                    if (t.Method == handler.Method && t.Target == handler.Target)
                    {
                        PropertyChanged -= (PropertyChangedEventHandler)t;
                    }
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler original = this.propertyChangingHandler;
                PropertyChangingEventHandler comparand;
                PropertyChangingEventHandler @event;

                do
                {
                    comparand = original;
                    @event = (PropertyChangingEventHandler)Delegate.Combine(comparand, value);
                    // Same retry loop as the PropertyChanged add accessor, applied to the
                    // PropertyChanging list.
                    original = Interlocked.CompareExchange<PropertyChangingEventHandler>(ref this.propertyChangingHandler, @event, comparand);
                }
                while (original != (object)comparand);
            }

            remove
            {
                PropertyChangingEventHandler original = this.propertyChangingHandler;
                PropertyChangingEventHandler comparand;
                PropertyChangingEventHandler @event;

                do
                {
                    comparand = original;
                    @event = (PropertyChangingEventHandler)Delegate.Remove(comparand, value);
                    original = Interlocked.CompareExchange<PropertyChangingEventHandler>(ref this.propertyChangingHandler, @event, comparand);
                }
                while (original != (object)comparand);
            }
        }

        protected void SetChanging(string name)
        {
            if (propertyChangingHandler != null)
            {
                // Raises PropertyChanging with the given name; unlike SetChanged it touches no
                // validation state.
                propertyChangingHandler(this, new PropertyChangingEventArgs(name));
            }
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if(LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            // Unlike PropertyChanged there is no opt-out; a repeated handler always replaces its
            // earlier registrations.
            if (propertyChangingHandler != null)
            {
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
                return;
            }

            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if(propertyChangingHandler!=null)
            {
                // Removal matches on method and target alike, so the same method bound to another
                // instance stays registered.
                Delegate[] list = propertyChangingHandler.GetInvocationList();
                for (int i = 0; i < list.Length; ++i)
                {
                    var t = list[i];

                    if(t.Method == handler.Method && t.Target == handler.Target)
                    {
                        PropertyChanging -= (PropertyChangingEventHandler)t;
                    }
                }
            }
        }
    }
}
