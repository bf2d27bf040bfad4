/*
 * Builds one snapshot of every tag for a web client. For each tag, it reads the tag's property
 * names by reflection and stores each property's value as a string. Numeric and boolean tags also
 * get their alarm settings merged in. The per-tag maps are keyed by tag name and handed to
 * Client.ProcessTagValues in a single call. Any failure discards the whole snapshot.
 */
using Kernel.Tag;
using Kernel.Helpers;
using System.Collections.Generic;
using System;
using WebAppServerApi;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {

        #region WEB SERVICE

        /// <summary>
        /// Runs in one pass with no return value. Callers get no sign of success or failure,
        /// because every exception is swallowed below.
        /// </summary>
        private void SendTagValues()
        {
            ITag tg;
            Dictionary<string, string> dict;
            // Outer key is the tag name and inner map is property name to string value. Tags are
            // added in the order RetrieveAllTags yields them.
            Dictionary<string, Dictionary<string, string>> sendingdata = new Dictionary<string, Dictionary<string, string>>(); //tagname, tag properties
            List<string> propnames;
            ITagNumeric tgn;
            Dictionary<string, string> hihiprops = null, lololprops = null, hiprops = null, loprops = null, deviationprops = null, freezeprops = null, watchdogprops = null;
            ITagBool tgb;
            Dictionary<string, string> trueprops = null, falseprops = null;

            try
            {
                foreach (var tag in TagManager.RetrieveAllTags(true))
                {
                    tg = tag;
                    // These are reset for each tag so a boolean tag cannot pick up the alarm maps
                    // left over from a numeric tag earlier in the loop, and vice versa.
                    hihiprops = lololprops = hiprops = loprops = deviationprops = freezeprops = watchdogprops = null;
                    trueprops = falseprops = null;
                    dict = new Dictionary<string, string>();
                    propnames = new ObjectReflector(tg).GetPropertyNames();
                    foreach (var prop in propnames)
                    {
                        // A reflected name that the tag does not recognise gives -1 and is
                        // skipped, as is an index whose property is null. So dict holds only names
                        // the tag resolves.
                        int propindex = tg.GetPropertyIndex(prop);
                        object value;
                        ITagProperty p;
                        if (propindex != -1)
                        {
                            p = tg.GetProperty(propindex);
                            if (p != null)
                            {
                                value = p.Value;
                                // Convert.ToString turns a null Value into an empty string, so
                                // such a property is still listed.
                                dict.Add(prop, Convert.ToString(value));
                            }
                        }

                    }
                    // Exact, case-sensitive match. For these two tags the sent Value is the moment
                    // of sending, not a stored property.
                    if (tg.Name.Value == "SystemTags/ActivatedTime" || tg.Name.Value == "SystemTags/RuntimeActivatedTime")
                    {//if your tag name is properly same then only if condition executed
                        // DateTime.Now is formatted with the current culture. The receiving side
                        // sees a local-time string in that format.
                        dict.Add("Value", Convert.ToString(DateTime.Now));
                    }
                    // The numeric and boolean checks are independent. A tag that is neither gets
                    // only its reflected properties.
                    tgn = tg as ITagNumeric;

                    if (tgn != null)
                    {

                        hihiprops = GetAlarmProps(tgn, "HIHI");
                        lololprops = GetAlarmProps(tgn, "LOLO");
                        hiprops = GetAlarmProps(tgn, "HI");
                        loprops = GetAlarmProps(tgn, "LO");
                        deviationprops = GetAlarmProps(tgn, "DEVIATION");
                        freezeprops = GetAlarmProps(tgn, "FREEZE");
                        watchdogprops = GetAlarmProps(tgn, "WATCHDOG");
                    }
                    tgb = tg as ITagBool;

                    if (tgb != null)
                    {
                        trueprops = GetAlarmProps(tgb, "TRUE");
                        falseprops = GetAlarmProps(tgb, "FALSE");
                    }
                    // Each non-null alarm map is copied key by key into dict. Dictionary.Add
                    // throws on a key already present, so any repeated key ends the whole pass in
                    // the catch below.
                    if (hihiprops != null)
                    {
                        foreach (var item in hihiprops)
                        {
                            dict.Add(item.Key, item.Value);
                        }
                    }
                    if (lololprops != null)
                    {
                        foreach (var item in lololprops)
                        {
                            dict.Add(item.Key, item.Value);
                        }
                    }
                    if (hiprops != null)
                    {
                        foreach (var item in hiprops)
                        {
                            dict.Add(item.Key, item.Value);
                        }

                    }
                    if (loprops != null)
                    {
                        foreach (var item in loprops)
                        {
                            dict.Add(item.Key, item.Value);
                        }
                    }
                    if (deviationprops != null)
                    {
                        foreach (var item in deviationprops)
                        {
                            dict.Add(item.Key, item.Value);
                        }
                    }
                    if (freezeprops != null)
                    {
                        foreach (var item in freezeprops)
                        {
                            dict.Add(item.Key, item.Value);
                        }
                    }
                    if (watchdogprops != null)
                    {
                        foreach (var item in watchdogprops)
                        {
                            dict.Add(item.Key, item.Value);
                        }
                    }
                    if (trueprops != null)
                    {
                        foreach (var item in trueprops)
                        {
                            dict.Add(item.Key, item.Value);
                        }
                    }
                    if (falseprops != null)
                    {
                        foreach (var item in falseprops)
                        {
                            dict.Add(item.Key, item.Value);
                        }
                    }
                    // A second tag with the same name also makes Add throw, with the same effect.
                    sendingdata.Add(tg.Name.Value.ToString(), dict);
                }

                // Called only after every tag is gathered. Either the full set is sent or, if
                // anything above threw, nothing is.
                Client.ProcessTagValues(sendingdata);

            }
            catch (Exception)
            {
                // Failures here cover both gathering and the client call. The partial data is
                // dropped and nothing is logged or rethrown.
                if (sendingdata != null)
                {
                    sendingdata.Clear();
                    sendingdata = null;
                }
            }
        }

        #endregion
    }
}
