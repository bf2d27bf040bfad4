/*
 * Releases a trend chart object's resources and moves its date range in response to tag events.
 * Dispose detaches this object's ProcessPropertyChanged and ProcessPropertyChanging handlers from
 * the property objects it holds, disposes or silences each one, clears the fields, then runs the
 * base Dispose and sets the disposed flag. ProcessEvent checks that same flag, so tag events that
 * arrive after disposal are ignored. A tag event whose Aux names the initial or end date passes
 * the tag's DateTime value to UpdateStartDate or UpdateEndDate.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Trend;
using Editors.PropertyObjects;
using Editors.Helpers;
using Editors.Editors;
using Kernel.Tag;
using Editors;
using Graphics.Objects.Value;
using Graphics.Types;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {

        protected override void Dispose(bool disposing)
        {

            // Repeated calls do nothing, because the flag is set only at the very end, after base
            // disposal has finished.
            if (disposed) return;

            // Owned property objects are touched only when disposing is true. When it is false,
            // only the base class disposal runs.
            if (disposing)
            {
                #region Defnicion de la grafica
                if (trendDefinitions != null)
                {
                    // Handlers are detached before the definition is disposed, and the field is
                    // nulled afterwards so any later null checks skip it.
                    trendDefinitions.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    trendDefinitions.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    trendDefinitions.UnregisterOnGetScreenTag(OnGetScreenTags);
                    trendDefinitions.Dispose();
                    trendDefinitions = null;
                }
                #endregion

                #region Mostrar curva X, Y y leyenda
                if (TrendShownSettings2 != null)
                {
                    TrendShownSettings2.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    TrendShownSettings2.UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    // The shown settings are not disposed here. Change notifications are switched
                    // off and the reference is dropped instead.
                    TrendShownSettings2.SetNotificationChanges(false);
                    TrendShownSettings2 = null;
                }
                #endregion

                #region Datos para el trend
                if (plotObject != null)
                {
                    // The plot data object receives the same disposing flag, so it follows the
                    // same managed and unmanaged split as this method.
                    plotObject.Dispose(disposing);
                    plotObject = null;
                }
                #endregion

                #region Fondo del grafico
                if (backgroundBrush != null)
                {
                    backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    // A brush's expression has its own handler registrations, so it is detached
                    // separately. The null check covers brushes that have no expression.
                    if (backgroundBrush.Expression != null)
                    {
                        backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        backgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }

                    backgroundBrush.Dispose();
                    backgroundBrush = null;
                }
                #endregion

                #region Color de fuente
                if (fontColorBrush != null)
                {
                    fontColorBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    fontColorBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    // This follows the same order as the background brush: detach from the brush,
                    // then from its expression, then dispose it.
                    if (fontColorBrush.Expression != null)
                    {
                        fontColorBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        fontColorBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }

                    fontColorBrush.Dispose();
                    fontColorBrush = null;
                }
                #endregion

                #region Color de leyenda y reticulas
                if (gridColorBrush != null)
                {
                    gridColorBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    gridColorBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    if (gridColorBrush.Expression != null)
                    {
                        gridColorBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        gridColorBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }

                    gridColorBrush.Dispose();
                    gridColorBrush = null;
                }
                #endregion

                #region Fondo interior del grafico
                if (plotAreaBrush != null)
                {
                    plotAreaBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    plotAreaBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    if (plotAreaBrush.Expression != null)
                    {
                        plotAreaBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        plotAreaBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    }

                    plotAreaBrush.Dispose();
                    plotAreaBrush = null;
                }
                #endregion

                #region Número de decimales
                if (DecimalPlaces != null)
                {
                    DecimalPlaces.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    DecimalPlaces.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    DecimalPlaces.Dispose();
                    DecimalPlaces = null;
                }
                #endregion

                #region Intervalo de actualización
                if (refreshTime != null)
                {
                    // The refresh interval also carries an accept-value handler. The casts give
                    // access to the AbstractPropertyContainer registration and Dispose methods.
                    refreshTime.UnregisterAcceptValueIntEvent(OnRefreshTimeAccepted);
                    ((Editors.AbstractPropertyContainer)refreshTime).UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    ((Editors.AbstractPropertyContainer)refreshTime).UnregisterOnPropertyChanging(ProcessPropertyChanging);

                    ((Editors.AbstractPropertyContainer)refreshTime).Dispose();
                    refreshTime = null;
                }
                #endregion

            }

            // Base disposal runs on both paths, and it runs before the flag is set.
            base.Dispose(disposing);
            disposed = true;
        }

        public void ProcessEvent(IEvent ev )
        {
            if (disposed) return;

            // Events whose Info is not an ITagProperty are ignored.
            var tag = ev.Info as ITagProperty;
            if (tag != null)
            {
                // Aux selects which end of the range moves, and any other Aux value does nothing.
                // For example, Aux "TagEndDate" passes the tag's ValueDateTime to UpdateEndDate.
                if (ev.Aux == "TagInitialDate")
                {
                    UpdateStartDate(tag.ValueDateTime);
                }
                else if (ev.Aux == "TagEndDate")
                {
                    UpdateEndDate(tag.ValueDateTime);
                }
            }
        }
    }
}
