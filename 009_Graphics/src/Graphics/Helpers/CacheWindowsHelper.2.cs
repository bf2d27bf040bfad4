/*
 * Tracks cache settings and cached runtime views for graphics through two static dictionaries
 * keyed by upper-cased, slash-normalized graphic names. Per-graphic JSON settings from
 * ProjectSettingsHandler.DicCacheWindows are parsed into GPropCache objects and held as a
 * precache. The precache is loaded on first lookup and rebuilt after ClearCachedWindows drops it.
 * Runtime views are registered per name with AddCachedWindow and queried with IsWindowCached and
 * GetCachedWindow. Rename and delete edit only the project settings, so the precache reflects them
 * only after a clear and reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using Kernel.Helpers.Drivers.Tags;
using Newtonsoft.Json.Linq;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.GraphicsObjects;
using Graphics.Objects.Properties;
using Editors.PropertyObjects;

namespace Graphics.Helpers
    {
    public class CacheWindowsHelper
        {
        #region static members
        /// <summary>
        /// Enabled cache settings by normalized graphic name; null means not yet loaded, which
        /// lookups treat as a request to load.
        /// </summary>
        private static Dictionary<string, GPropCache> dicPrecache;
        /// <summary>
        /// Runtime views registered per normalized graphic name; several views can share one name.
        /// </summary>
        private static Dictionary<string, List<GRuntimeView>> dicCacheWindows;

        /// <summary>
        /// Rebuilds the precache from project settings, keeping only entries whose JSON parses to
        /// an enabled GPropCache. The key has a leading "GRAPHICS/" removed and is upper-cased, so
        /// "GRAPHICS/Main" is stored as "MAIN". Two settings keys that normalize to the same name
        /// make Add throw.
        /// </summary>
        public static void LoadCacheWindows()
            {
            if (dicPrecache == null) dicPrecache = new Dictionary<string, GPropCache>();            
            else dicPrecache.Clear();

            if (ProjectSettingsHandler.DicCacheWindows != null)
                {
                foreach (var pair in ProjectSettingsHandler.DicCacheWindows)
                    {
                    var cachedWnd = FillPropCache(pair.Value);
                    if (cachedWnd != null && cachedWnd.IsEnable.Value)
                        {
                        string str = pair.Key;
                        // The comparison is case-sensitive against "GRAPHICS/", so a key written
                        // in lower case keeps its prefix; the Substring length of 9 covers
                        // "Graphics" plus the slash.
                        if (str.StartsWith("Graphics".ToUpper() + "/"))
                            str = str.Substring("Graphics".Length + 1);

                        dicPrecache.Add(str.ToUpper(), cachedWnd);
                        }
                    }
                }
            }
        /// <summary>
        /// Fills a new or given GPropCache from JSON and returns it. If IsEnable is missing,
        /// unparsable or false, nothing is set and the input cache is returned, so null comes back
        /// when none was passed. JObject.Parse throws on malformed JSON.
        /// </summary>
        public static GPropCache FillPropCache(string cacheValueJson, GPropCache _cache = null)
            {
            JObject jObj = JObject.Parse(cacheValueJson);
            var en = JsonHelper.GetValueFromJObject(jObj, "IsEnable");
            if (en != null)
                {
                if (bool.TryParse(en.ToString(), out bool b))
                    {
                    if (b)
                        {
                        if (_cache == null) _cache = new GPropCache();
                        _cache.IsEnable.Value = true;

                        // Option and Instances are applied only when they parse as integers;
                        // otherwise the cache keeps its current values.
                        var opt = JsonHelper.GetValueFromJObject(jObj, "Option");
                        if (opt != null)
                            {
                            if (int.TryParse(opt.ToString(), out int n))
                                _cache.Options.SelectedIndex = n;
                            }

                        var inst = JsonHelper.GetValueFromJObject(jObj, "Instances");
                        if (inst != null)
                            {
                            if (int.TryParse(inst.ToString(), out int n))
                                _cache.Instances.Value = n;
                            }

                        _cache.Options.PropComboEnabled = _cache.IsEnable.Value;
                        // Instances can be edited only when option index 1 is chosen. For example,
                        // {"IsEnable":true,"Option":1,"Instances":3} yields SelectedIndex 1,
                        // Instances 3 and Instances.IsEnable true.
                        _cache.Instances.IsEnable = _cache.IsEnable.Value && _cache.Options.SelectedIndex == 1;


                        }
                    }
                }

            return _cache;
            }
        /// <summary>
        /// Returns the enabled settings for a graphic, or null for an empty name, an unknown name
        /// or a disabled entry. The name is normalized the same way as the precache keys, so
        /// "graphics\\main" is looked up as "GRAPHICS/MAIN".
        /// </summary>
        public static GPropCache GetCachedWindowProperty(string graphicName)
            {
            if(!string.IsNullOrEmpty(graphicName))
                {
                if(dicPrecache == null)
                    {
                    LoadCacheWindows();
                    }
                if (dicPrecache != null)
                    {
                    GPropCache cached;
                    if (dicPrecache.TryGetValue(validName(graphicName), out cached))
                        {
                        if (cached.IsEnable.Value) // if propCache is set to false, than return null,
                            return cached;
                        }
                    }
                }
            return null;
            }
        /// <summary>
        /// True only when the name has a registered list and every view in it reports IsCached. A
        /// list with no views, or any uncached view, gives false. It never creates the dictionary.
        /// </summary>
        public static Boolean IsWindowCached(string graphicName)
            {
            Boolean isCached = false;
            if (!String.IsNullOrEmpty(graphicName))
                {
                if (dicCacheWindows != null)
                    {
                    List<GRuntimeView> lstView;
                    if (dicCacheWindows.TryGetValue(validName(graphicName), out lstView))
                        {
                        foreach (var v in lstView)
                            {
                            if (v.IsCached)
                                isCached = true;
                            else
                                {
                                isCached = false;
                                break;
                                }
                            }
                        }
                    }
                }
            return isCached;
            }
        /// <summary>
        /// Returns the first registered view for the name whose IsCached is true, or null. It
        /// creates an empty dictionary on first use, so later AddCachedWindow calls take the locked
        /// path.
        /// </summary>
        public static GRuntimeView GetCachedWindow(string graphicName)
            {
            if (!String.IsNullOrEmpty(graphicName))
                {
                if (dicCacheWindows == null)
                    {
                    dicCacheWindows = new Dictionary<string, List<GRuntimeView>>();
                    }
                if (dicCacheWindows != null)
                    {
                    List<GRuntimeView> lstView;
                    if (dicCacheWindows.TryGetValue(validName(graphicName), out lstView))
                        {
                        foreach (var v in lstView)
                            if(v.IsCached)
                                return v;
                        }
                    }
                }
            return null;
            }
        /// <summary>
        /// Registers a view under the normalized name and skips a view already in that name's list.
        /// When the dictionary exists, changes happen under a lock on it. The first call creates
        /// the dictionary with a one-view list outside the lock.
        /// </summary>
        public static void AddCachedWindow(string graphicName, GRuntimeView view)
            {
            if (!String.IsNullOrEmpty(graphicName))
                {
                if(dicCacheWindows != null)
                    {
                    lock(dicCacheWindows)
                        {
                        graphicName = validName(graphicName);
                        List<GRuntimeView> lstView;
                        if (dicCacheWindows.TryGetValue(graphicName, out lstView))
                            {
                            if (!lstView.Contains(view))
                                lstView.Add(view);
                            }
                        else
                            {
                            lstView = new List<GRuntimeView>();
                            lstView.Add(view);
                            dicCacheWindows.Add(graphicName, lstView);
                            }

                        }
                    }
                else
                    {
                    dicCacheWindows = new Dictionary<string, List<GRuntimeView>>();
                    dicCacheWindows.Add(validName(graphicName), new List<GRuntimeView> { view });
                    }

                }
            }
        /// <summary>
        /// Maps each precached name whose option index is 1 to its configured instance count,
        /// loading the precache first if needed. A name with any other option is left out.
        /// </summary>
        public static Dictionary<string, int> GetPreCacheWindows()
            {
            Dictionary<string, int> dic = new Dictionary<string, int>();

            if(dicPrecache == null)
                LoadCacheWindows();

            if(dicPrecache != null)
                {
                foreach(var c in dicPrecache)
                    {
                    var cache = c.Value;
                    if(cache.Options.SelectedIndex == 1 && !dic.ContainsKey(c.Key))
                        {
                        dic.Add(c.Key, cache.Instances.Value);
                        }
                    }
                }

            return dic;

            }
        /// <summary>
        /// Turns backslashes into slashes and upper-cases, so "Views\\Main" becomes "VIEWS/MAIN". A
        /// null argument gives an empty string. The argument is cast to string, so any other object
        /// type throws.
        /// </summary>
        private static string validName(object dname)
            {
            if (dname != null)
                {
                return ((string)dname).Replace("\\", "/").ToUpper();
                }
            return "";
            }
        /// <summary>
        /// Moves the settings JSON from the old normalized key to the new one and replaces any
        /// entry already under the new name. Nothing happens if either name is empty or the old key
        /// is absent.
        /// </summary>
        public static void RenameGraphicCache(string oldName, string newName)
            {
            if (!String.IsNullOrEmpty(oldName) && !String.IsNullOrEmpty(newName))
                {
                string oldN = validName(oldName); string newN = validName(newName);
                string cache;
                if (ProjectSettingsHandler.DicCacheWindows != null && ProjectSettingsHandler.DicCacheWindows.TryGetValue(oldN, out cache))
                    {
                    ProjectSettingsHandler.DicCacheWindows.Remove(oldN);
                    if (ProjectSettingsHandler.DicCacheWindows.ContainsKey(newN))
                        ProjectSettingsHandler.DicCacheWindows[newN] = cache;
                    else
                        ProjectSettingsHandler.DicCacheWindows.Add(newN, cache);
                    }
                }
            }
        /// <summary>
        /// Removes the settings entry for the normalized name when it exists. The precache keeps
        /// its copy until it is cleared and reloaded.
        /// </summary>
        public static void DeleteGraphicCache(string graphicName)
            {
            if (!String.IsNullOrEmpty(graphicName))
                {
                graphicName = validName(graphicName);
                if (ProjectSettingsHandler.DicCacheWindows?.ContainsKey(graphicName) == true)
                    ProjectSettingsHandler.DicCacheWindows.Remove(graphicName);
                }
            }
        /// <summary>
        /// Setting both fields to null makes the next precache lookup reload from project settings,
        /// and the next view call start a fresh dictionary.
        /// </summary>
        public static void ClearCachedWindows()
            {
            if (dicPrecache != null)
                {
                dicPrecache.Clear();
                dicPrecache = null;
                }
            if (dicCacheWindows != null)
                {
                dicCacheWindows.Clear();
                dicCacheWindows = null;
                }
            }
        #endregion
        }
    }
