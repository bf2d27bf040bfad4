using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel.Messages;
using RecipeEditor.Mementos;
using RecipeEditor.Objects.Properties;

namespace RecipeEditor
{
    public partial class RecipeView
    {
        // The pieces read the fields of RecipeView.cs under these names.
        private ref RecipeUndoRedoHistory<ArrayList> lyR5vL5MXRl => ref history;
        private ref ArrayList hWU5v2oPDum => ref referencedElements;
        private ref RecipeDocument sIZ5v9CKUHJ => ref settings;
        private ref RecipeDocProperty hGb5vKjrFKP => ref _docProps;
        private ref PropertyChangedEventHandler PmW5vffDfll => ref PropertyChangedEventHandler;
        private ref RcpItem xZU5vRuPU9r => ref lastSelectedRecipeItem;
        private ref RcpItem Wwo5v66wGRj => ref lastSelectedRecipeItemCell;
        private ref EditorReference j0Y5vrSD7W8 => ref editorRefIC;
        private ref SelectSmartPropertiesHandler hmG5vlI1YLE => ref SelectSmartPropertiesEvent;
        private static ref HighlightSmartItem NxR5vX6dHO6 => ref HighlightSmartItemToColor;
        private static ref SelectSmartItem VCb5vBC9tJK => ref SelectSmartItemEvent;

        // The fields no piece declares: the handlers of Selected and Saved, the disposed flag, two
        // references Dispose lets go.
        private MouseButtonEventHandler Wdu5vTQdG88;
        private EventHandler nco5vvpvdHs;
        private bool QMX5vhwdFJU;
        private object zc05vi3OjiR;
        private object N755vx9jF11;

        // The handlers and methods the pieces call under these names (HookControlEvents, the
        // undo steps, the import).
        private void nhb5vJay0eg(object sender) => AddRemoveNewTag(sender);
        private void kcB5vQ19Pet(object sender, SelectionChangedEventArgs e) => cBoxSaveMode_SelectionChanged(sender, e);
        private void pmj5B4RSsbM(object sender, RoutedEventArgs e) => rv_SmartConfigUpdate(sender, e);
        private void hkw5vtFfZqB(object sender, RoutedEventArgs e) => rtbSmartEditor_SelectionChanged(sender, e);
        private void ONK5vN2aD1C(object sender, KeyEventArgs e) => SmartEditor_KeyDown(sender, e);
        private void O9g5vwH0p9E(object sender, MouseButtonEventArgs e) => rtbSmartEditor_MouseDoubleClick(sender, e);
        private void hd55vUHr2Uw(object sender, RoutedEventArgs e) => UpdateAnchors(sender, e);
        private void fIQ5BiHFQsb(object sender, RoutedEventArgs e) => rtbSmartEditor_MouseDoubleClick(sender, e);
        private void n6g5Bxw4KNN(object sender, RoutedEventArgs e) => SmartEditor_MouseMenuItemClick(sender, e);
        private void cFF5BMXow3V() => SaveSmart();
        private void Q9M5Bseyf0o() => SaveItemsRec();
        private void TPF5ByP1ini(DataGridCell cell, int row) => ValidateTagName(cell, row);
        private void fL15BC2mhlt(RecipeMemento memento) => PushStackEvent(memento);

        /// <summary>
        /// The scrolling of the smart editor's text stays in the editor: the view around it is a
        /// ScrollViewer too.
        /// </summary>
        private void ECu5vax7TLP(object sender, ScrollChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
