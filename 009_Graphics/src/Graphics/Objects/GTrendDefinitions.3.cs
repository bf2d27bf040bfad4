using Graphics.Objects.Trend;
using System;
using System.Collections.Generic;
using System.Linq;
using WPFHelpers.Collections;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Graphics.Objects
{
    public partial class GTrendDefinitions : System.ComponentModel.INotifyPropertyChanged,
System.ComponentModel.INotifyPropertyChanging,
ICloneable, IComparable, Properties.IGraphicProperty, Kernel.Helpers.ICommonProperty,
Kernel.Helpers.ITooltip
    {
        public double SamplingFactor
        {
            // An unset factor reads as 1.
            get => samplingFactor.HasValue ? samplingFactor.Value : 1;
            set
            {
                // While unset, assigning 1 still stores the value and raises notices.
                if (samplingFactor.HasValue && samplingFactor == value)
                    return;

                // Written as a negated comparison so NaN is rejected along with zero and negative
                // values; a rejected value is dropped without any notice.
                if (!(value > 0))
                    return;

                // During undo or redo no Changing notice is raised, but Changed is still raised
                // below.
                if (!InUndoRedo)
                    SetChanging("SamplingFactor");

                samplingFactor = value;
                SetChanged("SamplingFactor");
            }
        }

#if false // repeat of GTrendDefinitions.8.cs
        public GTrendDefinitions()
        {
            // Called with false so the Changing handlers are hooked as well as the Changed ones.
            SetNotificationChanges(false);
        }
       
        public void SetNotificationChanges(bool subscribed)
        {
            isInitialized = subscribed;
            using var enumerator = initialPens.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var pen = enumerator.Current;
                // Changing handlers are hooked only while not initialized; Changed handlers are
                // hooked in both cases.
                if (!isInitialized)
                {
                    pen.RegisterOnPropertyChanging(OnPenPropertyChanging);
                    pen.GPenColor.RegisterOnPropertyChanging(OnPenPropertyChanging);
                }

                pen.RegisterOnPropertyChanged(OnPenPropertyChanged);
                pen.SetNotificationChanges();
                pen.GPenColor.RegisterOnPropertyChanged(OnPenPropertyChanged);
            }

            if (!isInitialized)
                initialPens.RegisterOnPropertyChanging(OnInitialPensChanging);
            initialPens.RegisterOnCollectionChanged(OnInitialPensCollectionChanged);
        }
#endif

        #region Subscribe changes

        private void OnInitialPensChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            SetChanging("InitialPens");
        }
        private void OnInitialPensCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Pena pena;
            // Changed notices are raised for every collection action; only Add hooks a pen.
            SetChanged("InitialPens");
            SetChanged("AllowColumnConfig");
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (e.NewItems.Count > 0)
                    {
                        // Only the first of the added items is hooked.
                        pena = e.NewItems[0] as Pena;
                        if (pena == null)
                            return;

                        if (!isInitialized)
                        {
                            pena.RegisterOnPropertyChanging(OnPenPropertyChanging);
                            pena.GPenColor.RegisterOnPropertyChanging(OnPenPropertyChanging);
                        }

                        pena.RegisterOnPropertyChanged(OnPenPropertyChanged);
                        pena.SetNotificationChanges();
                        pena.GPenColor.RegisterOnPropertyChanged(OnPenPropertyChanged);
                    }
                    break;
            }
        }

        private void OnPenPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            SetChanging("InitialPens");
        }
        private void OnPenPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Edits to these pen properties raise no InitialPens Changed notice, although
            // OnPenPropertyChanging still raises Changing for them.
            if (e.PropertyName == "OrderNumber" ||
                e.PropertyName == "SelectedBrushDesc" ||
                e.PropertyName == "ShowTagPicker" ||
                e.PropertyName == "ShowDynamic" ||
                e.PropertyName == "Min" ||
                e.PropertyName == "Max" ||
                e.PropertyName == "CursorValue")
            {
                return;
            }

            SetChanged("InitialPens");
        }
        #endregion

#if false // repeat of GTrendDefinitions.8.cs
        /// <summary>
        /// Compares position by position, so the same pens in another order count as different.
        /// </summary>
        public bool IsInitialPensEquals(PHIObservableCollectionWpf<Pena> penas)
        {
            if (InitialPens.Count != penas.Count)
                return false;

            for (int i = 0; i < penas.Count; i++)
            {
                if (InitialPens[i].CompareTo(penas[i]) != 0)
                    return false;
            }
            return true;
        }
        public void SetInitialPens(PHIObservableCollectionWpf<Pena> penas)
        {
            if (IsInitialPensEquals(penas))
                return;


            // SelectedIndex is read before the collection is replaced and written back afterwards.
            var cursor = SelectedIndex;

            if (!InUndoRedo)
                SetChanging("InitialPens");

            InitialPens.SetCollection(penas);

            // Each pen in the new collection is hooked the same way as in SetNotificationChanges.
            foreach (var pena in initialPens)
            {
                if (!isInitialized)
                {
                    pena.RegisterOnPropertyChanging(OnPenPropertyChanging);
                    pena.GPenColor.RegisterOnPropertyChanging(OnPenPropertyChanging);
                }

                pena.RegisterOnPropertyChanged(OnPenPropertyChanged);
                pena.SetNotificationChanges();
                pena.GPenColor.RegisterOnPropertyChanged(OnPenPropertyChanged);
            }

            SelectedIndex = cursor;
        }

        public void SetAdditionalPens(List<string> pens)
        {
            if (!InUndoRedo)
                SetChanging("AdditionalPens");
            AdditionalPens.Clear();
            foreach (var p in pens)
            {
                AdditionalPens.Add(p);
            }
            SetChanged("AdditionalPens");
            // Flipping twice leaves LimitAdditionalPens at its original value, so only the
            // setter's side effects remain.
            LimitAdditionalPens = !LimitAdditionalPens;
            LimitAdditionalPens = !LimitAdditionalPens;
        }

        public bool HasChanged(GTrendDefinitions def)
        {
            if (TrendGridIndex != def.TrendGridIndex ||
                PenAreaGridIndex != def.PenAreaGridIndex ||
                ToolbarGridIndex != def.ToolbarGridIndex ||
                TimestampAreaGridIndex != def.TimestampAreaGridIndex ||
                StartPaused != def.StartPaused ||
                StartCursor != def.StartCursor ||
                ShowPenArea != def.ShowPenArea ||
                ShowToolbar != def.ShowToolbar ||
                ShowTimestampArea != def.ShowTimestampArea ||
                ShowMultipleScales != def.ShowMultipleScales ||
                InitialDuration != def.InitialDuration ||
                TagInitialDate != def.TagInitialDate ||
                TagEndDate != def.TagEndDate ||
                LimitAdditionalPens != def.LimitAdditionalPens)
                return true;

            // Pens are compared by position only when both lists have the same length.
            if (InitialPens.Count != def.InitialPens.Count)
                return true;

            for (int i = 0; i < InitialPens.Count; i++)
            {
                if (InitialPens[i].HasChanged(def.InitialPens[i]))
                    return true;
            }

            // Checks only that each own additional pen occurs in def; pens found only in def do
            // not count as a change.
            foreach(var pen in AdditionalPens)
            {
                if (!def.AdditionalPens.Contains(pen))
                    return true;
            }

            return false;
        }
#endif
    }
}
