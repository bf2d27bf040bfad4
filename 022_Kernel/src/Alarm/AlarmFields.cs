using System;

namespace Kernel.Alarm
{
    /// <summary>
    /// Kind of an alarm, one bit a kind, so that sets of kinds can be tested with
    /// AlarmUtils.IsChecked; Limit and Bool are the sets of the limit and of the boolean kinds.
    /// </summary>
    [Flags]
    public enum AlarmFields
    {
        None = 0,
        HiHi = 1,
        Hi = 2,
        Lo = 4,
        LoLo = 8,
        Deviation = 16,
        Freeze = 32,
        WatchDog = 64,
        True = 128,
        False = 256,
        Enumeration = 512,
        // The kinds the runtime's redundancy alarm sync (004 App.RedundancyActivation.cs) filters on besides the above.
        RateOfChange = 1024,
        ChangeOfState = 2048,
        // The columns 047's redundancy alarm sync (RunTimeManager.5.cs) and 009's GAlarm select.
        ConditionText = 4096,
        Message = 8192,
        Priority = 16384,
        Value = 32768,
        Operator = 65536,
        ResetType = 131072,
        SubAreas = 262144,
        EDMValue = 524288,

        Limit = HiHi | Hi | Lo | LoLo,
        Bool = True | False,
    }
}
