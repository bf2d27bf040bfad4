using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Dialogs;
using ConfigSuite.Internationalization;

namespace Graphics.Objects;

public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
{
#if false // repeat of MultiTagViewer.48.cs
    private void BuildContextMenu()
    {
        try
        {
            // One path per configured column, in the same order as ColumnsFields.
            string[] fields = new string[config.ColumnsFields.Count];
            int fieldsCount = 0;
            foreach (MultiTagViewerItem colVar in config.ColumnsFields)
            {
                fields[fieldsCount] = colVar.Path;
                fieldsCount++;
            }

            // on ne récupère que les champs valides
            string[] hexfields = ViewerTagManager.GetMTVColumnsFields(ResolveDataSource(config.DataSource), fields);

            List<MultiTagViewerItem> invalidItems = new();
            // Iterate over a copy and collect invalid items first, then remove them in a second
            // loop, so the collection is not modified while it is being enumerated.
            foreach (MultiTagViewerItem c in Config.ColumnsFields.ToList())
            {

                if (hexfields.Contains(c.Path))
                    continue;

                invalidItems.Add(c);
            }

            foreach (MultiTagViewerItem c in invalidItems)
            {
                // si un ou plusieurs path invalides, on les affiche dans les logs
                Config.ColumnsFields.Remove(c);
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Erreur, Kernel.Messages.RuntimeSource.Graphics,
                    string.Format(StringTable.MTV_TagException_InvalidMember, Config.DataSource, c.InternalPath));
            }

            // Columns are rebuilt only after invalid items are pruned, so the grid never shows a
            // column the data source rejected.
            dataGrid.Columns.Clear();
            LoadColumnItems();
            BuildColumnStyles();
            countApplied = true;

            // When rows is null, only the columns are rebuilt and no tags are subscribed.
            if (rows is not null)
            {
                lock (rows)
                {
                    // The row count is read once inside the lock.
                    int count = rows.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // Each tag is keyed by its column index after pruning and by the row
                        // number offset by StartIndex; for example, row i = 2 with StartIndex = 10
                        // subscribes as row 12.
                        MultiTagViewerRow view = rows[i];
                        view.subscribe(_engine, true);
                        view.Reset();
                        // abonnement aux tags
                        while (view.MoveNext())
                            SubscribeTag(_engine, true, view.Current.Value.MultiTagItem, this, config.ColumnsFields.IndexOf(view.Current.Value.MultiTagItem).ToString(), i + Config.StartIndex);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            CustomMessageBox.Show(string.Format(StringTable.MTV_FillError, Name.Text), StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            // On failure, return before touching the context menu, so the menu is left as it was.
            return;
        }

        ContextMenu ctxMenu = dataGrid.ContextMenu;
        MenuItem menuItem;

        // The menu is changed only when dynamicVector is set.
        if (dynamicVector is null)
            return;

        // Supprimer les deux derniers MenuItems
        ctxMenu.Items.RemoveAt(ctxMenu.Items.Count - 1);
        ctxMenu.Items.RemoveAt(ctxMenu.Items.Count - 1);

        // Créer le nouveau MenuItem
        menuItem = new()
        {
            Header = "Add Tag",
            Name = "add"
        };
        menuItem.Click += OnRemoveClick;
        ctxMenu.Items.Add(menuItem);

        // Créer le nouveau MenuItem
        menuItem = new()
        {
            Header = "Remove Tag",
            Name = "remove"
        };
        menuItem.Click += OnRemoveTagClick;
        ctxMenu.Items.Add(menuItem);
    }

    private void ApplyGifBackground()
    {
        background.CreateGifBackground(dataGrid);
    }
#endif

    private void UpdateDisplay()
    {
        LoadItemsAsync();
    }

    private void ApplyGifBackgroundRepeatedly()
    {
        background.CreateGifBackground(dataGrid);
    }

    private void ApplyGifBackgroundAgain()
    {
        background.CreateGifBackground(dataGrid);
    }

    private void UpdateDisplayRepeatedly()
    {
        LoadItemsAsync();
    }

    private void UpdateDisplayUntilStable()
    {
        LoadItemsAsync();
    }

#if false // repeat of MultiTagViewer.48.cs
    private bool MatchesSelectedIndex(MultiTagViewerRow e)
    {
        // This throws if the expression is not convertible to an integer.
        return e.Index == Convert.ToInt32(selectedArrayIndex.Expression);
    }

    private void ReloadRows()
    {
        ResetView();
    }
#endif

    private void ResetGrid()
    {
        dataGrid.Columns.Clear();
        // This detaches the menu and the data as well as the columns.
        dataGrid.ContextMenu = null;
        dataGrid.ItemsSource = null;
    }

#if false // repeat of MultiTagViewer.48.cs
    private void DisposeAdorner()
    {
        try
        {
            if (adornedControl is not null)
            {
                adornedControl.AdornerContent = null;
                adornedControl.Content = null;
                adornedControl.Dispose();
                adornedControl = null;
            }
        }
        catch
        {
            // If cleanup failed partway, the field may still be set, so disposal is tried once
            // more.
            Graphics.Objects.Adorners.AdornedControl ac = adornedControl;
            if (ac is not null)
            {
                ac.Dispose();
            }
        }
    }
#endif
}
