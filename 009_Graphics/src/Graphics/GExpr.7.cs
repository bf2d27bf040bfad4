using Graphics.Objects.Properties;
using Kernel;
using System;
using System.ComponentModel;
using Kernel.Helpers;
using System.Xml.Serialization;
using Kernel.Exceptions;

namespace Graphics
{
    /// <summary>
    /// Classe assistent de la propriété, pour une expression evaluée dynamiquement par une fonction.
    /// </summary>
    public partial class GExpr : INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty, System.ComponentModel.IDataErrorInfo, IDisposable, Kernel.Tag.IEventHandler
    {
#if false // repeat of GExpr.7.2.cs
        /// <summary>
        /// Clone la propriété, pour des copier/coller.
        /// </summary>
        public virtual object Clone()
        {
            GExpr o = Activator.CreateInstance(GetType()) as GExpr;
            // Validation and the cloning flag stay off until every setting is copied, so
            // Expression is assigned under the source's acceptance flags.
            o.CanValidate = false;

            o.m_bIsClonning = true;

            o.DisabledLanguageAlwaysExpression = disabledLanguageAlwaysExpression;
            o.AddressesITag = addressesITag;

            o.CanAddressVectors = canAddressVectors;
            o.AcceptStringConstants = acceptStringConstants;

            o.AcceptNumericConstants = acceptNumericConstants;

            o.AcceptReservedWords = acceptReservedWords;

            o.AcceptDoubleTagIdentifier = acceptDoubleTagIdentifier;

            o.HasLanguage = HasLanguage;

            o.Expression = Expression;

            o.AssignValueToFirstTag = AssignValueToFirstTag;

            // Error state is copied from the fields, not re-evaluated on the clone.
            o.m_bHasError = m_bHasError;

            o.errorMessage = errorMessage;

            o.IsEnabled = IsEnabled;
            o.propertyName = propertyName;
            o.CanValidate = true;

            o.m_bIsClonning = false;

            return o;
        }

        /// <summary>
        /// Clone la propriété en ne gardant que les valeurs communes avec l'objet, pour faire du copier/coller.
        /// </summary>
        public virtual object Clone(object obj)
        {
            if (obj is GExpr)
            {
                GExpr o = new GExpr();
                // Values that differ between the two objects keep the new instance's defaults,
                // which marks them as not shared.
                if (Expression.Equals(((GExpr)obj).Expression))
                {
                    o.Expression = Expression;
                }

                bool valIsEnabledCheck = IsEnabled;
                if (valIsEnabledCheck.Equals(((GExpr)obj).IsEnabled))
                {
                    o.IsEnabled = IsEnabled;
                }

                o.propertyName = propertyName;
                return o;
            }

            // Anything other than a GExpr yields null.
            return null;
        }

        /// <summary>
        /// Permet de comparer deux propriétés.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            GExpr o = (obj as GExpr);

            if (o == null)
            {
                return 1;
            }

            // Only equality is reported: 0 when expressions match, otherwise 1, never negative.
            if (o.Expression.Equals(Expression))
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Mutateur de valeur (permet de mettre a jour la propriété).
        /// </summary>
        /// <param name="newValue"></param>
        public virtual void SetValue(object newValue, string propertyName)
        {
            string oldPropertyName = null;
            GExpr g = null;
            g = newValue as GExpr;

            if (g != null)
            {
                // '@' is stripped from both sides, so "@a" and "a" count as equal; nothing is
                // assigned and no change is raised.
                if (Expression.Replace("@", "").Equals(g.Expression.Replace("@", "")))
                {
                    return;
                }

                // Validation is paused and string constants accepted while the new text is
                // assigned; its error comes from the source instead of being recomputed.
                CanValidate = false;
                bool acceptStringConstantsBefore = AcceptStringConstants;
                AcceptStringConstants = true;
                oldPropertyName = this.propertyName;
                // The property name is blanked only for the assignment and put back right after.
                this.propertyName = "";

                Expression = g.Expression;

                this.propertyName = oldPropertyName;
                AcceptStringConstants = acceptStringConstantsBefore;
                Error = g.Error;
                CanValidate = true;
                SetChanged("Expression");
            }
        }

        /// <summary>
        /// Verifie si les propriétés sont communes entre les différents objets selectionnés.
        /// </summary>
        [BrowsableAttribute(false)]
        public virtual bool IsCommonPropertyEqual
        {
            get { return isCommonPropertyEqual; }
            set
            {
                // Notifies only on a real change.
                if (isCommonPropertyEqual != value)
                {
                    isCommonPropertyEqual = value;
                    SetChanged("IsCommonPropertyEqual");
                }
            }
        }
#endif

        /// <summary>
        /// Permet de cloner les évenements enregistrés dans la classe de base dans le cas de figure ou il y aurait un changement de 
        /// composition.
        /// </summary>
        /// <param name="oTargetObject"></param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
            GExpr gExpr = (oTargetObject as GExpr);

            if (gExpr == null)
            {
                return;
            }

            // The target takes this property name along with the handlers.
            gExpr.PropertyName = PropertyName;

            if (acceptExpressionHandler != null)
            {
                Delegate[] Delegates = acceptExpressionHandler.GetInvocationList();

                for (int i = 0; i < Delegates.Length; i++)
                {
                    // Only handlers of type AcceptExpressionValueHandler are re-registered on the
                    // target.
                    if (Delegates[i] is AcceptExpressionValueHandler)
                    {
                        gExpr.RegisterOnAcceptExpressionValueEvent((AcceptExpressionValueHandler)Delegates[i]);
                    }
                }
            }
        }
    }
}
