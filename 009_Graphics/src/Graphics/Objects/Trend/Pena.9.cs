using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using WPFHelpers.Converters;
using Kernel;
using Kernel.AppClient;
using Kernel.Engine;
using Kernel.History;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Newtonsoft.Json;
using ScottPlot;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// L'oggetto pena per la visualizzazione dei trend in real-time
    /// </summary>
    public partial class Pena : IPena, INotifyPropertyChanged, INotifyPropertyChanging, ICloneable, IComparable, IDisposable, IEventHandler
    {
        #region methods

        /// <summary>
        /// Permette di inizializzare la sottoscrizione all'evento 'VALUE UPDATE'
        /// </summary>
        /// <param name="tag">Tag a cui è sottoscritto l'evento</param>
        /// <param name="engine">engine</param>
        private void SubscribeToTag(ITagProperty tag, IEngine engine)
        {
            //Sottoscisione all'evento di value update
            if (tag != null && engine != null)
            {
                // The event object is created once and reused. Subscribing again only repoints
                // Info at the new tag.
                if (tagEvent == null)
                    tagEvent = engine.CreateEvent(EngEventType.Tag, TagEventType.Asynchronous);
                tagEvent.Info = tag;
                tagEvent.Handler = this;
                tagEvent.Id = 2;
                tag.Subscribe(tagEvent, true, false);
                // From here on, ProcessEvent accepts updates. Before this flag is set, every event
                // is ignored.
                isSubscribed = true;

                //aggiungo alla source il primo valore
                if (Source != null)
                    Source.Collection.Add(new DatePoint { Value = tag.ValueReal, Timestamp = DateTime.Now });
            }
        }

        private static string GetLastSegment(object o)
        {
            // Returns the text after the last '/', so "a/b/c" gives "c". The argument must be a
            // string, or the cast throws.
            if (((string)o).Contains('/'))
                return ((string)o).Split('/').Last();
            else
                return (string)o;
        }

        /// <summary>
        /// Gets retrieve points that differ from last update on pause of trend
        /// </summary>
        public List<ITimedDataPoint> ReceivedPointsOnPaused
        {
            get
            {
                return pendingDataPoints;
            }
        }

        /// <summary>
        /// Permette di processare l'evento 'VALUE UPDATE'
        /// </summary>
        /// <param name="ev">Evento</param>
        public void ProcessEvent(IEvent ev)
        {
            if (!isSubscribed || isDisposed)
                return;

            ITagProperty tagProp = ev.Info as ITagProperty;
            if (tagProp == null)
                return;

            var now = DateTime.Now;

            // Order matters here. The ScottPlot series takes the point if it exists. Otherwise the
            // point is buffered while there is no viewport or the chart is paused. Only after that
            // does it go to the live series.
            if (plotValue != null)
            {
                plotValue.AddRealPoint(now.ToOADate(), tagProp.ValueReal);
            }
            else if (viewport == null || viewport.IsPaused)
            {
                if (pendingDataPoints == null)
                    pendingDataPoints = new List<ITimedDataPoint>();
                var v = pendingDataPoints;
                bool lockTaken = false;
                try
                {
                    // The buffer list itself is the lock object, so any code that drains
                    // ReceivedPointsOnPaused must lock the same instance.
                    Monitor.Enter(v, ref lockTaken);

                    pendingDataPoints.Add(new DatePoint { Value = tagProp.ValueReal, Timestamp = DateTime.Now });
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(v);
                }
            }
            else if (dataPoints != null)
            {
                dataPoints.Add(new DatePoint { Value = tagProp.ValueReal, Timestamp = now });
            }

            // The displayed value is refreshed whichever branch took the point. REAL tags are
            // reformatted to NumberOfDecimals using the current culture.
            TagValue = tagProp.ValueString;
            if (tagProp.Type == EnumTagType.Float)
            {
                ExponentialToDoubleConverter ex = new ExponentialToDoubleConverter();
                TagValue = ex.Convert(TagValue, tagProp.GetType(), NumberOfDecimals, System.Globalization.CultureInfo.CurrentCulture).ToString();

            }
        }

        /// <summary>
        /// Permette di prelevare i dati dell'istorico e di aggiungerlo alla trendbase
        /// </summary>
        /// <param name="start">Data di inizio</param>
        /// <param name="end">Data fine</param>
        /// <param name="interval">Intervallo di validità del dato restituito</param>
        /// <param name="dispatcher">Dispatcher dell'oggetto il quale stà effettuando la richiesta</param>
        public void GetHistory(DateTime start, DateTime end, long interval, Dispatcher dispatcher)
        {
            if (isDisposed)
                return;

            // SPC pens never load historian data.
            if (IsSpc)
                return;

            HistoryItem[] vet = null;

            // This call is synchronous, and the historian client is closed after every request.
            vet = HistoryClientHelper.getTagHistory(this.Tag, start, end, interval, 0.0);
            
            HistoryClientHelper.Close();

            AddHistory(vet, interval, dispatcher);

        }

        /// <summary>
        /// Metodo eseguito al termine della History per aggiungere i dati alla penna
        /// </summary>
        /// <param name="vet">vettore di dati rappresentanti i dati mancanti</param>
        /// <param name="interval">Intervallo di tempo di ogni singolo dato</param>
        /// <param name="dispatcher">Dispatcher del thread</param>
        public void AddHistory(HistoryItem[] vet, long interval, Dispatcher dispatcher)
        {
            if (isDisposed)
                return;

            if (IsSpc)
                return;

            if (vet != null)
            {
                List<ITimedDataPoint> tocAdd = new List<ITimedDataPoint>();
                for (int i = 0; i < vet.Length; i++)
                {
                    HistoryItem item = vet[i];
                    double valueDbl;
                    if (double.TryParse(item.Value, out valueDbl))
                    {
                        // A history item is dropped if any existing point lies within the interval
                        // of its timestamp, so history only fills gaps in the live series. Values
                        // that do not parse as double are skipped silently.
                        if (!Source.Collection.Any(a => CheckTokenAlive(a.Timestamp, item.Timestamp, interval)))
                            tocAdd.Add(new DatePoint { Value = valueDbl, Timestamp = item.Timestamp });
                    }
                }

                if (tocAdd.Count > 0)
                    Source.AddHistory(tocAdd);

                // Runs whenever a history array was received, even if no point was added.
                Source.UpdateFirstVirtualPoint(dispatcher);
            }

        }

        #region new code new

        public void SetPoints(List<ITimedDataPoint> points, long interval, Dispatcher dispatcher)
        {
            foreach (var item in points)
            {
                if (!Source.Collection.Any(a => CheckTokenAlive(a.Timestamp, item.Timestamp, interval)))
                {
                    Source.Collection.Add(item);
                    // The first virtual point is recalculated after every single point that is
                    // added, not once per batch.
                    Source.UpdateFirstVirtualPoint(dispatcher);
                }
            }
        }

        #endregion

        /// <summary>
        /// Permette di controllare la validità del dato prelevato
        /// </summary>
        /// <param name="created">Datetime del dato prelevato</param>
        /// <param name="timeToCompare">Datetime corrente o dato precedente</param>
        /// <param name="interval">Lasso di tempo utilizzato come riferimento per stabilire se il dato è valido</param>
        /// <returns>Esito della validazione</returns>
        public bool CheckTokenAlive(DateTime created, DateTime timeToCompare, long interval)
        {
            TimeSpan tsDiff;
            // The two branches take the absolute difference, so tsDiff is never negative. Only
            // that magnitude is compared with the interval.
            if (DateTime.Compare(created, timeToCompare) > 0)
                tsDiff = created - timeToCompare;
            else
                tsDiff = timeToCompare - created;

            // True when the whole milliseconds between the two times are within the interval. For
            // example, a gap of 1500.7 ms floors to 1500, which passes for an interval of 1500 but
            // not for 1499.
            if (tsDiff.TotalMilliseconds > -1)
                if (Math.Floor(tsDiff.TotalMilliseconds) <= interval)
                    return true;
                else
                    return false;
            else if (tsDiff.TotalMilliseconds < 0)
                return true;

            return false;
        }

        #endregion

        #region interface IData

        public bool HasError { get { return hasError; } }

        /// <summary>
        /// Valida i dai dell'oggetto
        /// </summary>
        /// <param name="errors">Errori riscontrati in fase di validazione</param>
        /// <param name="propertyName">Path sulla quale si è verificato l'errore</param>
        /// <param name="objectName">Nome dell'oggetto sul quale si è verificato l'errore</param>
        /// <param name="fileName">Nome del file sul quale si è verificato l'errore</param>
        /// <returns></returns>
        public bool Validate(ref List<MessageData> errors, Dictionary<string, string> screenTagsDic, string propertyName = "", string objectName = "", string fileName = "")
        {
            // A pen with no tag name counts as valid.
            if (string.IsNullOrEmpty(this.tagName))
            {
                hasError = false;
            }
            else
            {
                GeneralTagEnumerator generalTagEnumerator = null;
                ScreenTagEnumerator screenTagEnumerator = null;

                string tagName = this.tagName;
                object tag = null;

                // Tag references are normalised to the '@' form before lookup.
                if (!tagName.StartsWith('@'.ToString()))
                    tagName = "@" + tagName;

                generalTagEnumerator = new GeneralTagEnumerator(tagName, screenTagsDic);
                if (generalTagEnumerator.MoveNext())
                {
                    // The second enumerator has no screen dictionary and resolves the reference
                    // found by the first.
                    using (GeneralTagEnumerator simulationTagEnumerator = new GeneralTagEnumerator(tagName, null))
                        tag = simulationTagEnumerator.FindTag(generalTagEnumerator.Current);
                }

                bool isRadioButtonTag = false;

                //se il tag non è di un oggetto della form, verifico se ho definito un radiobutton
                if (tag == null)
                {
                    // The fallback tries the screen form: '@' is removed and '#' is added, so
                    // "@Sel" becomes "#Sel".
                    string radioButtonName = tagName;
                    if (radioButtonName.StartsWith('@'.ToString()))
                        radioButtonName = radioButtonName.Substring(1);
                    if (!radioButtonName.StartsWith('#'.ToString()))
                        radioButtonName = '#' + radioButtonName;

                    screenTagEnumerator = new ScreenTagEnumerator(radioButtonName);
                    if (screenTagEnumerator.MoveNext() && screenTagEnumerator.Current.IsValid(screenTagsDic))
                    {
                        if (radioButtonName.StartsWith('#'.ToString()))
                            radioButtonName = radioButtonName.Substring(1);

                        tag = ScreenTagEnumerator.GetMember(radioButtonName, screenTagsDic);
                        // A name that is present in the screen dictionary but has no member is
                        // accepted as a radio button.
                        if (tag == null && screenTagsDic.ContainsKey(radioButtonName))
                            isRadioButtonTag = true;
                    }
                }

                if (tag != null || isRadioButtonTag)
                    hasError = false;
                else
                {
                    // Both lookups report their error code, so one bad reference can add two
                    // messages.
                    if (generalTagEnumerator != null && generalTagEnumerator.Current != null)
                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", generalTagEnumerator.Current.ErrorCode.Key, generalTagEnumerator.Current.ErrorCode.Value), objectName, propertyName), fileName));
                    if (screenTagEnumerator != null && screenTagEnumerator.Current != null)
                        errors.Add(new MessageData(string.Format(StringTable.GeneralValidation_Error, string.Format("{0} - {1}", screenTagEnumerator.Current.ErrorCode.Key, screenTagEnumerator.Current.ErrorCode.Value), objectName, propertyName), fileName));
                    hasError = true;
                }

                // Both enumerators are released here whichever path was taken.
                if (generalTagEnumerator != null)
                {
                    generalTagEnumerator.Dispose();
                    generalTagEnumerator = null;
                }
                if (screenTagEnumerator != null)
                {
                    screenTagEnumerator.Dispose();
                    screenTagEnumerator = null;
                }
            }

            return !hasError;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
