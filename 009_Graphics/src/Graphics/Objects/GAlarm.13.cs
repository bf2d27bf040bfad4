using System;
using System.ComponentModel;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GAlarm : AbstractGObjectWithoutAction, ICloneable, IEventHandler
    {
        /// <summary>
        /// Funzione con cui vengono abilitate o meno le proprietà eventBrush,
        /// returnedunack, activeack, activeunack
        /// </summary>


        private bool ShouldShowAlarmBrushes()
        {
            // Only the three state brushes can set this flag; showing or hiding eventBrush alone
            // never makes the result true.
            bool needBackup = false;
            if (alarmConfiguration.AlarmType.SelectedIndex == 3) //nel caso in cui lo stato allarme sia abilitato
            {
                if (eventBrush.HideBrush == true) //se la proprietà eventBrush è disabilitata la abilito
                    eventBrush.HideBrush = false;
                if (activeUnackBrush.HideBrush == false) //se la proprietà è abilitata la disabilito perchè non viene usata
                {
                    needBackup = true;
                    activeUnackBrush.HideBrush = true;
                }
                if (ActiveAckBrush.HideBrush == false) //idem come la riga precedente
                {
                    needBackup = true;
                    ActiveAckBrush.HideBrush = true;
                }
                if (returnedUnackBrush.HideBrush == false) //idem
                {
                    needBackup = true;
                    returnedUnackBrush.HideBrush = true;
                }
            }
            else
            {
                eventBrush.HideBrush = true; //se lo stato allarme non è selezionato non devo usare gli eventi di allarme perciò nascondo la proprietà
                // With index 2 the flag is set even when ActiveAckBrush is already visible; with
                // other indexes it is set only if ActiveAckBrush was hidden.
                if (alarmConfiguration.AlarmType.SelectedIndex == 2 || ActiveAckBrush.HideBrush == true) //se la configurazione è quella dell'eventlog oppure la configurazione è differente dall'allarme ma ActiveAckBrush è disabilitata la devo abilitare
                {
                    needBackup = true;
                    ActiveAckBrush.HideBrush = false;
                }
                // These two are shown without setting the flag, whatever their previous state.
                activeUnackBrush.HideBrush = false;
                returnedUnackBrush.HideBrush = false;
            }
            return needBackup;
        }

#if false // repeat of GAlarm.12.2.cs
        /// <summary>
        /// Compares the sender by reference and reports a fixed property name for it; the first
        /// match wins, and any sender not listed is passed to the base class.
        /// </summary>
        protected override void ProcessPropertyChanging(object obj, PropertyChangingEventArgs e)
        {
            if (obj == lineStyleBrush)
                SetChanging("ALineStyle");
            else if (obj == alternatedLineStyleBrush)
                SetChanging("AAlternatedLineStyle");
            else if (obj == selectedLineStyleBrush)
                SetChanging("ASelectedLineStyle");
            else if (obj == backgroundBrush)
                SetChanging("ABackground");
            else if (obj == activeUnackBrush)
            {
                SetChanging("AActiveUnackBrush");
            }
            else if (obj == activeAckBrush)
            {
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
            else if (obj == headerBackgroundBrush)
                SetChanging("AHeaderBackground");
            else if (obj == headerForegroundBrush)
                SetChanging("AHeaderForeground");
            else if (obj == selectedGridIndexExpr)
                SetChanging("ASelectedGridIndex");
            else if (obj == showGridLinesProp)
                SetChanging("AShowGridLines");
            else if (obj == autoScrollProp)
                SetChanging("AutoScroll");
            else if (obj == ggfont)
                SetChanging("AFont");
            else if (obj == alarmConfiguration)
            {
                // The configuration's own property name is passed on unchanged rather than mapped
                // to a fixed name.
                SetChanging(e.PropertyName);
            }
            else if (obj == esignConfig)
                SetChanging("AEsign"); 
            else if(obj == orderCombo)
                SetChanging("AOrder");
            else
                base.ProcessPropertyChanging(obj, e);
        }
#endif
    }
}
