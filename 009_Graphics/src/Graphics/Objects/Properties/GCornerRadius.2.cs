using System;
using Editors;
using Kernel.Helpers;
using System.ComponentModel;
using System.Collections.Generic;
using Kernel.Messages;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// Célsugarak settings osztály
    /// </summary>
    public class GCornerRadius : AbstractPropertyContainer, ICloneable, IComparable, Graphics.Objects.Properties.IGraphicProperty, ICommonProperty
    {

        #region Properties

        private double _cornerRadius;
        /// <summary>
        /// Sugár
        /// </summary>
        public double CornerRadius
        {
            get { return _cornerRadius; }
            set
            {
                // Exact double equality: assigning the same value raises no notifications, so no
                // undo entry and no change event are produced for a no-op write.
                if (_cornerRadius == value) return;
                // During undo or redo the pre-change notification is skipped, so replaying a step
                // does not record a new one; the post-change notification still fires.
                if (!InUndoRedo)
                    SetChanging(nameof(CornerRadius));
                _cornerRadius = value;
                SetChanged(nameof(CornerRadius));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Objektum klónozása
        /// </summary>
        /// <returns>Clone of GCornerRadius</returns>
        public object Clone()
        {
            // Goes through the setter, so the new instance raises its own change notifications
            // while being built.
            return new GCornerRadius
            {
                CornerRadius = CornerRadius
            };
        }

        /// <summary>
        /// Megadja, hogy az aktuális példány hova kerüljön a rendezési sorrendben a megadott objektumhoz képest.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            GCornerRadius clas = obj as GCornerRadius;
            if (clas == null)
                return 1;
            // Only equality is meaningful here; any mismatch, including a smaller radius or a null
            // or foreign object, returns 1, so this cannot be used for sorting.
            if (clas.CornerRadius == CornerRadius)
                return 0;
            return 1;
        }

        /// <summary>
        /// Egyedi érték beállítása
        /// </summary>
        /// <param name="newValue">Új érték</param>
        /// <param name="propertyName">Property neve amit éríntett</param>
        public void SetValue(object newValue, string propertyName)
        {
            GCornerRadius clas = newValue as GCornerRadius;
            if (clas == null) return;
            CornerRadius = clas.CornerRadius;
            // Raised again even when the setter returned early on an equal value, so a SetValue
            // call always reports a change.
            SetChanged(nameof(CornerRadius));
        }
        #endregion

        #region Common properties
        /// <summary>
        /// Starts true, so a fresh instance counts as consistent until a caller sets it false.
        /// </summary>
        private bool _isCommonPropertyEqual = true;
        /// <summary>
        /// Igaz - ha a kijelölt elemek között konzisztens az érték.
        /// </summary>
        [Browsable(false)]
        public bool IsCommonPropertyEqual { get => _isCommonPropertyEqual; set { if (_isCommonPropertyEqual == value) return; _isCommonPropertyEqual = value; SetChanged(nameof(IsCommonPropertyEqual)); } }

        /// <summary>
        /// Esemény validáció klónozása
        /// </summary>
        /// <param name="oTargetObject">Célobjektum</param>
        public virtual void CloneValidationEvents(object oTargetObject)
        {
        }
        #endregion

        #region IFieldValidate Members
        /// <summary>
        /// Validation válasz
        /// </summary>
        [Browsable(false)]
        public bool HasError => false;

        /// <summary>
        /// Validálja a paramétereket
        /// </summary>
        /// <param name="text">Validálandó szöveg</param>
        /// <param name="errors">Hibaüzenetek kimeneti paraméter</param>
        /// <param name="propertyName">Property neve</param>
        /// <param name="objectName">Objektum neve</param>
        /// <param name="fileName">File neve</param>
        /// <param name="filePath">File útvonala</param>
        /// <returns>Mindig igaz</returns>
        public bool Validate(string text, ref List<MessageData> errors, string propertyName = "",
            string objectName = "", string fileName = "", string filePath = "") => true;
        #endregion
    }
}
