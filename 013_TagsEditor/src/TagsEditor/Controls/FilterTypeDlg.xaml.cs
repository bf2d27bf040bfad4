/*
 * A WPF dialog for choosing which value types to filter by, from a fixed set of five, each shown
 * as a named checkbox. The constructor maps type names to checkboxes, hides those outside the
 * allowed set, and then checks the incoming selection, or every allowed box when that list is
 * null. A tri-state select-all checkbox mirrors the visible boxes, and programmatic changes set a
 * flag that the select-all handler checks. OK copies the checked allowed types into SelectedTypes
 * in the fixed order before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TagsEditor.Controls
{
    public partial class FilterTypeDlg : Window
    {
        /// <summary>
        /// Fixed order for SelectedTypes, and the allowed set when the caller passes none.
        /// </summary>
        static readonly string[] ALL = { "Integer", "Float", "Boolean", "String", "DateTime" };

        readonly Dictionary<string, CheckBox> m_checkBoxMap;
        /// <summary>
        /// Types whose boxes stay visible. Blank names are dropped, and names with no checkbox have
        /// no effect.
        /// </summary>
        readonly HashSet<string> m_allowedTypes;

        /// <summary>
        /// Filled only by OK, so it stays empty after Cancel.
        /// </summary>
        public List<string> SelectedTypes = [];

        public FilterTypeDlg(List<string> types)
            : this(types, null) { }

        public FilterTypeDlg(List<string> types, IEnumerable<string>? allowedTypes)
        {
            InitializeComponent();
            m_checkBoxMap = new Dictionary<string, CheckBox>
            {
                { "Integer",  ckbInteger  },
                { "Float",    ckbFloat    },
                { "Boolean",  ckbBoolean  },
                { "String",   ckbString   },
                { "DateTime", ckbDateTime },
            };
            m_allowedTypes = allowedTypes != null
                ? new HashSet<string>(allowedTypes.Where(type => !string.IsNullOrWhiteSpace(type)))
                : new HashSet<string>(ALL);

            // Runs before the selection is applied, so hidden boxes start unchecked.
            InitializeAvailability();
            if (types == null)
            {
                SetCheckStateForAll(true);
            }
            else
            {
                foreach (string type in types)
                {
                    // With the default allowed set, ["String", "Color"] checks only ckbString,
                    // because "Color" has no checkbox.
                    if (m_allowedTypes.Contains(type) && m_checkBoxMap.TryGetValue(type, out CheckBox? cb))
                        cb.IsChecked = true;
                }
            }
            UpdateSelectAllState(); // sync the select-all checkbox to the individual ones on load
        }

        // ════ AllCheckBox combined handler (Checked / Indeterminate / Unchecked) ════
        bool m_isUpdatingAll = false; // suppresses the select-all handler during programmatic updates

        void CheckBox_All_StateChanged(object sender, RoutedEventArgs e)
        {
            if (m_isUpdatingAll)
                return;

            // Indeterminate is not true, so landing in that state unchecks every visible box.
            SetCheckStateForAll(checkAll.IsChecked == true);
        }

        void CheckBox_Type_StateChanged(object sender, RoutedEventArgs e)
        {
            UpdateSelectAllState();
        }

        void SelectAllBtn_Click(object sender, RoutedEventArgs e)
        {
            SetCheckStateForAll(true);
        }

        void SelectNoneBtn_Click(object sender, RoutedEventArgs e)
        {
            SetCheckStateForAll(false);
        }

        void SetCheckStateForAll(bool value)
        {
            m_isUpdatingAll = true;
            foreach (CheckBox cb in GetVisibleCheckBoxes())
                cb.IsChecked = value;
            m_isUpdatingAll = false;
        }

        void UpdateSelectAllState()
        {
            m_isUpdatingAll = true;
            var visible = GetVisibleCheckBoxes();
            bool allChecked = visible.All(cb => cb.IsChecked == true);
            bool allUnchecked = visible.All(cb => cb.IsChecked == false);
            // Two of three visible boxes checked gives null, which is indeterminate. With no
            // visible boxes, both All calls return true, so the result is checked.
            checkAll.IsChecked = allChecked ? true : allUnchecked ? false : null;
            m_isUpdatingAll = false;
        }

        // ════ OK / Cancel ════
        void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // Filled before Close so the caller can read it once the dialog returns.
            RefreshSelectedTypes();
            Close();
        }

        void CancelBtn_Click(object sender, RoutedEventArgs e) { DialogResult = false; Close(); }

        // ════ RefreshSelectedTypes ════
        void RefreshSelectedTypes()
        {
            SelectedTypes.Clear();
            string[] order = ALL;
            for (int i = 0; i < order.Length; i++)
            {
                string type = order[i];
                // Collapsed boxes are never reported, even if something checked them.
                if (!m_allowedTypes.Contains(type))
                    continue;

                if (m_checkBoxMap.TryGetValue(type, out CheckBox? cb) && cb.IsChecked == true)
                    SelectedTypes.Add(type);
            }
        }
        void InitializeAvailability()
        {
            string[] order = ALL;
            for (int i = 0; i < order.Length; i++)
            {
                string type = order[i];
                if (!m_checkBoxMap.TryGetValue(type, out CheckBox? cb))
                    continue;

                if (!m_allowedTypes.Contains(type))
                {
                    // Unchecked as well as hidden, so a collapsed box cannot count toward the
                    // select-all state.
                    cb.Visibility = Visibility.Collapsed;
                    cb.IsChecked = false;
                }
            }
        }

        List<CheckBox> GetVisibleCheckBoxes()
        {
            // Filters on allowed types rather than on Visibility, which matches what
            // InitializeAvailability collapsed.
            return m_checkBoxMap
                .Where(kv => m_allowedTypes.Contains(kv.Key))
                .Select(kv => kv.Value)
                .ToList();
        }
    }
}
