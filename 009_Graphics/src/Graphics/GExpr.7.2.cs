using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.ComponentModel;
using Kernel.Logic;

namespace Graphics
{
    /// <summary>
    /// Clase con validacion de expresiones
    /// </summary>
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, IDataErrorInfo, IDisposable, IEventHandler
    {
#if false // repeat of GExpr.6.cs
        /// <summary>
        /// Establece el evento que define que se cambio una proiedad
        /// </summary>
        /// <param name="name">Nombre de la propiedad</param>
        protected void SetChanged(string name)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(name));
            /// Borra la validacion si la expression cambia
            if (name == "Expression")
                m_bValidated = false;
        }
#endif
        #region Eventos
#if false // repeat of GExpr.6.cs
        /// <summary>
        /// Regeistro a un evento
        /// </summary>
        /// <param name="handler">Evento</param>
        public void RegisterOnAcceptExpressionValueEvent(AcceptExpressionValueHandler handler)
        {
            if (acceptExpressionHandler == null)
            {
               
                AcceptExpressionValueEvent += handler;
            }
            else
            {
               
                // Removing first keeps the same method from being subscribed twice when a caller
                // registers again; a second registration would fire the handler twice per event.
                UnregisterOnAcceptExpressionValueEvent(handler);
                
                
                AcceptExpressionValueEvent += handler;
            }
        }

        /// <summary>
        /// Eliminacion del registro a un evento
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnAcceptExpressionValueEvent(AcceptExpressionValueHandler handler)
        {
            if (acceptExpressionHandler != null)
            {
                Delegate[] invocationList = acceptExpressionHandler.GetInvocationList();
                for (int index = 0; index < invocationList.Length; ++index)
                {
                    Delegate @delegate = invocationList[index];
                    // Matching is by Method and target, so only delegates of the same instance
                    // that point at the same method are removed.
                    if (@delegate.Method == handler.Method && ReferenceEquals(@delegate.Target, handler.Target))
                        AcceptExpressionValueEvent -= (AcceptExpressionValueHandler)@delegate;
                }
            }
        }
#endif
        #endregion
        #region PropertyChanged
#if false // repeat of GExpr.6.cs
        /// <summary>
        /// Registerons the on property changed.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <param name="unregister">if set to <c>true</c> [unregister].</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler, bool unregister = true)
        {
            // While the application is being validated no handler is attached at all, so changes
            // made during validation raise no PropertyChanged to outside listeners.
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (propertyChanged == null)
                {
                    PropertyChanged += handler;
                }
                else
                {
                    // With unregister false the handler is added even if it is already present, so
                    // it can end up in the list more than once.
                    if (unregister)
                        UnregisterOnPropertyChanged(handler);
                    PropertyChanged += handler;
                }
            }
        }
        /// <summary>
        /// Registerons the on property changed.
        /// </summary>
        /// <param name="handler">The handler.</param>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            RegisterOnPropertyChanged(handler,true);
        }
         /// <summary>
         /// de registro un evento OnProperyChanged
         /// </summary>
         /// <param name="handler">Evento a borrar</param>
        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (propertyChanged != null)
            {
                Delegate[] invocationList = propertyChanged.GetInvocationList();
                for (int index = 0; index < invocationList.Length; ++index)
                {
                    Delegate @delegate = invocationList[index];
                    if (@delegate.Method == handler.Method && ReferenceEquals(@delegate.Target, handler.Target))
                         PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                }
            }
        }
#endif
      
        #endregion
        #region PropertyChanging
#if false // repeat of GExpr.6.cs
        /// <summary>
        /// Ocurre antes que cambien las propiedades
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler changingEventHandler = propertyChangingHandler;
                PropertyChangingEventHandler comparand;
                do
                {
                    comparand = changingEventHandler;
                    PropertyChangingEventHandler value1 =
                        (PropertyChangingEventHandler)Delegate.Combine(comparand, value);
                    // Compare-and-swap loop: if another thread replaced the handler list between
                    // the read and the swap, CompareExchange returns the newer list and the
                    // combine is retried on it, so no concurrent add is lost.
                    changingEventHandler = System.Threading.Interlocked.CompareExchange(ref propertyChangingHandler, value1, comparand);
                }
                while (changingEventHandler != comparand);
            }
            remove
            {
                PropertyChangingEventHandler changingEventHandler = propertyChangingHandler;
                PropertyChangingEventHandler comparand;
                do
                {
                    comparand = changingEventHandler;
                    PropertyChangingEventHandler value1 =
                        (PropertyChangingEventHandler)Delegate.Remove(comparand, value);
                    // Same retry loop as add; Delegate.Remove returns null when the last handler
                    // goes, which leaves the field null for the null check in SetChanging.
                    changingEventHandler = System.Threading.Interlocked.CompareExchange(ref propertyChangingHandler, value1, comparand);
                }
                while (changingEventHandler != comparand);
            }
        }
        /// <summary>
        /// Lanza el evento que indica que una propiedad va a cambiar
        /// </summary>
        /// <param name="name">Nombre de la propiedad</param>
        protected void SetChanging(string name)
        {
            if (propertyChangingHandler != null)
                propertyChangingHandler(this, new PropertyChangingEventArgs(name));
        }
        /// <summary>
        /// Registra el evento a las propiedades
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // As with PropertyChanged, registration is skipped during application validation.
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (propertyChangingHandler == null)
                {
                    PropertyChanging += handler;
                }
                else
                {
                    UnregisterOnPropertyChanging(handler);
                    PropertyChanging += handler;
                }
            }
        }

        /// <summary>
        /// Elimina el evento de las propiedades
        /// </summary>
        /// <param name="handler">El evento</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (propertyChangingHandler != null)
            {
                Delegate[] invocationList = propertyChangingHandler.GetInvocationList();
                for (int index = 0; index < invocationList.Length; ++index)
                {
                    Delegate @delegate = invocationList[index];
                    if (@delegate.Method == handler.Method && ReferenceEquals(@delegate.Target, handler.Target))
                        PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                }
            }

        }
