/*
 * Declares part of a disposable WPF user control that holds a string-to-string map, a data grid
 * row, a flag, and one static reference to the control type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using WPFHelpers.Controls;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for TagsObject.xaml
    /// </summary>
    public partial class TagsObject : UserControl, IDisposable
    {
        private Dictionary<string, string> tagValues;
        private DataGridRow currentRow;
        private bool dynamicTagsEnabled;

        /// <summary>
        /// Static, so every TagsObject shares this one value, which stays null until something
        /// assigns it.
        /// </summary>
        internal static TagsObject Current;
    }
}
