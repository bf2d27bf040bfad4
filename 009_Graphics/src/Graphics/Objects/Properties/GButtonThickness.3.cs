using Kernel.Helpers;
using System;
using System.ComponentModel;
using Editors;

namespace Graphics.Objects.Properties
{
    public partial class GButtonThickness : AbstractPropertyContainer, ICloneable, IGraphicProperty,
        IComparable, ICommonProperty
    {
        /// <summary>
        /// Обработчик события, выполняемого перед изменением выражения тега
        /// одного из промежутков границы.
        /// </summary>
        /// <param name="sender">объект, сгенерировавший событие</param>
        /// <param name="e">параметры события</param>
        void HandleTagChanging(object sender, PropertyChangingEventArgs e)
        {
            // Only changes raised by a GExpr are handled. Its PropertyName picks which of the four
            // gaps is affected, and any other name is ignored.
            if (!(sender is GExpr)) return;

            if ((sender as GExpr).PropertyName == STR_LEFT_NAME)
            {
                // If the size object refuses the change, nothing is recorded and SetChanging is
                // not called.
                if (leftSize.OnCanChanging())
                {
                    // While loading, no previous values are saved and no change is announced, even
                    // when OnCanChanging allows it.
                    if (!isLoading)
                    {
                        // The previous number and expression are stored before SetChanging, so
                        // they are already in place when the change is announced. The other three
                        // gaps follow the same order.
                        ChangedByText = true;
                        OldLeft = _Left;
                        _lastLeft = _LeftTag.Expression;
                        SetChanging("BTLeft");
                    }
                }
                return;
            }
            else if ((sender as GExpr).PropertyName == STR_RIGHT_NAME)
            {
                if (rightSize.OnCanChanging())
                {
                    if (!isLoading)
                    {
                        ChangedByText = true;
                        OldRight = _Right;
                        _lastRight = _RightTag.Expression;
                        SetChanging("BTRight");
                    }
                }
                return;
            }
            else if ((sender as GExpr).PropertyName == STR_TOP_NAME)
            {
                if (topSize.OnCanChanging())
                {
                    if (!isLoading)
                    {
                        ChangedByText = true;
                        OldTop = _Top;
                        _lastTop = _TopTag.Expression;
                        SetChanging("BTTop");
                    }
                }
                return;
            }
            else if ((sender as GExpr).PropertyName == STR_BOTTOM_NAME)
            {
                if (bottomSize.OnCanChanging())
                {
                    if (!isLoading)
                    {
                        ChangedByText = true;
                        OldBottom = _Bottom;
                        _lastBottom = _BottomTag.Expression;
                        SetChanging("BTBottom");
                    }
                }
                return;
            }
        }

        #region ICloneable Members

#if false // repeat of GButtonThickness.7.cs
        /// <summary>
        /// Осуществляет клонирование свойства
        /// </summary>
        /// <returns>Успешность операции</returns>
        public object Clone()
        {
            double? valInitH;
            GButtonThickness clone = new GButtonThickness(isPressed);

            // Gap values are read from the validated size objects, not from _Left and its
            // siblings. A null Value leaves the value the constructor set.
            valInitH = leftSize.Value;
            if (valInitH != null)
                clone._Left = valInitH.Value;
            valInitH = rightSize.Value;
            if (valInitH != null)
                clone._Right = valInitH.Value;
            valInitH = topSize.Value;
            if (valInitH != null)
                clone._Top = valInitH.Value;
            valInitH = bottomSize.Value;
            if (valInitH != null)
                clone._Bottom = valInitH.Value;

            // The expression is cloned, but the clone's tag is given the source's Container, so
            // both tags point at the same container.
            clone._LeftTag = this._LeftTag.Clone() as GExpr;
            clone._LeftTag.Container = this._LeftTag.Container;

            clone._RightTag = this._RightTag.Clone() as GExpr;
            clone._RightTag.Container = this._RightTag.Container;

            clone._TopTag = this._TopTag.Clone() as GExpr;
            clone._TopTag.Container = this._TopTag.Container;

            clone._BottomTag = this._BottomTag.Clone() as GExpr;
            clone._BottomTag.Container = this._BottomTag.Container;

            clone.leftSize = leftSize.Clone() as GValidatedPropSizeDouble;
            clone.rightSize = rightSize.Clone() as GValidatedPropSizeDouble;
            clone.topSize = topSize.Clone() as GValidatedPropSizeDouble;
            clone.bottomSize = bottomSize.Clone() as GValidatedPropSizeDouble;

            return clone;
        }

        /// <summary>
        /// Осуществляет "мягкое" клонирование свойства
        /// </summary>
        /// <param name="obj">Ссылка на объект, куда нужно заклонировать
        /// свойство</param>
        /// <returns>Успешность операции</returns>
        public object Clone(object obj)
        {
            // Partial clone: a gap or tag is copied only where this object and obj hold the same
            // value. Every other field keeps what new GButtonThickness(isPressed) gives it. An
            // argument that is not a GButtonThickness yields null.
            if (!(obj is GButtonThickness))
                return null;

            double valInit;
            double? valInitH;
            GButtonThickness clone = new GButtonThickness(isPressed);

            #region Left

            valInit = _Left;
            // double.Equals treats NaN as equal to NaN, while the != in CompareTo treats two NaN
            // gaps as different.
            if (valInit.Equals((obj as GButtonThickness)._Left))
            {
                valInitH = leftSize.Value;
                if (valInitH != null)
                    clone._Left = valInitH.Value;
            }

            #endregion

            #region Right

            valInit = _Right;
            if (valInit.Equals((obj as GButtonThickness)._Right))
            {
                valInitH = rightSize.Value;
                if (valInitH != null)
                    clone._Right = valInitH.Value;
            }

            #endregion

            #region Top

            valInit = _Top;
            if (valInit.Equals((obj as GButtonThickness)._Top))
            {
                valInitH = topSize.Value;
                if (valInitH != null)
                    clone._Top = valInitH.Value;
            }

            #endregion

            #region Bottom

            valInit = _Bottom;
            if (valInit.Equals((obj as GButtonThickness)._Bottom))
            {
                valInitH = bottomSize.Value;
                if (valInitH != null)
                    clone._Bottom = valInitH.Value;
            }

            #endregion

            if (this._LeftTag.CompareTo((obj as GButtonThickness)._LeftTag) == 0)
                clone._LeftTag = this._LeftTag.Clone() as GExpr;

            if (this._RightTag.CompareTo((obj as GButtonThickness)._RightTag) == 0)
                clone._RightTag = this._RightTag.Clone() as GExpr;

            if (this._TopTag.CompareTo((obj as GButtonThickness)._TopTag) == 0)
                clone._TopTag = this._TopTag.Clone() as GExpr;

            if (this._BottomTag.CompareTo((obj as GButtonThickness)._BottomTag) == 0)
                clone._BottomTag = this._BottomTag.Clone() as GExpr;

            return clone;
        }
#endif
        #endregion

        #region IComparable Members
#if false // repeat of GButtonThickness.7.cs
        /// <summary>
        /// Производит сопоставление со свойством
        /// </summary>
        /// <param name="obj">Ссылка на объект, с которым нужно сопоставить</param>
        /// <returns>Результат выполнения операции</returns>
        public int CompareTo(object obj)
        {
            // Any difference returns 1, and only a full match of all four gaps and their tag
            // expressions returns 0. The result therefore means equal or not equal and gives no
            // ordering. A null or other-typed argument also returns 1.
            GButtonThickness param = obj as GButtonThickness;
            if (param == null)
                return 1;

            if (param._Left != _Left)
                return 1;

            if (param._LeftTag.CompareTo(_LeftTag) != 0)
                return 1;

            if (param._Right != _Right)
                return 1;

            if (param._RightTag.CompareTo(_RightTag) != 0)
                return 1;

            if (param._Top != _Top)
                return 1;

            if (param._TopTag.CompareTo(_TopTag) != 0)
                return 1;

            if (param._Bottom != _Bottom)
                return 1;

            if (param._BottomTag.CompareTo(_BottomTag) != 0)
                return 1;

            return 0;
        }
#endif
        #endregion

    }
}
