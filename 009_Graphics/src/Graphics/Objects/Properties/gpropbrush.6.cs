using System;
using System.Linq;
using ConfigSuite.RuntimeConfiguration;
using Editors;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System.Windows.Media;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Graphics.Objects.Properties
{
    /// Класс GPropBrush работает с графическими кистями.
    public partial class GPropBrush : AbstractPropertyContainer, ICloneable, IComparable, IGraphicProperty, ICommonProperty, ITooltip
    {
        /// Регистрация событий изменяемых/возникающих в объектах класса.
        /// <param name="subscribed">Подписка зарегистрирована или нет.</param>
        public void SetNotificationChanges(bool subscribed)
        {
            IsSubscribed = subscribed;
            // Property-changing handlers are registered only when not yet subscribed and only
            // outside runtime, so edits made in the editor are caught before they apply.
            if ((!IsSubscribed) && (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime))
                dynamicColorColumns.RegisterOnPropertyChanging(OnDynamicColorsChanging);
            dynamicColorColumns.RegisterOnCollectionChanged(OnDynamicColorsCollectionChanged);
            // Columns whose Value is "_default_" get no property handlers.
            foreach (DynamicColorColumns oDynBrush in dynamicColorColumns)
                if (oDynBrush.Value != "_default_")
                {
                    oDynBrush.RegisterOnPropertyChanged(OnColumnPropertyChanged);
                    if ((!IsSubscribed) && (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime))
                        oDynBrush.RegisterOnPropertyChanging(OnColumnPropertyChanging);
                }
        }

        /// Подписка на динамику градиентной кисти.
        /// <param name="engine">Движок.</param>
        /// <param name="activate">Активация.</param>
        /// <param name="handler">Событие динамики.</param>
        /// <param name="gDocument">Документ.</param>
        /// <param name="CompiledObject">Объект динамики или визуального объекта.</param>
        public void ForceSubscribeDynamic(Kernel.Engine.IEngine engine, bool activate, IEventHandler handler, GDocument gDocument, IDocumentLogic CompiledObject)
        {
            if (_isDynamic && _expression != null)
            {
                string strFormula = _expression.Expression;
                if (!string.IsNullOrEmpty(strFormula))
                {
                    if (strFormula.StartsWith("@"))
                        strFormula = strFormula.Substring(1);
                    if (strFormula.StartsWith("#"))
                        strFormula = GetScreenTagName(strFormula, gDocument, CompiledObject);
                    strFormula = ServiceCommonTypes.Tags.TagKey.FormatTagName(strFormula);

                    ITagProperty meProp = Kernel.Tag.ViewerTagManager.GetTagProperty(strFormula, 0, true);
                    if (meProp != null)
                    {
                        if (activate)
                        {
                            // The event is created only on activation; a later call with activate
                            // false passes the same stored event, so unsubscribing matches the
                            // earlier subscription.
                            brushChanging = engine.CreateEvent(EngEventType.Tag, TagEventType.PROPERTIESCHANGED);
                            brushChanging.Aux = strFormula;
                            brushChanging.Info = meProp;
                            brushChanging.Handler = handler;
                        }

                        meProp.Subscribe(brushChanging, activate, false);
                    }
                }
            }
        }

        /// Подписка на динамику динамической заливки.
        /// <param name="engine">Движок.</param>
        /// <param name="activate">Активация.</param>
        /// <param name="handler">Событие динамики.</param>
        /// <param name="gDocument">Документ.</param>
        /// <param name="CompiledObject">Объект динамики или визуального объекта.</param>
        public void SubscribeDynamicFill(Kernel.Engine.IEngine engine, bool activate, IEventHandler handler, GDocument gDocument, IDocumentLogic CompiledObject)
        {
            if (!_isFillDynamic || string.IsNullOrEmpty(dynamicFillTag))
                return;

            string strName, strMaxName, strMinName;
            int intMaxType, intMinType;

            strName = dynamicFillTag;
            if (strName.StartsWith("@"))
                strName = strName.Substring(1);
            if (strName.StartsWith("#"))
                strName = GetScreenTagName(strName, gDocument, CompiledObject);
            strName = ServiceCommonTypes.Tags.TagKey.FormatTagName(strName);

            // Deactivation reuses the name stored at activation, so it unsubscribes the same tag
            // even if dynamicFillTag has changed since.
            if (activate)
                dynamicFillTagName = strName;
            else
                strName = dynamicFillTagName;

            SubscribeTagEvent(strName, 0, ref brushChanged, engine, handler, activate);

            // With tag limits, properties 9 and 10 of the fill tag feed the min and max events,
            // and the fixed limits are ignored.
            if (dynamicFillUseTagLimits.Value)
            {
                SubscribeTagEvent(strName, 9, ref dynamicFillMinChanged, engine, handler, activate);
                SubscribeTagEvent(strName, 10, ref dynamicFillChanged, engine, handler, activate);
                return;
            }

            strMinName = dynamicFillMinValue;
            strMaxName = dynamicFillMaxValue;

            // Only limits starting with "@" or "#" name a tag; other limit text gets no
            // subscription.
            if (strMinName.StartsWith("@") || strMinName.StartsWith("#"))
            {
                strMinName = GetTagName(strMinName, gDocument, CompiledObject);
                if (!string.IsNullOrEmpty(strMinName))
                {
                    // A trailing ".Suffix" is split off as the property index, for example
                    // "Tank.MaxValue" becomes tag "Tank" with the MaxValue index.
                    intMinType = ExtractPropertyIndex(ref strMinName);
                    SubscribeTagEvent(strMinName, intMinType, ref dynamicFillMinChanged, engine, handler, activate);
                }
            }

            if (strMaxName.StartsWith("@") || strMaxName.StartsWith("#"))
            {
                strMaxName = GetTagName(strMaxName, gDocument, CompiledObject);
                if (!string.IsNullOrEmpty(strMaxName))
                {
                    intMaxType = ExtractPropertyIndex(ref strMaxName);
                    SubscribeTagEvent(strMaxName, intMaxType, ref dynamicFillChanged, engine, handler, activate);
                }
            }
        }

#if false // repeat of GPropBrush.7.2.cs
        /// Создать кисть заливки динамичной заливки.
        /// <returns>Кисть заливки.</returns>
        public Brush GenerateDynamicFill()
        {
            string strName;
            ITagProperty oPropValue;
            ITagProperty oPropMin;
            ITagProperty oPropMax;
            double dblValue;

            // Outside runtime there are no live values, so a default fill is shown.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                return CreateDefaultFill();

            strName = dynamicFillTag;

            if (string.IsNullOrEmpty(strName))
            {
                return new LinearGradientBrush();
            }

            // Here "@" and "#" are only stripped, with no screen-tag resolution as in the
            // subscription methods.
            if (strName.StartsWith("@") || strName.StartsWith("#"))
                strName = strName.Substring(1); // tag path

            strName = ServiceCommonTypes.Tags.TagKey.FormatTagName(strName);

            oPropValue = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(string.Concat(strName, ".Value")), false);
            oPropMin = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(string.Concat(strName, ".MinValue")), false);
            oPropMax = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(string.Concat(strName, ".MaxValue")), false);

            // All three properties must exist; otherwise the tag text is tried as a fixed number.
            if (oPropMin != null && oPropMax != null && oPropValue != null)
                return CreateLinearFillBrush(oPropMin.ValueReal, oPropMax.ValueReal, oPropValue.ValueReal, dynamicFillOrientation, dynamicFillFlip);

            // The number is read with the current culture; text that is not a number gives an
            // empty gradient brush.
            if (!double.TryParse(dynamicFillTag.Trim(), out dblValue))
            {
                return new LinearGradientBrush();
            }
            // A fixed number serves as value, minimum and maximum at once, for example "50" gives
            // 50, 50, 50.
            return CreateLinearFillBrush(dblValue, dblValue, dblValue, dynamicFillOrientation, dynamicFillFlip);
        }
