/*
 * Keeps an alarm grid's display in line with its configured properties. It turns the
 * selected-index expression into a grid selection and hides or shows the state brushes according
 * to the alarm type. It also translates change notifications raised by owned sub-objects into
 * change notices under this object's own property names. The brush method returns whether any hide
 * flag was actually toggled.
 */
using System.Windows;
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Linq;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using AbstractGObject=Graphics.Objects.GAlarm;
using ChangingEventArgs = System.ComponentModel.PropertyChangingEventArgs;

namespace Graphics.Objects
{
    public partial class GAlarm:
        AbstractGObjectWithoutAction,
        ICloneable, IEventHandler
    {
        /// <summary>
        /// Reads the selection from the expression text, and non-numeric text becomes -1, which in
        /// WPF means no selection. Example: "abc" selects nothing, "-7" is clamped to -1, and "5"
        /// with three rows is out of range.
        /// </summary>
        private void ApplySelectedGridIndex(bool forceIdxToUpdate)
        {
            int selectedValue = 0 ;

            if(!int.TryParse(selectedGridIndex.Expression, out selectedValue))
            {
                selectedValue = -1 ;
            }
            // An index past the last row leaves the grid's current selection untouched. With
            // forceIdxToUpdate, the expression itself is rewritten to "-1" so it no longer names a
            // missing row.
            if(selectedValue >= alarmGrid.Items.Count)
            {
                if(forceIdxToUpdate)
                    selectedGridIndex.Expression = "-1" ;
                return ;
            }
            // SelectedIndex uses -1 for no selection, so any lower parsed value is clamped to it.
            if(selectedValue < -1)
                selectedValue = -1 ;

            alarmGrid.SelectedIndex = selectedValue ;
        }

        /// <summary>
        /// Returns true only when at least one HideBrush flag was flipped, so repeated calls with
        /// an unchanged alarm type return false.
        /// </summary>
        private bool UpdateBrushVisibility()
        {
            bool changed = false ;

            // Alarm type index 2 shows only the event brush and hides the three alarm-state
            // brushes. The guard on activeAckBrush skips the work when they are already hidden.
            if(alarmConfiguration.AlarmType.SelectedIndex == 2)
            {
                if(!activeAckBrush.HideBrush)
                {
                    eventBrush.HideBrush = false ;
                    activeAckBrush.HideBrush = true ;
                    activeUnackBrush.HideBrush = true ;
                    returnedUnackBrush.HideBrush = true ;
                    changed = true ;
                }
                return changed ;
            }
            // For every type other than 2, the three alarm-state brushes are shown again. The
            // active-acknowledged brush is checked on behalf of all three because type 2 hides
            // them together.
            if(ActiveAckBrush.HideBrush)
            {
                activeAckBrush.HideBrush = false ;
                activeUnackBrush.HideBrush = false ;
                returnedUnackBrush.HideBrush = false ;
                changed = true ;
            }
            // Outside type 2, the event brush is visible only for type 3 and hidden for any other
            // type.
            if(alarmConfiguration.AlarmType.SelectedIndex == 3)
            {
                if(eventBrush.HideBrush)
                {
                    eventBrush.HideBrush = false ;
                    changed = true ;
                }
            }
            else if(!eventBrush.HideBrush)
            {
                eventBrush.HideBrush = true ;
                changed = true ;
            }
            return changed ;
        }

        /// <summary>
        /// Maps each owned sub-object to the property name passed to SetChanging; any other sender
        /// falls through to the base class.
        /// </summary>
        protected override void ProcessPropertyChanging(Object obj, PropertyChangingEventArgs e)
        {
            if (obj == lineStyle)
            {
                SetChanging("ALineStyle");
            }
            else if (obj == alternatedLineStyle)
            {
                SetChanging("AAlternatedLineStyle");
            }
            else if (obj == selectedLineStyle)
            {
                SetChanging("ASelectedLineStyle");
            }
            else if (obj == background)
            {
                SetChanging("ABackground");
            }
            else if (obj == headerBackground)
            {
                SetChanging("AHeaderBackground");
            }
            else if (obj == headerForeground)
            {
                SetChanging("AHeaderForeground");
            }
            else if (obj == selectedGridIndex)
            {
                SetChanging("ASelectedGridIndex");
            }
            else if (obj == activeUnackBrush)
            {
                SetChanging("AActiveUnackBrush");
            }
            else if (obj == activeAckBrush)
            {
                // activeAckBrush is reported under the active-acknowledged brush name.
                SetChanging("AActiveAckBrush");
            }
            else if (obj == returnedUnackBrush)
            {
                SetChanging("AReturnedUnackBrush");
            }
            else if (obj == eventBrush)
            {
                SetChanging("AEventBrush");
            }
            else if (obj == showGridLines)
            {
                SetChanging("AShowGridLines");
            }
            else if (obj == font)
            {
                SetChanging("AFont");
            }
            else if (obj == esignConfig)
            {
                SetChanging("AEsign");
            }
            else if(obj == alarmConfiguration)
            {
                // The alarm configuration passes on its own changing property name unchanged
                // instead of one fixed name.
                SetChanging(e.PropertyName);
            }
            else if(obj == order)
            {
                SetChanging("AOrder");
            }
            else if(obj == autoScroll)
            {
                SetChanging("AutoScroll");
            }

            else
            {
                base.ProcessPropertyChanging(obj, e);
            }
        }
    }
}
