using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
    /// <summary>
    /// Clase que maneja los tabs
    /// </summary>
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {

        #region Propiedades

        #region Propiedades

        /// <summary>
        /// Sets the color of the foreground.
        /// </summary>
        /// <param name="newColor">The new color.</param>
        public void SetForeground(Brush newColor)
        {
            // Before the tab control exists there is nothing to colour.
            if (m_oTab == null) return;

            // Only TextBlock headers take the colour; other header types keep their own.
            foreach (TabItem tabItem in m_oTab.Items)
                if (tabItem.Header is TextBlock)
                    ((TextBlock)tabItem.Header).Foreground = newColor;
        }

        /// <summary>
        /// Property returns True when it's resetting Cache 
        /// Use this Property to adapt automatic cached values
        /// </summary>
        [System.ComponentModel.Browsable (false)]
        public bool ResetingCache
        {
            get
            {
                return isResetting;
            }
        }

        #endregion
        #endregion

        #region Metodos

        /// <summary>
        /// Inicializa las funciones de la cache y evalua las que ya estan en la cache.
        /// </summary>
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            // The value is discarded; the read stays only for what the IsEnable getter does when
            // evaluated after the base initialisation.
            _ = cache.IsEnable.Value;
        }

        /// <summary>
        /// Pausa todas las funciones de la cache.
        /// </summary>
        public override void PauseCacheFunctions()
        {
            base.PauseCacheFunctions();

            if (m_oTab == null) return;

            // Only tabs whose content is a ScrollViewer hosting a GTabRuntimeView with a GDocument
            // are paused; other tabs are skipped.
            foreach (TabItem oItem in m_oTab.Items)
            {
                ScrollViewer oScroll = oItem.Content as ScrollViewer;
                if (oScroll != null)
                {
                    var oRuntime = oScroll.Content as GTabRuntimeView;
                    if (oRuntime != null)
                    {
                        GDocument document = oRuntime.Document;
                        if (document != null)
                            document.PauseCacheFunctions();
                    }
                }
            }
        }

        /// <summary>
        /// Setea los valores iniciales del objeto
        /// </summary>
        public override void SetObjectInitValues()
        {
            // ResetingCache reports true until the final line, so cached values can adapt while
            // the reset runs. If a step throws, the flag stays true.
            isResetting = true;

            base.SetObjectInitValues();

            m_oTab.SelectedIndex = 0;

            // The initial brush is applied after the base reset so it is not overwritten by it.
            SetForeground(foregroundBrush.InitialValue);

            UpdateTabItems();

            isResetting = false;
        }

        /// <summary>
        /// Se subscribe a las notificaciones de la capa window y los eventos de objeto
        /// </summary>
        /// <param name="e">Motor para el que se genera el evento</param>
        /// <param name="activate">Si la unidad debe activar los pertinentes handlers de los eventos</param>
        public override void Subscribe (Kernel.Engine.IEngine e, bool activate)
        {
            base.Subscribe (e, activate);
            
            format.Subscribe (e, activate);
        }

        /// <summary>
        /// Devuelve la posicion del tab con el tag indicado.
        /// </summary>
        /// <param name="tag">Tag del tab buscado</param>
        /// <returns>Indice del tab, o el numero de tabs si no se encuentra</returns>
        private int FindTabIndex (string tag)
        {
            int i = 0;

            // Returns the position of the first tab whose tag matches, or the tab count when none
            // does. With three tabs and no match, the result is 3, so callers must range-check it.
            foreach (var tabItem in tabItems)
            {
                // The cast throws if a Tag is not a string. A null Tag matches a null tag.
                if ((string) tabItem.Tag == tag)
                    break;

                i++;
            }

            return i;
        }

        /// <summary>
        /// Se ejecuta cuando cambia la coleccion de tabs.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTabsChanged (object sender, NotifyCollectionChangedEventArgs e)
        {
            // Tabs are rebuilt before the change is raised, so listeners see the new tabs.
            RebuildTabs ();
            SetChanged ("ColumnsFileds");
        }
        #endregion

        #region Miembros de ICloneable

        #region Properties

        /// <summary>
        /// Obtiene el tamaño por defecto del objeto.
        /// </summary>
        /// <returns></returns>
        public override Size getDefaultSize()
        {
            // Size is in WPF device-independent units.
            return new System.Windows.Size (250, 250);
        }

        /// <summary>
        /// Obtiene el wrapper del objeto.
        /// </summary>
        /// <returns>Return Type of the ScriptWrapper</returns>
        public override Type getScriptWrapper()
        {
            return typeof(Graphics.Objects.ScriptObjects.ITab);
        }

        /// <summary>
        /// Obtiene el objeto wrapper para los scripts.
        /// </summary>
        /// <returns></returns>
        public override Graphics.Objects.ScriptObjects.IAbstractGObject getScriptWrapperObject()
        {
            return new App.TabScripting.TabScriptObject(this);
        }

        /// <summary>
        /// Obtiene las logicas asociadas a las propiedades que posee el objeto.
        /// </summary>
        public override void GetLogics(IList<Kernel.Logic.ILogicalUnit> units)
        {
            base.GetLogics(units);
            
            format.GetLogics(units);
        }

        #endregion

        #region Metodos

        /// <summary>
        /// Retorna un clon de la instancia de esta clase.
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            GTab ret = ((GTab)base.Clone());

            ret.TabConfig = this.TabConfig.Clone() as GTabConfig;
            ret.Orientation = this.Orientation.Clone() as GPropCombo;
            ret.HorizontalScroll = this.HorizontalScroll.Clone() as GPropBool;
            ret.VerticalScroll = this.VerticalScroll.Clone() as GPropBool;
            ret.Foreground = this.Foreground.Clone() as GPropBrush;
            ret.Background = this.Background.Clone() as GPropBrush;
            ret.BackgroundHeader = this.BackgroundHeader.Clone() as GPropBrush;
            ret.CornerRadius = this.CornerRadius.Clone() as GCornerRadius;
            ret.Spacing = this.Spacing.Clone() as GCornerRadius;
            ret.Format = this.Format.Clone() as GFont;
            ret.Cache = this.Cache.Clone() as GPropCache;

            return ret;
        }

        #endregion

        #endregion

    }
}
