using System.Linq;
using System.Windows;
using Editors;
using Editors.Controls;
using Kernel.Tag;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;

namespace TagsEditor
{
    public partial class TView
    {

        /// <summary>
        /// Handles both view buttons: only the button named "btTag" selects the tag view, and any
        /// other sender switches to the alarm view.
        /// </summary>
        private void OnTagButtonClick(object sender, RoutedEventArgs e)
        {
            var isTagView = ((FrameworkElement)sender).Name == "btTag";

            // The alarm name is read before SelectView runs, while SelectedTProperty still
            // reflects the tag view's selection.
            string alarmTagName = getAlarmTagName();

            SelectView(isTagView);

            if (isTagView)
            {
                RefreshTagSelection();
                return;
            }

            // May pass null when the selection has no alarm settings name and is neither a tag nor
            // a member that is a tag.
            AlarmView.SelectItem(alarmTagName);
        }

        private string getAlarmTagName()
        {
            // A plain tag, or the tag member selected inside a property with members, takes
            // precedence over the array, manager and sample alarm settings names.
            var res = getAlarmTagNameFromWithMembers();
            if (res != null) return res;

            return getAlarmTagNameFromSimple();
        }

        private string getAlarmTagNameFromSimple()
        {
            if (SelectedTProperty is TPropertyTagArray1Dim array)
                return array.GetAlarmsSettingsName();
            if (SelectedTProperty is TPropertyTagArray2Dim array2D)
                return array2D.GetAlarmsSettingsName();
            if (SelectedTProperty is TPropertyTagArray3Dim array3D)
                return array3D.GetAlarmsSettingsName();
            if (SelectedTProperty is TPropertyTagManager tagManager)
                return tagManager.GetAlarmsSettingsName();
            if (SelectedTProperty is TPropertySampleTag sampleTag)
                return sampleTag.GetAlarmsSettingsName();

            return null;
        }

        private string getAlarmTagNameFromWithMembers()
        {
            if (SelectedTProperty is TPropertyTag selectedTag) return selectedTag.TagName.Text;

            // A selection that is neither a tag nor a property with members gives null, so the
            // caller falls back to the type checks.
            if (!(SelectedTProperty is ITPropertyWithMembers tPropertyWithMembers)) return null;

            // A member that is not a TPropertyTag, or no selected member, also gives null.
            var tag = tPropertyWithMembers.SelectedMember as TPropertyTag;
            if (tag == null) return null;

            return tag.TagName.Text;
        }
    }
}
