/*
 * Recomputes the three-state header check boxes of the alarm list from the GAlarmItem rows in
 * lvItems. A first pass counts numeric and bool items, and a second pass counts, per alarm column,
 * how many of them have that alarm off. Each header ends checked when none are off, mixed (null)
 * when some are, and unchecked when all are. Numeric columns (Hi, HiHi, Lo, LoLo, Deviation,
 * WatchDog, Freeze) are measured against the numeric count, and True and False against the bool
 * count. The isEditing field is raised for the whole refresh.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for AlarmTagConfig.xaml
    /// </summary>
    public partial class AlarmTagConfig : UserControl, WPFHelpers.InterfacesWpf.IPGUserControl
    {
        private void RefreshAlarmCheckBoxes()
        {
            // isEditing stays true until the refresh ends, and each of the three exit paths sets
            // it back to false.
            isEditing = true;
            int numHiOff = 0;
            int numHiHiOff = 0;
            int numLoOff = 0;
            int numLoLoOff = 0;
            int numDevOff = 0;
            int numWDOff = 0;
            int numFreezeOff = 0;
            int numTrueOff = 0;
            int numFalseOff = 0;
            int numCount = 0;
            int boolCount = 0;
            // This counting pass must finish before the second loop, because the "all off" test
            // there compares running totals against these final counts. Items that are neither
            // numeric nor bool are counted nowhere.
            foreach (Graphics.Objects.Properties.GAlarmItem item in lvItems.ItemsSource)
            {
                if (item.IsNumeric)
                    numCount++;
                else if (item.IsBool)
                    boolCount++;
            }
            // If any header control is missing, the method leaves every header untouched.
            if (HeaderHi == null || HeaderHiHi == null || HeaderLo == null || HeaderLoLo == null ||
                HeaderDeviation == null || HeaderWatchDog == null || HeaderFreeze == null ||
                HeaderTrue == null || HeaderFalse == null)
            {
                isEditing = false;
                return;
            }
            // With no numeric or bool tags, every header keeps whatever state it already had.
            if (numCount == 0 && boolCount == 0)
            {
                isEditing = false;
                return;
            }
            // Every header starts checked, and the loop below can only lower it to mixed or
            // unchecked. With no numeric tags, the numeric headers keep their state.
            if (numCount != 0)
            {
                HeaderHi.IsChecked = true;
                HeaderHiHi.IsChecked = true;
                HeaderLo.IsChecked = true;
                HeaderLoLo.IsChecked = true;
                HeaderDeviation.IsChecked = true;
                HeaderWatchDog.IsChecked = true;
                HeaderFreeze.IsChecked = true;
            }
            // True and False are reset even when there are no bool tags, so in that case both end
            // up checked.
            HeaderTrue.IsChecked = true;
            HeaderFalse.IsChecked = true;
            // Example: with three numeric items and Hi off on two of them, the first makes
            // numHiOff 1 and HeaderHi null, and the second makes it 2, still null because 2 is not
            // 3. If Hi were off on all three, the third would make numHiOff equal numCount and set
            // HeaderHi to false.
            foreach (Graphics.Objects.Properties.GAlarmItem item in lvItems.ItemsSource)
            {
                if (item.IsNumeric)
                {
                    // Any value other than true counts as off.
                    if (item.Hi != true && HeaderHi != null)
                    {
                        numHiOff++;
                        HeaderHi.IsChecked = null;
                        if (numHiOff == numCount)
                            HeaderHi.IsChecked = false;
                    }
                    if (item.HiHi != true && HeaderHiHi != null)
                    {
                        numHiHiOff++;
                        HeaderHiHi.IsChecked = null;
                        if (numHiHiOff == numCount)
                            HeaderHiHi.IsChecked = false;
                    }
                    if (item.Lo != true && HeaderLo != null)
                    {
                        numLoOff++;
                        HeaderLo.IsChecked = null;
                        if (numLoOff == numCount)
                            HeaderLo.IsChecked = false;
                    }
                    if (item.LoLo != true && HeaderLoLo != null)
                    {
                        numLoLoOff++;
                        HeaderLoLo.IsChecked = null;
                        if (numLoLoOff == numCount)
                            HeaderLoLo.IsChecked = false;
                    }
                    if (item.Deviation != true && HeaderDeviation != null)
                    {
                        numDevOff++;
                        HeaderDeviation.IsChecked = null;
                        if (numDevOff == numCount)
                            HeaderDeviation.IsChecked = false;
                    }
                    if (item.WatchDog != true && HeaderWatchDog != null)
                    {
                        numWDOff++;
                        HeaderWatchDog.IsChecked = null;
                        if (numWDOff == numCount)
                            HeaderWatchDog.IsChecked = false;
                    }
                    if (item.Freeze != true && HeaderFreeze != null)
                    {
                        numFreezeOff++;
                        HeaderFreeze.IsChecked = null;
                        if (numFreezeOff == numCount)
                            HeaderFreeze.IsChecked = false;
                    }
                }
                // This test does not use else, so an item flagged both numeric and bool is tallied
                // in both groups.
                if (item.IsBool)
                {
                    if (item.True != true && HeaderTrue != null)
                    {
                        numTrueOff++;
                        HeaderTrue.IsChecked = null;
                        if (numTrueOff == boolCount)
                            HeaderTrue.IsChecked = false;
                    }
                    if (item.False != true && HeaderFalse != null)
                    {
                        numFalseOff++;
                        HeaderFalse.IsChecked = null;
                        if (numFalseOff == boolCount)
                            HeaderFalse.IsChecked = false;
                    }
                }
            }
            // Cleared only after every header has its final state.
            isEditing = false;
        }
    }
}
