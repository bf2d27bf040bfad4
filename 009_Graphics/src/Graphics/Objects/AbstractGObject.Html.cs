using System;
using System.Globalization;
using System.Net;

namespace Graphics.Objects
{
    /// <summary>
    /// AbstractGObject members the objects of every slice call in their web export and runtime code,
    /// written from those callers: the base inline style their GetStyle overrides extend,
    /// the static tooltip text, the CSS class of objects that react to the mouse, the screen tag
    /// spelling of the web runtime, and the screen tag notices of the compiled screen.
    /// </summary>
    public abstract partial class AbstractGObject
    {
        /// <summary>
        /// The object's inline style for the web page, left open: ` style="position:absolute; top:..;
        /// left:..; width:..; height:..; z-index:..;` — overrides append their own declarations
        /// (base.GetStyle + ...) and the page code writes the closing quote. Top and left are
        /// truncated, width and height rounded, all in invariant digits.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual string GetStyle
        {
            get
            {
                return " style=\"position:absolute; top:" + ((int)Location._Top).ToString(CultureInfo.InvariantCulture)
                    + "px; left:" + ((int)Location._Left).ToString(CultureInfo.InvariantCulture)
                    + "px; width:" + ((int)Math.Round((decimal)Size._Width, 0)).ToString(CultureInfo.InvariantCulture)
                    + "px; height:" + ((int)Math.Round((decimal)Size._Height, 0)).ToString(CultureInfo.InvariantCulture)
                    + "px; z-index:" + ZIndex + ";";
            }
        }

        /// <summary>
        /// The tooltip as the static title of the object's element, escaped for a quoted attribute
        /// (single or double quotes). Empty without a tooltip, and for a tooltip that reads tags: its
        /// title is written by the page's script (HTMLToolTipCode).
        /// </summary>
        public virtual string GetTooltipValue()
        {
            string text = Tooltip?.Expression;
            if (string.IsNullOrEmpty(text))
                return "";
            try
            {
                if (Tooltip.LogicalExpr == null)
                    Tooltip.UpdateLanguageExpression(text);
                if (Tooltip.LogicalExpr != null && Tooltip.LogicalExpr.HasTagExpression)
                    return "";
            }
            catch (Exception)
            {
                // An expression that does not compile is shown as written.
            }
            return WebUtility.HtmlEncode(text);
        }

        /// <summary>
        /// The CSS class of the object's element in the web page: "action-object" (the pointer cursor
        /// the page's head declares) for an object that reacts to the mouse, empty otherwise. The base
        /// object has no mouse scripts.
        /// </summary>
        public virtual string HTMLActionClass()
        {
            return "";
        }

        /// <summary>
        /// A screen tag as the web runtime names it (GetTagFromScreenTag): '#' before the first '.' or
        /// '[' and the rest upper-cased, e.g. "Pump[2].level" gives "Pump#[2].LEVEL" and "Tank" gives
        /// "Tank#" (the spelling GPropBrush and GDocument use too).
        /// </summary>
        public string FormatScreenTag(string screenTag)
        {
            int dot = screenTag.IndexOf('.');
            int bracket = screenTag.IndexOf('[');
            int split = dot == -1 ? bracket : bracket == -1 ? dot : Math.Min(dot, bracket);
            if (split == -1)
                return screenTag + "#";
            return screenTag.Substring(0, split) + "#" + screenTag.Substring(split).ToUpper();
        }

        /// <summary>
        /// A screen tag of the compiled screen (CompiledObject) has changed its value: objects whose
        /// shown value follows screen tags override this. The base object does nothing.
        /// </summary>
        public virtual void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
        }

        /// <summary>
        /// A screen tag of the compiled screen is about to change (its old binding is still in place):
        /// objects that subscribed through it override this to let go. The base object does nothing.
        /// </summary>
        public virtual void CompiledObject_ScreenTagChangingDelegate(string screenTagName)
        {
        }
    }

    public abstract partial class AbstractGObjectWithAction
    {
        /// <summary>"action-object" when any of the object's mouse scripts has code.</summary>
        public override string HTMLActionClass()
        {
            return hasCode() ? "action-object" : "";
        }
    }

    public abstract partial class AbstractGObjectWithActionRotatable
    {
        /// <summary>
        /// The object's turn as CSS declarations for its inline style: the translate offsets and the
        /// angle about the rotation centre (GetTranslateHTML, GetRotationCenterHTML, GetAngleHTML in
        /// pixels and degrees). Empty for an object neither turned nor shifted.
        /// </summary>
        public string GetShapeTransformHTML()
        {
            double angleValue = GAngle.DoubleAngle;
            double offsetX = GAngle.TranslateOffsetX;
            double offsetY = GAngle.TranslateOffsetY;
            if (angleValue == 0 && offsetX == 0 && offsetY == 0)
                return "";
            string[] center = GetRotationCenterHTML().Split(',');
            return string.Format(CultureInfo.InvariantCulture,
                "transform-origin:{0}px {1}px; transform:translate({2}px, {3}px) rotate({4}deg);",
                center[0], center[1], offsetX, offsetY, angleValue);
        }
    }
}
