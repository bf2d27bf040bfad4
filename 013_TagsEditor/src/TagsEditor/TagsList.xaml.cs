/*
 * Pairs a list position with a TagWrapper so that a tag can be carried together with its index.
 * Equality looks only at the wrapper, so the index plays no part in comparisons.
 */
using ConfigSuite;

using Kernel;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using WPFHelpers;
using WPFHelpers.Wizard;
using DriverEditor.Helpers;
using System.Windows.Threading;
using QUARALIN.Memento;

using TagsEditor.Converters;
using TagsEditor.Serialazers;
using TagsEditor.Controls.TagsList;
using AlarmsEditor;

namespace TagsEditor
{
    public class IndexTagWrapper
    {
        private int m_nIndex;
        public int Index
        {
            get
            {
                return m_nIndex;
            }
            set
            {
                m_nIndex = value;
            }
        }

        private TagWrapper m_oWrapper;
        public TagWrapper Wrapper 
        { 
            get
            { 
                return m_oWrapper; 
            }
            set
            {
                m_oWrapper = value;
            }
        }

        /// <summary>
        /// Index-only form; Wrapper stays null until it is assigned.
        /// </summary>
        public IndexTagWrapper(int nIndex)
        {

            m_oWrapper = null;
            Index = nIndex;
        }

        /// <summary>
        /// Wrapper-only form; Index is set to -1 to mark that no position is known.
        /// </summary>
        public IndexTagWrapper(TagWrapper oWrapper)
        {

            m_oWrapper = oWrapper;
            Index = -1;
        }

        public IndexTagWrapper(int nIndex, TagWrapper oWrapper)
        {
            m_oWrapper = oWrapper;
            Index = nIndex;
        }

        /// <summary>
        /// Two instances are equal when their Wrapper values match under ==, whatever their Index,
        /// so index 3 and index -1 holding the same wrapper compare equal. Null or any other type
        /// gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var c = obj as IndexTagWrapper;

            if (c != null)
            {
                return c.Wrapper == Wrapper;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }
}
