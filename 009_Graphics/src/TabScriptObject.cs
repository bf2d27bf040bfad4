/// <summary>
/// Exposes a tab control to scripts, casting the stored object back to GTab for each call. The
/// FontColor getter and setter run through the tab component's Dispatcher.Invoke, so the brush is
/// read and changed on the control's own thread. The visibility and enabled setters ignore
/// out-of-range indexes, apply the change to the tab, and then write a "1" or "0" into any
/// configured expression.
/// </summary>
internal class TabScriptObject : Graphics.Objects.ScriptObjects.ScriptAbstracGObject, Graphics.Objects.ScriptObjects.ITab, Graphics.Objects.ScriptObjects.IAbstractGObject
{
    private object tabObject;

    public TabScriptObject(Graphics.Objects.GTab tab)
        : base(tab)
    {
        tabObject = tab;
    }
    public string FontColor
    {
        get
        {
            try
            {
                var converter = new System.Windows.Media.BrushConverter();
                // Reads Foreground on the UI thread and formats it as "#AARRGGBB"; any failure on
                // the way makes the getter return "".
                string result = converter.ConvertToString(((Graphics.Objects.GTab)tabObject).Component.Dispatcher.Invoke(() => ((Graphics.Objects.GTab)tabObject).m_oTab.Foreground));
                // Drops the alpha byte so scripts see "#RRGGBB"; for example "#FF112233" becomes
                // "#112233".
                if (result.Length > 3) result = "#" + result.Substring(3);
                return result;
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        set
        {
            // Packs the requested colour into a ForegroundUpdate so its ApplyForeground can run on
            // the dispatcher thread.
            var foregroundUpdate = new ForegroundUpdate();
            foregroundUpdate.foregroundBrush = value;
            foregroundUpdate.owner = this;
            ((Graphics.Objects.GTab)tabObject).Component.Dispatcher.Invoke(foregroundUpdate.ApplyForeground);
        }
    }
    public void SetVisibility(int tabIndex, bool visible)
    {
        // An index equal to or above the item count is ignored.
        if (((Graphics.Objects.GTab)tabObject).TabConfig.ColumnsFields.Count <= tabIndex)
            return;
        ((Graphics.Objects.GTab)tabObject).setVisibility(tabIndex, visible);
        ((Graphics.Objects.GTab)tabObject).SetTabControlVisibility();
        Graphics.Objects.GTabItem tabConfig = ((Graphics.Objects.GTab)tabObject).TabConfig.ColumnsFields[tabIndex];
        // If the item has a logical expression, it is replaced with a constant so the script's
        // choice replaces it.
        if (tabConfig.IsVisible.LogicalExpr != null)
            tabConfig.IsVisible.Expression = visible ? "1" : "0";
    }
    public void SetIsEnabled(int tabIndex, bool enable)
    {
        if (((Graphics.Objects.GTab)tabObject).TabConfig.ColumnsFields.Count <= tabIndex)
            return;
        ((Graphics.Objects.GTab)tabObject).setIsEnabled(tabIndex, enable);
        Graphics.Objects.GTabItem tabConfig = ((Graphics.Objects.GTab)tabObject).TabConfig.ColumnsFields[tabIndex];
        if (tabConfig.IsEnabled.LogicalExpr != null)
            tabConfig.IsEnabled.Expression = enable ? "1" : "0";
    }
    public void ChangeSelectedIndex(int indx)
    {
        ((Graphics.Objects.GTab)tabObject).ChangeSelectedIndex(indx);
    }
    public bool IsTabVisible(int tabIndex)
    {
        return ((Graphics.Objects.GTab)tabObject).IsTabItemVisible(tabIndex);
    }
    private sealed class ForegroundUpdate
    {
        public string foregroundBrush;
        public TabScriptObject owner;
        internal void ApplyForeground()
        {
            try
            {
                System.Windows.Media.BrushConverter converter = new System.Windows.Media.BrushConverter();
                // An unparsable colour string throws here and is swallowed, so SetForeground is
                // not called.
                System.Windows.Media.Brush fontColor = converter.ConvertFromString(foregroundBrush) as System.Windows.Media.SolidColorBrush;
                ((Graphics.Objects.GTab)owner.tabObject).SetForeground(fontColor);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