#endif
        #endregion
        /// <summary>
        /// Crea un objeto con los valores comunes entre este objeto y el obj pasado por parametro
        /// </summary>
        /// <param name="obj">Objeto tipo GExpr</param>
        /// <returns>Nuevo objeto con los valores comunes, o null si obj no es GExpr</returns>
        public virtual object Clone (object obj)
        { 
            if (!(obj is GExpr))
                return null;
            GExpr y = new GExpr();
            // A value is kept only where both objects agree; otherwise the new object keeps its
            // default, which is how a multi-selection shows a shared value.
            if (Expression.Equals(((GExpr)obj).Expression))
                y.Expression = Expression;
            bool x = IsEnabled;
            if (x.Equals(((GExpr)obj).IsEnabled))
                y.IsEnabled = IsEnabled;
            // The cached expression always comes from this object, even when the two expressions
            // differ.
            y.cachedExpression = cachedExpression; 
            return y;
        }

        /// <summary>
        /// Imprementa la interfaz ICloneable
        /// </summary>
        /// <returns>Objeto  clonado</returns>
        public virtual object Clone()
        {
            // Activator creates the runtime type, so a subclass gets a copy of its own type; that
            // type needs a public parameterless constructor.
            GExpr gExpr = (GExpr)Activator.CreateInstance(GetType());
            // Validation is turned off while the copy is filled in, so setting Expression below
            // does not validate against flags that are only partly copied; it is turned back on at
            // the end.
            gExpr.CanValidate = false;
            gExpr.m_bIsClonning = true;
            gExpr.DisabledLanguageAlwaysExpression = disabledLanguageAlwaysExpression;
            gExpr.AddressesITag = addressesTag;
            gExpr.CanAddressVectors = canAddressVectors;
            gExpr.AcceptStringConstants = acceptStringConstants;
            gExpr.AcceptNumericConstants = acceptNumericConstants;
            gExpr.AcceptReservedWords = acceptReservedWords;
            gExpr.AcceptDoubleTagIdentifier = acceptDoubleTagIdentifier;
            gExpr.HasLanguage = HasLanguage;
            // Expression is set after all the acceptance flags and HasLanguage, so the copy holds
            // the same settings as the source when the expression goes in.
            gExpr.Expression = Expression;
            gExpr.AssignValueToFirstTag = AssignValueToFirstTag;
            // The error state is copied after Expression, so the copy keeps the source's error and
            // message rather than what the assignment left behind.
            gExpr.m_bHasError = m_bHasError;
            gExpr.errorMessage = errorMessage;
            gExpr.IsEnabled = IsEnabled;
            gExpr.cachedExpression = cachedExpression;
            gExpr.CanValidate = true;
            gExpr.m_bIsClonning = false;
            return gExpr;
        }

        /// <summary>
        /// Interfaz de comparacion   IComparable
        /// </summary>
        /// <param name="obj">Objeto tipo GExpr</param>
        /// <returns>Si el objeto tipo GExpr de enrada entrada es igual a retorna 0</returns>
        public virtual int CompareTo(object obj)
        {
            GExpr gExpr = obj as GExpr;
            //si gExpr no tuvo exito retorna 1
            if (gExpr == null)
                return 1;

            //si no es la misma expression retorna 1
            if (!gExpr.Expression.Equals(Expression))
                return 1;

            //si todo es igual retorna 0
            return 0;
        }

        /// <summary>
        /// Asigna un nuevo valor al objeto, el valor es de tipo GExpr
        /// </summary>
        /// <param name="newValue">Nuevo valor</param>
        /// <param name="propertyName">Nombre de la propiedad a cambiar</param>
        public virtual void SetValue(object newValue, string propertyName)
        {
            GExpr gExpr = newValue as GExpr;
            string error = null;
            if (gExpr == null)
                return;

            // Character 64 is removed from both sides before comparing, so two expressions that
            // differ only by that character count as equal and nothing is copied.
            if (!Expression.Replace(((char)64).ToString(), "").Equals(gExpr.Expression.Replace(((char)64).ToString(), "")))
            {
                CanValidate = false;
                // String constants are accepted while the new expression is assigned, and then
                // the flag is set back to what it held before.
                bool acceptStringConstantsBefore = AcceptStringConstants;
                AcceptStringConstants = true;
                // The cached expression is held aside and blanked during the assignment, then put
                // back, so the assignment does not see the old cached value.
                error = cachedExpression;
                cachedExpression = "";
                Expression = gExpr.Expression;
                cachedExpression = error;
                AcceptStringConstants = acceptStringConstantsBefore;
                Error = gExpr.Error;
                CanValidate = true;
                // SetChanged for "Expression" also clears the validated flag, so the copied
                // expression is treated as not yet validated.
                SetChanged("Expression");
            }
        }

      
       
        /// <summary>
        /// Propiedad que detecta si el valor del objeto es igual a otro comun
        /// </summary>
        [Browsable(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get
            {
                return canSerialize;
            }
            set
            {
                // The notification fires only on a real change, so setting the same value twice
                // raises nothing.
                if (canSerialize != value)
                {
                    canSerialize = value;
                    SetChanged(nameof(IsCommonPropertyEqual));
                }
            }
        }
    }
}
