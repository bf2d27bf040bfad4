/*
 * Filters an ICollectionView by a TextBox's text: the filter keeps ImagesItem entries whose Title
 * starts with that text, ignoring case, and keeps everything while the text is empty. The captured
 * FILTVAL is shared between the filter and the TextChanged handler, which updates it and then
 * calls Refresh so the filter reruns.
 */
using System;
using System.Windows.Controls;
using WPFHelpers.Controls.Images;
using System.ComponentModel;

namespace App.Search
{
    internal class SearchFilterBinder
    {
        public SearchFilterBinder(ICollectionView MainView, TextBox TextBox)
        {
            ICollectionView MVIEW = MainView;
            TextBox TB = TextBox;
            string FILTVAL = TB.Text;

            MVIEW.Filter = a =>
            {
                if (string.IsNullOrEmpty(FILTVAL))
                    return true;

                else
                {
                    ImagesItem Item = a as ImagesItem;
                    if (Item == null)
                        return false;

                    // Once any text is entered, entries that are not ImagesItem and items without
                    // a title are hidden.
                    if (Item.Title == null)
                        return false;

                    return Item.Title.ToUpper().StartsWith(FILTVAL.ToUpper());
                }

            };
            TB.TextChanged += (a, ab) =>
            {
                FILTVAL = TB.Text;
                MVIEW.Refresh();
            };
        }
    }
}