#endif

        /// <param name="strSource">Имя тега.</param>
        /// <returns>Тип тега.</returns>
        private int ExtractPropertyIndex ( ref string strSource )
        {
            return (int)ExtractPropArrayName ( ref strSource );
        }
        /// <param name="strTag">Имя тега.</param>
        /// <returns>Тип тега.</returns>
        PropArrayNames ExtractPropArrayName(ref string strTag)
        {
            PropArrayNames eType;

            if (string.IsNullOrEmpty(strTag))
                return PropArrayNames.Value;

            if (strTag.Contains('.'))
            {
                string[] strPieces = strTag.Split('.');
                if (strPieces.Length != 0)
                {
                    // Какой тип параметра мы берем
                    string strPropName = strPieces[strPieces.Length - 1];
                    // The last segment is removed only when it parses as a property name;
                    // "Area.Tank1" stays tag "Area.Tank1" with index Value.
                    // The match ignores case, and a numeric suffix such as "3" also parses as an
                    // enum value.
                    if (Enum.TryParse(strPropName, true, out eType))
                    {
                        strTag = string.Join(".", strPieces.Take(strPieces.Length - 1));
                        return eType;
                    }
                    else
                        return PropArrayNames.Value;
                }
                else
                {
                    return PropArrayNames.Value;
                }
            }
            else
            {
                return PropArrayNames.Value;
            }
        }

        /// <param name="strName">Имя тега.</param>
        /// <param name="intPropType">Тип прорперти тэга.</param>
        /// <param name="oEvent">Событие.</param>
        /// <param name="oEngine">Движок.</param>
        /// <param name="oHandler">Событие динамики.</param>
        /// <param name="blnActivate">Активация.</param>
        private void SubscribeTagEvent(string strName, int intPropType, ref IEvent oEvent, Kernel.Engine.IEngine oEngine, IEventHandler oHandler, bool blnActivate)
        {
            ITagProperty oPropElem;

            oPropElem = ViewerTagManager.GetTagProperty(strName, intPropType, true);

            // If the tag property is not found, nothing is subscribed and the passed event is left
            // unchanged.
            if (oPropElem != null)
            {
                if (blnActivate)
                {
                    // A new event is created only on activation; deactivation must pass the event
                    // stored by the activating call.
                    oEvent = oEngine.CreateEvent(EngEventType.Tag, TagEventType.PROPERTIESCHANGED);
                    oEvent.Handler = oHandler;
                }
                oPropElem.Subscribe(oEvent, blnActivate, false);
            }
        }
    }
}
