using System;
using System.ServiceModel;
using ProtoBuf;
using Kernel.Alarm;

namespace Kernel.Tag
{
    /// <summary>
    /// Class to manage all types of numerical tags.
    /// </summary>
    public abstract partial class TagNumeric : AbstractTag, ITagNumeric
    {
        #region Notification properties

        /// <summary>
        /// Update properties of Alarm
        /// </summary>
        public void UpdatePropertiesAlarm(IAlarm alarm)
        {
            // A null alarm publishes nothing; the method returns without touching any property.
            if (alarm != null)
            {
                // Matching uses ==, so an alarm passed in must be one of this tag's own alarm
                // fields. An alarm not held by any of them falls through every branch and nothing
                // is published. If two fields refer to the same alarm, only the first matching
                // branch runs.
                if (alarm == oCWQwwKvYJ)
                {
                    // Every branch publishes the same nine shared property names, so subscribers
                    // read the same keys whichever alarm changed. The last alarm to report
                    // overwrites the values left by an earlier one.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(oCWQwwKvYJ.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(oCWQwwKvYJ.Ack));
                    // Formatting through "{0}" turns a null Message into an empty string rather
                    // than passing null on.
                    UpdateProperty("Message", String.Format("{0}", oCWQwwKvYJ.Message));
                    // Alarm states and Ack go out as integers through Convert.ToInt32, so
                    // subscribers see numeric codes rather than names.
                    UpdateProperty("AlarmState", Convert.ToInt32(oCWQwwKvYJ.AlarmState));
                    UpdateProperty("Priority", oCWQwwKvYJ.Priority);
                    UpdateProperty("Group", oCWQwwKvYJ.Group);
                    UpdateProperty("StartTime", oCWQwwKvYJ.StartTime);
                    UpdateProperty("AckTime", oCWQwwKvYJ.AckTime);
                    UpdateProperty("ReturnTime", oCWQwwKvYJ.ReturnTime);
                    // Limit is published as text, so its value depends on the current culture's
                    // number format.
                    UpdateProperty("Limit", String.Format("{0}", oCWQwwKvYJ.Limit));

                }
                else if (alarm == pWkQQHUDrf)
                {
                    // This branch publishes exactly the same set of properties as the one above,
                    // including Limit as text.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(pWkQQHUDrf.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(pWkQQHUDrf.Ack));
                    UpdateProperty("Message", String.Format("{0}", pWkQQHUDrf.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(pWkQQHUDrf.AlarmState));
                    UpdateProperty("Priority", pWkQQHUDrf.Priority);
                    UpdateProperty("Group", pWkQQHUDrf.Group);
                    UpdateProperty("StartTime", pWkQQHUDrf.StartTime);
                    UpdateProperty("AckTime", pWkQQHUDrf.AckTime);
                    UpdateProperty("ReturnTime", pWkQQHUDrf.ReturnTime);
                    UpdateProperty("Limit", String.Format("{0}", pWkQQHUDrf.Limit));
                }
                else if (alarm == IWGQHB2BVc)
                {
                    UpdateProperty("LastAlarmState", Convert.ToInt32(IWGQHB2BVc.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(IWGQHB2BVc.Ack));
                    UpdateProperty("Message", String.Format("{0}", IWGQHB2BVc.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(IWGQHB2BVc.AlarmState));
                    UpdateProperty("Priority", IWGQHB2BVc.Priority);
                    UpdateProperty("Group", IWGQHB2BVc.Group);
                    UpdateProperty("StartTime", IWGQHB2BVc.StartTime);
                    UpdateProperty("AckTime", IWGQHB2BVc.AckTime);
                    UpdateProperty("ReturnTime", IWGQHB2BVc.ReturnTime);
                    UpdateProperty("Limit", String.Format("{0}", IWGQHB2BVc.Limit));
                }
                else if (alarm == UXPQju9OUf)
                {
                    UpdateProperty("LastAlarmState", Convert.ToInt32(UXPQju9OUf.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(UXPQju9OUf.Ack));
                    UpdateProperty("Message", String.Format("{0}", UXPQju9OUf.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(UXPQju9OUf.AlarmState));
                    UpdateProperty("Priority", UXPQju9OUf.Priority);
                    UpdateProperty("Group", UXPQju9OUf.Group);
                    UpdateProperty("StartTime", UXPQju9OUf.StartTime);
                    UpdateProperty("AckTime", UXPQju9OUf.AckTime);
                    UpdateProperty("ReturnTime", UXPQju9OUf.ReturnTime);
                    UpdateProperty("Limit", String.Format("{0}", UXPQju9OUf.Limit));
                }
                else if (alarm == Oa8QJqHpKP)
                {
                    // This alarm publishes Time and PropLastValidValue in place of Limit. The
                    // Limit property keeps whatever value another alarm last wrote to it.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(Oa8QJqHpKP.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(Oa8QJqHpKP.Ack));
                    UpdateProperty("Message", String.Format("{0}", Oa8QJqHpKP.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(Oa8QJqHpKP.AlarmState));
                    UpdateProperty("Priority", Oa8QJqHpKP.Priority);
                    UpdateProperty("Group", Oa8QJqHpKP.Group);
                    UpdateProperty("StartTime", Oa8QJqHpKP.StartTime);
                    UpdateProperty("AckTime", Oa8QJqHpKP.AckTime);
                    UpdateProperty("ReturnTime", Oa8QJqHpKP.ReturnTime);
                    UpdateProperty("Time", Oa8QJqHpKP.Time);
                    // PropLastValidValue goes out as text, with null becoming an empty string, as
                    // Message does.
                    UpdateProperty("PropLastValidValue", String.Format("{0}", Oa8QJqHpKP.PropLastValidValue));
                }
                else if (alarm == XQeQuxNwhg)
                {
                    // Like the branch above, this alarm also publishes DeadBand. The Time property
                    // is written last here, after DeadBand.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(XQeQuxNwhg.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(XQeQuxNwhg.Ack));
                    UpdateProperty("Message", String.Format("{0}", XQeQuxNwhg.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(XQeQuxNwhg.AlarmState));
                    UpdateProperty("Priority", XQeQuxNwhg.Priority);
                    UpdateProperty("Group", XQeQuxNwhg.Group);
                    UpdateProperty("StartTime", XQeQuxNwhg.StartTime);
                    UpdateProperty("AckTime", XQeQuxNwhg.AckTime);
                    UpdateProperty("ReturnTime", XQeQuxNwhg.ReturnTime);
                    UpdateProperty("PropLastValidValue", String.Format("{0}", XQeQuxNwhg.PropLastValidValue));
                    UpdateProperty("DeadBand", XQeQuxNwhg.DeadBand);
                    UpdateProperty("Time", XQeQuxNwhg.Time);
                }
                else if (alarm == ehWQd6GEHD)
                {
                    // This alarm publishes Variance and TimeToLevelUp as well as
                    // PropLastValidValue, and it sends no Time.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(ehWQd6GEHD.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(ehWQd6GEHD.Ack));
                    UpdateProperty("Message", String.Format("{0}", ehWQd6GEHD.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(ehWQd6GEHD.AlarmState));
                    UpdateProperty("Priority", ehWQd6GEHD.Priority);
                    UpdateProperty("Group", ehWQd6GEHD.Group);
                    UpdateProperty("StartTime", ehWQd6GEHD.StartTime);
                    UpdateProperty("AckTime", ehWQd6GEHD.AckTime);
                    UpdateProperty("ReturnTime", ehWQd6GEHD.ReturnTime);
                    UpdateProperty("Variance", ehWQd6GEHD.Variance);
                    UpdateProperty("PropLastValidValue", String.Format("{0}", ehWQd6GEHD.PropLastValidValue));
                    UpdateProperty("TimeToLevelUp", ehWQd6GEHD.TimeToLevelUp);
                }
                else if (alarm == G8gQLjmHtm)
                {
                    // This alarm publishes its Name and IsEnabled instead of a limit or a value.
                    // These two properties are written by no other branch, so they only change
                    // when this alarm reports.
                    UpdateProperty("LastAlarmState", Convert.ToInt32(G8gQLjmHtm.LastAlarmState));
                    UpdateProperty("Ack", Convert.ToInt32(G8gQLjmHtm.Ack));
                    UpdateProperty("Message", String.Format("{0}", G8gQLjmHtm.Message));
                    UpdateProperty("AlarmState", Convert.ToInt32(G8gQLjmHtm.AlarmState));
                    UpdateProperty("Priority", G8gQLjmHtm.Priority);
                    UpdateProperty("Group", G8gQLjmHtm.Group);
                    UpdateProperty("StartTime", G8gQLjmHtm.StartTime);
                    UpdateProperty("AckTime", G8gQLjmHtm.AckTime);
                    UpdateProperty("ReturnTime", G8gQLjmHtm.ReturnTime);
                    UpdateProperty("Name", G8gQLjmHtm.Name);
                    UpdateProperty("IsEnabled", G8gQLjmHtm.IsEnabled);
                }
 
            }
        }

        #endregion
    }
}
