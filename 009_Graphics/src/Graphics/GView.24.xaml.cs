/*
 * Brackets property edits on the selected items into compound undo steps, both on the view's
 * undo/redo history and, when more than one item is selected, on the shared common properties.
 * Begin opens the history's compound step first and the common one second, and End closes them in
 * reverse order. While an edit is open, CanCleanTempMemento stays false. Other members refresh
 * MultiTagViewer previews after tag changes, reload containers on a language update and dispose
 * the view.
 */
using Graphics.Objects;
using Editors;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Graphics;

public partial class GView : Grid, IView
{
    #region Private Methods

    private void GViewSelectedItems_EndPropertiesChangedEvent()
    {
        if (m_oUndoRedoHistory == null) return;

        // The common-properties step is closed before the history's, so the two steps stay nested.
        if (m_oCommonProperties != null && m_oCommonProperties.IsCompoundindDo && m_oCommonProperties.SelectedItems?.Count > 1)
            m_oCommonProperties.EndCompoundDo();

        m_oUndoRedoHistory.CanCleanTempMemento = true;
        if (m_oUndoRedoHistory.IsCompoundindDo)
            m_oUndoRedoHistory.EndCompoundDo();
    }

    private void GViewSelectedItems_BeginPropertiesChangedEvent1(bool canStopCompoundDo)
    {
        if (m_oUndoRedoHistory == null) return;

        m_oUndoRedoHistory.BeginCompoundDo();

        if (m_oCommonProperties != null && m_oCommonProperties.SelectedItems?.Count > 1)
            m_oCommonProperties.BeginCompoundDo();

        // Cleaning is blocked until the matching End handler sets this back to true.
        m_oUndoRedoHistory.CanCleanTempMemento = false;
    }

    private void GViewSelectedItems_EndPropertiesChangedEvent1(bool canStopCompoundDo)
    {
        if (m_oUndoRedoHistory == null) return;

        if (m_oCommonProperties != null && m_oCommonProperties.IsCompoundindDo && m_oCommonProperties.SelectedItems?.Count > 1)
            m_oCommonProperties.EndCompoundDo();

        m_oUndoRedoHistory.CanCleanTempMemento = true;
        if (m_oUndoRedoHistory.IsCompoundindDo)
            m_oUndoRedoHistory.EndCompoundDo();
    }
    #endregion

    #region Public Methods

    public void UpdateMTVTag(List<string> dimChanged)
    {
        foreach (var grObj in _document.Items)
            if (grObj is MultiTagViewer mt)
            {
                foreach (var tag in dimChanged)
                {
                    var dataSource = mt.Config.DataSource;
                    if (string.IsNullOrEmpty(dataSource)) continue;
                    // Every '@' is stripped and one is prefixed, so "@@Tank" becomes "@Tank"; only
                    // the first tag found is compared.
                    var xx = new GeneralTagEnumerator("@" + dataSource.Replace('@'.ToString(), ""), _document.ScreenTags.Dic);
                    if (!xx.MoveNext() || xx.Current.MainTag != tag) continue;
                    mt.ClearPreview();
                    mt.RefreshPreview();
                }
                // This runs for every MultiTagViewer, even when its DataSource is empty or no tag
                // matched.
                mt.Config.UpdateFromDataSource();
            }
    }

    public void ClearLastReference()
    {
        lastReference = null;
    }

    #endregion Public Methods

    #region Methods

    private void LanguageHelper_UpdateGraphicsOpenedEvent()
    {
        if (_document == null) return;

        // Does nothing until a document has been loaded.
        _document.LoadAllContainers(false);
    }
    #endregion

    #region Properties
    public bool IsPastingByKeyBoard
    {
        get => isPastingByKeyboard;
        set
        {
            isPastingByKeyboard = value;
        }
    }
    #endregion

    #region Destructors

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
