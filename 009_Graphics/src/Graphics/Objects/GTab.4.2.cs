using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Properties;
using System.Collections.Generic;
using ConfigSuite;
using ConfigSuite.Internationalization;
using Graphics.Objects.ScriptObjects;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Kernel.Logic;
using System.ComponentModel;
using Kernel.Engine;

namespace Graphics.Objects
{
    public partial class GTab : AbstractGObjectWithoutAction, ICloneable
    {		
		#region Properties

#if false // repeat of GTab.4.cs
        public void SetForeground(Brush newColor)
        {
            if (m_oTab == null)
                return;

            foreach (TabItem item in m_oTab.Items)
            {
                if (item.Header is TextBlock)
                    ((TextBlock)item.Header).Foreground = newColor;
            }
        }

        [Browsable(false)]
        public bool ResetingCache
        {
            get
            {
                return isNotifying;
            }
        }
#endif

		#endregion

		#region Function Methods


#if false // repeat of GTab.4.cs
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();
            
            //Obtenemos la configuración del flag IsEnable
            bool enable = cacheProp.IsEnable.Value;
        }

        public override void SetObjectInitValues()
        {
            // The flag stays set during the reset so that ResetingCache reports true while the
            // initial values are reapplied.
            isNotifying = true;
            base.SetObjectInitValues();

            // Selection is reset to the first tab before visibility is updated, so a start always
            // begins from index 0.
            m_oTab.SelectedIndex = 0;
            SetForeground(foregroundBrush.InitialValue);
            UpdateTabVisibility();
            isNotifying = false;
        }

        public override void Subscribe(IEngine engine, bool activate)
        {
            base.Subscribe(engine, activate);
            
            format.Subscribe(engine, activate);
        }
#endif

        private int FindTabByTag(string tag)
        {
            int z = 0;
            foreach (TabItem item in tabItems)
            {
                // The cast to string compares by string value, since the result type is string; a
                // non-string Tag throws InvalidCastException.
                if ((string)item.Tag == tag)
                    break;
                z++;
            }

            // If no tab has the tag, this returns the count, one past the last index, so callers
            // must check the range before indexing.
            return z;
        }

#if false // repeat of GTab.4.cs
        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildTabs();
            SetChanged("ColumnsFileds");
        }

        public override Size getDefaultSize()
        {
            return new Size(250, 250);
        }

        /// <summary>
        /// Devolvemos el Tipo de Interfaz a implementar
        /// </summary>
        public override System.Type getScriptWrapper()
        {
            return typeof(ITab);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new TabScriptObject(this);
        }

        public override void GetLogics(IList<ILogicalUnit> units)
        {
            base.GetLogics(units);
            format.GetLogics(units);
        }

        /// <summary>
        /// Creamos una copia de la instancia actual
        /// </summary>
        /// <returns>Nueva Instancia</returns>
        public override object Clone()
        {
            // Each property object is cloned so the copy does not share editable state with this
            // instance.
            var p = (GTab)base.Clone();

            p.TabConfig = TabConfig.Clone() as GTabConfig;
            p.Orientation = Orientation.Clone() as GPropCombo;
            p.HorizontalScroll = HorizontalScroll.Clone() as GPropBool;
            p.VerticalScroll = VerticalScroll.Clone() as GPropBool;

            p.Foreground = Foreground.Clone() as GPropBrush;
            p.Background = Background.Clone() as GPropBrush;
            p.BackgroundHeader = BackgroundHeader.Clone() as GPropBrush;
            p.CornerRadius = CornerRadius.Clone() as GCornerRadius;
            p.Spacing = Spacing.Clone() as GCornerRadius;

            p.Format = Format.Clone() as GFont;
            p.Cache = Cache.Clone() as GPropCache;
            return p;
        }
#endif

        private void RebuildTabs()
        {
            if (m_oTab != null)
            {
                // Any index above 0 places the strip on the left, and index 0 or no combo places
                // it on the top.
                if (orientationCombo != null && orientationCombo.SelectedIndex > 0)
                    m_oTab.TabStripPlacement = Dock.Left;
                else
                    m_oTab.TabStripPlacement = Dock.Top;
            }

            // In a subscribed non-runtime session the tabs already exist, so only the logic-driven
            // visibility and enabled state are re-evaluated and nothing is rebuilt.
            if (IsSubscribed && !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                foreach (GTabItem item in tabConfig.ColumnsFields)
                {
                    // IndexOf returns the first match, so a GTabItem listed twice always maps to
                    // its first position.
                    int index = tabConfig.ColumnsFields.IndexOf(item);

                    if (item.IsVisible.LogicalExpr != null)
                        setVisibility(index, item.IsVisible.ExpressionBool);

                    if (item.IsEnabled.LogicalExpr != null)
                        setIsEnabled(index, item.IsEnabled.ExpressionBool);
                }

                SetTabControlVisibility();
                return;
            }

            // A new collection is built each time and bound later through ItemsSource, so old
            // TabItems are dropped rather than changed in place.
            tabItems = new ObservableCollection<TabItem>();

            if (tabConfig != null && m_oTab != null)
            {
                // An empty configuration still shows one sample tab, so the control is never drawn
                // without tabs.
                if (tabConfig.ColumnsFields.Count == 0)
                {
                    AddTab(StringTable.GTab_SampleTabTitle, StringTable.GTab_SampleTabTitle, true, Visibility.Visible);
                }
                else
                {
                    foreach (GTabItem item in tabConfig.ColumnsFields)
                    {
                        bool isEnabled = true;
                        // Only a literal "true" or "false" expression is applied here; anything
                        // else, such as a logical expression, leaves the tab enabled until runtime
                        // evaluation.
                        if (item.IsEnabled != null && !string.IsNullOrEmpty(item.IsEnabled.Expression) && bool.TryParse(item.IsEnabled.Expression, out bool enabled))
                            isEnabled = enabled;

                        bool isVisible = true;
                        if (item.IsVisible != null && !string.IsNullOrEmpty(item.IsVisible.Expression) && bool.TryParse(item.IsVisible.Expression, out bool visible))
                            isVisible = visible;

                        AddTab(item.PHeader.Text, item.Path, isEnabled, isVisible ? Visibility.Visible : Visibility.Collapsed);
                    }
                }
            }

            // The first visible tab is selected, so a collapsed first tab is not left selected; if
            // every tab is collapsed, nothing is selected.
            TabItem selected = tabItems.FirstOrDefault(x => x.Visibility == Visibility.Visible);
            if (selected != null)
                selected.IsSelected = true;

            for (int i = 0; i < tabItems.Count; i++)
            {
                TabItem tab = tabItems[i];
                tab.Style = CreateTabStyle(false);

                // At runtime the header becomes a TextBlock so SetForeground can recolour it
                // later; in the designer the font is applied to the TabItem itself.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    TextBlock header = new TextBlock { Text = tab.Header.ToString(), Foreground = foregroundBrush.SelectedBrush };
                    format.Load(header);
                    tab.Header = header;
                }
                else
                {
                    tab.FontFamily = format.GetFontFamily();
                    format.Load(tab);
                }
            }

            if (m_oTab == null)
                return;

            double radius = cornerRadius.CornerRadius;
            // The top-left corner is kept square, so a radius of 4 gives corners (0, 4, 4, 4).
            m_oTab.TabCornerRadius = new System.Windows.CornerRadius(0, radius, radius, radius);
            m_oTab.ItemsSource = tabItems;
            m_oTab.Style = CreateTabStyle(true);
        }

        #endregion
    }
}
