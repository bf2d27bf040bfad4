/*
 * Gathers a snapshot of every tag's property values as strings and hands the whole set to
 * Client.ProcessTagValues in a single call. For each tag, the names found by reflection are
 * resolved through the tag's own property index, and only those that resolve are read. Boolean
 * tags then get their TRUE and FALSE alarm settings merged in, and numeric tags get seven kinds of
 * limit alarm settings. The result is a dictionary keyed by tag name whose values map property
 * names to text.
 */
using DatabaseEngine.SyncProcess;
using Kernel.Tag;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace RunTime
{
    public partial class App : Application
    {
        /// <summary>
        /// Runs synchronously over all tags and ends with one call to Client.ProcessTagValues, so
        /// an exception anywhere while building the dictionary means nothing is sent.
        /// </summary>
        private void SendTagValues()
        {
            Dictionary<string, Dictionary<string, string>> d = new Dictionary<string, Dictionary<string, string>>();
            // The using declaration disposes the tag enumerator when the method exits, including
            // when it exits by an exception.
            using var tags = Kernel.Tag.TagManager.RetrieveAllTags(true).GetEnumerator();

            while (tags.MoveNext())
            {
                ITag t = tags.Current;
                

                // These two tags are skipped entirely, so they never appear as keys in the
                // dictionary that is sent.
                if ((string)t.Name.Value == "SystemTags/ActivatedTime" || (string)t.Name.Value == "SystemTags/RuntimeActivatedTime")
                {
                    continue;
                }

                Dictionary<string, string> properties = new Dictionary<string, string>();
                // Reflected names are only candidates: each one is checked against the tag's index
                // below, and names the tag does not recognise are dropped.
                List<string> propertyNames = new Kernel.Helpers.ObjectReflector(t).GetPropertyNames();
                var enumerator = propertyNames.GetEnumerator();

                // The finally block disposes the list enumerator even if Add throws on a repeated
                // key.
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string s = enumerator.Current;

                        int propertyIndex = t.GetPropertyIndex(s);

                        // A result of -1 means the tag has no property with this name, so nothing
                        // is recorded for it.
                        if (propertyIndex != -1)
                        {
                            var prop = t.GetProperty(propertyIndex);

                            if (prop != null)
                            {
                                object? value = prop.Value;

                                // Convert.ToString turns a null value into an empty string, so
                                // every recorded entry has non-null text. Add throws if the same
                                // name is reflected twice.
                                properties.Add(s, System.Convert.ToString(value));
                            }
                        }
                    }
                }
                finally
                {
                    enumerator.Dispose();
                }

                // The as-cast yields null for tags that are not boolean, so this whole block is
                // skipped for them.
                Kernel.Tag.ITagBool tagBool = t as Kernel.Tag.ITagBool;

                if (tagBool != null)
                {
                    // GetAlarmProps may return null, and then nothing is merged. Its keys go into
                    // the same dictionary as the reflected properties, so they must not repeat any
                    // name already added, or Add throws.
                    Dictionary<string,string> AlarmProps = GetAlarmProps(tagBool,"TRUE");

                    if (AlarmProps != null)
                    {
                        var rExt = AlarmProps.GetEnumerator();
                        try
                        {
                            while (rExt.MoveNext())
                            {
                                properties.Add(rExt.Current.Key, rExt.Current.Value);
                            }
                        }
                        finally
                        {
                            rExt.Dispose();
                        }
                    }

                    // The FALSE-state settings are merged after the TRUE ones, and their keys must
                    // differ from both the TRUE keys and the reflected names.
                    Dictionary<string, string> AlarmPropsFalse = GetAlarmProps(tagBool, "FALSE");

                    if (AlarmPropsFalse != null)
                    {
                        var rExt = AlarmPropsFalse.GetEnumerator();
                        try
                        {
                            while (rExt.MoveNext())
                            {
                                properties.Add(rExt.Current.Key, rExt.Current.Value);
                            }
                        }
                        finally
                        {
                            rExt.Dispose();
                        }
                    }
                }
                // This check does not depend on the boolean check above, so a tag that implements
                // both interfaces gets both sets of alarm settings.
                Kernel.Tag.ITagNumeric tagNumeric = t as Kernel.Tag.ITagNumeric;
                if(tagNumeric != null)
                {

                    // All seven lookups run before any merging, and the results are merged in the
                    // order LO, LOLO, HI, HIHI, DEVIATION, FREEZE, WATCHDOG.
                    var AlarmPropsLo = GetAlarmProps(tagNumeric, "LO");
                    var AlarmPropsLoLo = GetAlarmProps(tagNumeric, "LOLO");
                    var AlarmPropsHi = GetAlarmProps(tagNumeric, "HI");
                    var AlarmPropsHiHi = GetAlarmProps(tagNumeric, "HIHI");
                    var AlarmPropsDeviation = GetAlarmProps(tagNumeric, "DEVIATION");
                    var AlarmPropsFreeze = GetAlarmProps(tagNumeric, "FREEZE");
                    var AlarmPropsWatchDog = GetAlarmProps(tagNumeric, "WATCHDOG");

                    // Each of the following blocks repeats the same pattern: skip on null,
                    // otherwise copy every pair into properties and dispose the enumerator in
                    // finally.
                    if (AlarmPropsLo != null)
                    {
                        
                        var rExt = AlarmPropsLo.GetEnumerator();
                        try
                        {
                            while (rExt.MoveNext())
                            {
                                properties.Add(rExt.Current.Key, rExt.Current.Value);
                            }
                        }
                        finally
                        {
                            rExt.Dispose();
                        }
                    }

                    if (AlarmPropsLoLo != null)
                    {

                        var rExt = AlarmPropsLoLo.GetEnumerator();
                        try
                        {
                            while (rExt.MoveNext())
                            {
                                properties.Add(rExt.Current.Key, rExt.Current.Value);
                            }
                        }
                        finally
                        {
                            rExt.Dispose();
                        }
                    }

                    if (AlarmPropsHi != null)
                    {

                        var rExt = AlarmPropsHi.GetEnumerator();
                        try
                        {
                            while (rExt.MoveNext())
                            {
                                properties.Add(rExt.Current.Key, rExt.Current.Value);
                            }
                        }
                        finally
                        {
                            rExt.Dispose();
                        }
                    }

                    if (AlarmPropsHiHi != null)
                    {

                        var rExt = AlarmPropsHiHi.GetEnumerator();
                        try
                        {
                            while (rExt.MoveNext())
                            {
                                properties.Add(rExt.Current.Key, rExt.Current.Value);
                            }
                        }
                        finally
                        {
                            rExt.Dispose();
                        }
                    }

                    if(AlarmPropsDeviation != null)
                    {
                        var rExt = AlarmPropsDeviation.GetEnumerator();
                        try
                        {
                            while (rExt.MoveNext())
                            {
                                properties.Add(rExt.Current.Key, rExt.Current.Value);
                            }
                        }
                        finally
                        {
                            rExt.Dispose();
                        }
                    }

                    if (AlarmPropsFreeze != null)
                    {

                        var rExt = AlarmPropsFreeze.GetEnumerator();
                        try
                        {
                            while (rExt.MoveNext())
                            {
                                properties.Add(rExt.Current.Key, rExt.Current.Value);
                            }
                        }
                        finally
                        {
                            rExt.Dispose();
                        }
                    }

                    // WATCHDOG is merged last, so a key it shares with any earlier set is where
                    // Add would throw.
                    if (AlarmPropsWatchDog != null)
                    {
                        var rExt = AlarmPropsWatchDog.GetEnumerator();
                        try
                        {
                            while (rExt.MoveNext())
                            {
                                properties.Add(rExt.Current.Key, rExt.Current.Value);
                            }
                        }
                        finally
                        {
                            rExt.Dispose();
                        }
                    }
                }

            
                // The tag name is the outer key, so two tags with the same name make Add throw and
                // stop the snapshot before anything is sent.
                d.Add((string)t.Name.Value, properties);

            }

            // The full dictionary, minus the two skipped tags, is passed on in one call only after
            // every tag has been collected.
            Client.ProcessTagValues(d);
        }

        
    }
}
