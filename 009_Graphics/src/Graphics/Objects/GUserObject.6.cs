/*
 * Scales and enables the child controls of a composite user object and keeps its screen-tag
 * settings in step with the compiled object. Font resizing compares the current Size with a cached
 * baseline size, turns the growth or shrinkage into a whole number of font points, and applies
 * only the change since the last call, so repeated calls at one size do nothing. The child list
 * helpers walk nested user objects recursively. A screen tag change is written into extraSettings
 * before the document logic is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Kernel;
using System.ComponentModel;
using UserControl = System.Windows.Controls.UserControl;
using ConfigSuite;
using WPFHelpers.Collections;
using Kernel.Logic;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections;
using System.Linq.Expressions;
using Graphics.Objects.Properties;
using System.Runtime.CompilerServices;
using Graphics.Objects.ScriptObjects;
using ScriptWrappers;


namespace Graphics.Objects
{
    public partial class GUserObject : AbstractGObjectWithActionRotatable, Kernel.Tag.IEventHandler
    {
        // Points already added to the children's fonts, measured against cachedSize. A new
        // cachedSize (taken when the children are rebuilt from the template) starts again at 0.
        private int appliedFontSizeDelta = 0;
        /// <summary>
        /// Holds the exact cachedSize instance the delta was measured against; it is compared by
        /// reference, so a new instance with equal dimensions still resets the delta.
        /// </summary>
        private GSize appliedFontSizeBase;

        public void UpdateChildrenFontSizeInHTML()
        {
            double currentProportionX = 0;
            double currentProportionY = 0;
            double proportionX = 0;
            double proportionY = 0;

            int toAdd = 0;

            if (cachedSize == null)
                cachedSize = GetSize(false);

            if (!ReferenceEquals(appliedFontSizeBase, cachedSize))
            {
                appliedFontSizeBase = cachedSize;
                appliedFontSizeDelta = 0;
            }

            // These ratios are used only for the checkbox CSS scale below; the font steps use the
            // absolute differences that follow.
            proportionY = Size._Height / cachedSize._Height;
            proportionX = Size._Width / cachedSize._Width;

            currentProportionY = Size._Height - cachedSize._Height;
            currentProportionX = Size._Width - cachedSize._Width;
            // Fonts change only when both dimensions move the same way; if one grows and the other
            // shrinks, toAdd stays 0. For growth the smaller gain is used, so text fits the
            // tighter dimension.
            if (currentProportionY > 0 && currentProportionX > 0)
            {
                // One point per 18 units, truncated toward zero by the int cast. For example,
                // width +50 and height +40 give 40 / 18 = 2.22, so 2 points.
                if (currentProportionY < currentProportionX)
                    toAdd = (int)(Math.Round(currentProportionY) / 18);
                else
                    toAdd = (int)(Math.Round(currentProportionX) / 18);
            }
            else if (currentProportionY < 0 && currentProportionX < 0)
            {
                // When shrinking, the difference nearer zero is kept. For example, -40 and -50
                // give -40 / 18 = -2.22, which truncates to -2.
                if (currentProportionY > currentProportionX)
                    toAdd = (int)(Math.Round(currentProportionY) / 18);
                else
                    toAdd = (int)(Math.Round(currentProportionX) / 18);
            }

            if (toAdd == appliedFontSizeDelta)
                return;

            // Only the step from the last applied total is added. For example, if 2 was applied
            // before and 3 is wanted now, each font grows by 1 and 3 is stored.
            int totalToAdd = toAdd;
            toAdd -= appliedFontSizeDelta;
            appliedFontSizeDelta = totalToAdd;

            using (IEnumerator<IGraphicObject> enumerator = childItems.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    try
                    {
                        var trigger = enumerator.Current;

                        // Each supported child type keeps its font in a different property. Every
                        // new size is clamped to at least 6 points.
                        if (trigger is GLabel)
                            ((GLabel)trigger).Format.Size = (((GLabel)trigger).Format.Size + toAdd < 6) ? 6 : (((GLabel)trigger).Format.Size + toAdd);

                        else if (trigger is GButton)
                            ((GButton)trigger).Format.Size = (((GButton)trigger).Format.Size + toAdd < 6) ? 6 : (((GButton)trigger).Format.Size + toAdd);

                        else if (trigger is GComboBox)
                            ((GComboBox)trigger).ItemsList.Font.Size = (((GComboBox)trigger).ItemsList.Font.Size + toAdd < 6) ? 6 : (((GComboBox)trigger).ItemsList.Font.Size + toAdd);

                        else if (trigger is GTextBox)
                            ((GTextBox)trigger).Format.Size = (((GTextBox)trigger).Format.Size + toAdd < 6) ? 6 : (((GTextBox)trigger).Format.Size + toAdd);

                        else if (trigger is GRadioButton)
                            ((GRadioButton)trigger).Format.Size = (((GRadioButton)trigger).Format.Size + toAdd < 6) ? 6 : (((GRadioButton)trigger).Format.Size + toAdd);

                        else if (trigger is GGroupbox)
                            ((GGroupbox)trigger).Format.Size = (((GGroupbox)trigger).Format.Size + toAdd < 6) ? 6 : (((GGroupbox)trigger).Format.Size + toAdd);

                        else if (trigger is GMatrixGrid)
                            ((GMatrixGrid)trigger).Font.Size = (((GMatrixGrid)trigger).Font.Size + toAdd < 6) ? 6 : (((GMatrixGrid)trigger).Font.Size + toAdd);

                        else if (trigger is GMenu)
                            ((GMenu)trigger).Format.Size = (((GMenu)trigger).Format.Size + toAdd < 6) ? 6 : (((GMenu)trigger).Format.Size + toAdd);

                        else if (trigger is MultiTagViewer)
                            ((MultiTagViewer)trigger).Font.Size = (((MultiTagViewer)trigger).Font.Size + toAdd < 6) ? 6 : (((MultiTagViewer)trigger).Font.Size + toAdd);

                        else if (trigger is GCheckBox)
                        {
                            // Checkboxes are scaled through an inline CSS transform by the smaller
                            // ratio, rounded to two decimals. Commas become dots so cultures with
                            // a decimal comma still give valid CSS.
                            AbstractGObject child = trigger as AbstractGObject;
                            child.TemplateHTMLModifier = " transform:scale(" + Math.Round(proportionY < proportionX ? proportionY : proportionX, 2).ToString().Replace(",", ".") + ", " + Math.Round(proportionY < proportionX ? proportionY : proportionX, 2).ToString().Replace(",", ".") + "); transform-origin:top left;";
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one child is logged and the loop goes on to the remaining
                        // children.
                        Logger.Log(ProjectSettings.LogLevel.MessageSeverity.Error, ex);
                    }
                }
            }
        }

        public override bool Validate(ref List<MessageData> errors, String fileName = "", string filePath = "")
        {
            // The non-short-circuit & runs the background brush check even when the base check
            // fails, so both add their errors to the list.
            return base.Validate(ref errors, fileName, filePath) & backgroundBrush.Validate("", ref errors, "Background", Name.Text, fileName, "");
        }

        public void UpdateChildrenEnabled(bool isEnabled)
        {
            foreach (var trigger in this.childItems)
            {
                AbstractGObject child = trigger as AbstractGObject;
                // Disabling forces every direct child off. Enabling gives each child the value of
                // its own IsEnabled expression, so children meant to stay disabled remain
                // disabled. Children that are not AbstractGObject are skipped.
                if (child != null) { child.Component.IsEnabled = isEnabled ? child.IsEnabled.ExpressionBool : isEnabled; }
            }
        }
        public override bool HasError
        {
            get
            {
                return base.HasError;
            }
        }

        public List<String> GetAllChildrenNames()
        {
            var allChildrenNames = new List<String>();
            foreach (var childObject in childItems)
            {
                if (childObject is GUserObject)
                {
                    // A nested user object's descendant names come before its own name, which is
                    // the reverse of the order used by GetAllChildren.
                    allChildrenNames.AddRange(((GUserObject)childObject).GetAllChildrenNames());
                    allChildrenNames.Add(childObject.Name.Text);
                }
                else
                {
                    allChildrenNames.Add(childObject.Name.Text);
                }
            }
            return allChildrenNames;
        }

        public List<IGraphicObject> GetAllChildren()
        {
            var allChildrenNames = new List<IGraphicObject>();
            // A null child list yields an empty list rather than an exception.
            if (childItems != null)
            {
                foreach (var childObject in childItems)
                {
                    if (childObject is GUserObject)
                    {
                        // Pre-order: each nested user object comes before all of its descendants.
                        allChildrenNames.Add(childObject);
                        allChildrenNames.AddRange(((GUserObject)childObject).GetAllChildren());
                    }
                    else
                    {
                        allChildrenNames.Add(childObject);
                    }
                }
            }
            return allChildrenNames;
        }


        public override Type getScriptWrapper()
        {
            return (typeof(IUserObject));
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            // Each call creates a new wrapper around this object.
            return new UserObjectWrapper(this);
        }

        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);

        }

        public override void CompiledObject_ScreenTagChangedDelegate(string screenTagName)
        {
            // The dictionary is created before the CompiledObject check, so it exists even when
            // the method returns early.
            if (extraSettings == null)
                extraSettings = new Dictionary<string, string>();

            string value = string.Empty;
            if (this.CompiledObject == null)
                return;

            var val = this.CompiledObject.getScreenTagValue(screenTagName);
            if (val == null)
            {
                // If the tag has no value, the stored setting is left unchanged and only the logic
                // is refreshed.
                UpdateDoclogic(null, true);
                return;
            }
            value = val.ToString();

            // Settings are keyed "#" plus the tag name and hold "@" plus the value. For example,
            // tag Speed with value 5 stores "#Speed" → "@5".
            var st = "#" + screenTagName;
            var tn = "@" + value;
            string told = string.Empty;
            extraSettings.TryGetValue(st, out told);
            // If the key is missing, told is null, so it differs from tn and the entry is added.
            // An unchanged value leaves the dictionary as it is, but the logic below is still
            // refreshed.
            if (told != tn)
            {
                extraSettings.Remove(st);
                extraSettings.Add(st, tn);
            }
            UpdateDoclogic(null, true);
        }
    }
}
