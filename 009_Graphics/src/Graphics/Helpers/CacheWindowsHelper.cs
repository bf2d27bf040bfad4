/*
 * Keeps two static tables keyed by an upper-cased graphic path: cache options parsed from JSON
 * strings in the project settings, and the runtime views registered for each graphic.
 * LoadCacheWindows fills the options table, and GetCachedWindowProperty and GetPreCacheWindows
 * load it on first use when it is null. ClearCachedWindows sets both tables to null, so the next
 * options lookup reloads from settings. Rename and delete change the project settings dictionary,
 * not the loaded table, so their effect reaches lookups only after a reload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel.Helpers.Drivers;
using Newtonsoft.Json.Linq;

namespace Graphics.Helpers;

/// <summary>  
/// Work around to cache windows classes  
/// 1- Load all stored cache from the project settings  
/// 2- Provide as an edit helper to get/save cache option for created graphic window  
/// </summary>  
public class CacheWindowsHelper
{
    // the key is the window url split by "\"  
    private static Dictionary<string, GPropCache> _dCacheWindows;

    // the key is the window url split by "\"  
    // all created cached graphic windows instances  
    private static Dictionary<string, List<GRuntimeView>> _higRuntimeHistory;

    /// <summary>  
    /// Load the _dCacheWindows which contains the cache options for windows filter on specific projects  
    /// </summary>  
    public static void LoadCacheWindows()
    {
        // The existing table is cleared and reused, so a reload also drops entries no longer
        // present in the settings.
        if (_dCacheWindows != null)
            _dCacheWindows.Clear();
        else
            _dCacheWindows = new Dictionary<string, GPropCache>();

        if (ProjectSettingsHandler.DicCacheWindows == null)
            return;

        foreach (var item in ProjectSettingsHandler.DicCacheWindows)
        {
            var cache = FillPropCache(item.Value);
            // A null result means IsEnable was missing or not a boolean; such entries and disabled
            // ones are skipped, so the table only holds enabled options.
            if (cache == null || !cache.IsEnable.Value)
                continue;

            var key = item.Key;
            // The check is case-sensitive on "GRAPHICS/"; for example "GRAPHICS/Main/Home" loses
            // its first nine characters and is stored as "MAIN/HOME".
            if (key.StartsWith("Graphics".ToUpper() + "/"))
                key = key.Substring("Graphics".Length + 1);

            // Add rejects a duplicate key, so settings keys must stay distinct after prefix
            // removal and upper-casing.
            _dCacheWindows.Add(key.ToUpper(), cache);
        }
    }

    /// <summary>
    /// Fills the given instance, or a new one, from the JSON; JObject.Parse throws on text that
    /// isn't a JSON object. When IsEnable is absent or not a boolean, the passed instance is
    /// returned untouched, which is null if none was passed.
    /// </summary>
    public static GPropCache FillPropCache(string cacheValueJson, GPropCache _cache = null)
    {

        var jObj = JObject.Parse(cacheValueJson);
        var isEnabled = JsonHelper.GetValueFromJObject(jObj, "IsEnable");
        if (isEnabled != null)
        {
            if (bool.TryParse(isEnabled.ToString(), out var result))
            {
                var instances = JsonHelper.GetValueFromJObject(jObj, "Instances");
                var radioOption = JsonHelper.GetValueFromJObject(jObj, "Option");

                _cache ??= new GPropCache();
                _cache.IsEnable.Value = result;
                if (instances != null)
                {
                    // Instances and Option are only overwritten when they parse as integers;
                    // otherwise the earlier values remain.
                    if (int.TryParse(instances.ToString(), out var value))
                        _cache.Instances.Value = value;
                }
                _cache.Options.PropComboEnabled = _cache.IsEnable.Value;
                if (radioOption != null)
                {
                    if (int.TryParse(radioOption.ToString(), out var option))
                        _cache.Options.SelectedIndex = option;
                }
                // For {"IsEnable":"true","Instances":3,"Option":1} this gives an enabled cache
                // with 3 instances, option index 1, and an editable instance count; with option
                // index 0 the count stays disabled.
                _cache.Instances.IsEnable = _cache.IsEnable.Value && _cache.Options.SelectedIndex == 1;
                return _cache;
            }
        }
        return _cache;
    }

    /// <summary>  
    /// Gets all specifed graphic name properties cache  
    /// </summary>  
    /// <param name="graphicName"></param>  
    /// <returns></returns>  
    public static GPropCache GetCachedWindowProperty(string graphicName)
    {
        if ((string.IsNullOrEmpty(graphicName)))
            return null;

        if (_dCacheWindows == null)
        {
            LoadCacheWindows();
            if (_dCacheWindows == null)
                return null;
        }
        // The name goes through the same upper-casing as the stored keys, and backslashes become
        // forward slashes.
        if (_dCacheWindows.TryGetValue(TreatGraphicName(graphicName), out var cache))
        {
            if (cache.IsEnable.Value)
                return cache;
        }
        return null;
    }

    /// <summary>
    /// Determines if the specified window is cached
    /// </summary>
    /// <param name="graphicName"></param>
    /// <returns></returns>
    public static bool IsWindowCached(string graphicName)
    {
        // True as soon as any view registered under this name has IsCached set; an unknown name or
        // an empty history gives false.
        if ((string.IsNullOrEmpty(graphicName))) return false;

        if (_higRuntimeHistory == null)
            return false;

        if (!_higRuntimeHistory.TryGetValue(TreatGraphicName(graphicName), out var runtimes)) return false;

        foreach (var gRuntimeView in runtimes)
        {
            if (!gRuntimeView.IsCached) continue;
            return true;
        }

        return false;
    }

    public static GRuntimeView GetCachedWindow(string graphicName)
    {
        if ((string.IsNullOrEmpty(graphicName))) return null;

        if (_higRuntimeHistory == null)
            return null;

        if (!_higRuntimeHistory.TryGetValue(TreatGraphicName(graphicName), out var runtimes)) return null;

        // Returns the first cached view in registration order, so earlier registrations win over
        // later ones.
        foreach (var gRuntimeView in runtimes)
        {
            if (!gRuntimeView.IsCached) continue;
            return gRuntimeView;
        }

        return null;
    }

    public static void AddCachedWindow(string graphicName, GRuntimeView view)
    {
        if (string.IsNullOrEmpty(graphicName)) return;

        if (_higRuntimeHistory == null)
            _higRuntimeHistory = new Dictionary<string, List<GRuntimeView>>();

        // Adds hold a lock on the table while the list for the name is found or created.
        lock (_higRuntimeHistory)
        {
            graphicName = TreatGraphicName(graphicName);
            if (_higRuntimeHistory.TryGetValue(graphicName, out var runtimes))
            {
                // The same view is listed only once per name, however often it is registered.
                if (!runtimes.Contains(view))
                    runtimes.Add(view);
            }
            else
            {
                runtimes = new List<GRuntimeView>();
                runtimes.Add(view);
                _higRuntimeHistory.Add(graphicName, runtimes);
            }
        }
    }

    /// <summary>
    /// Builds a map from name to instance count for every loaded entry whose option index is 1;
    /// other entries are left out.
    /// </summary>
    public static Dictionary<string, int> GetPreCacheWindows()
    {
        var preCaches = new Dictionary<string, int>();
        if (_dCacheWindows == null)
        {
            LoadCacheWindows();
        }
        if (_dCacheWindows != null)
        {
            foreach (var cache in _dCacheWindows)
            {
                var cacheValue = cache.Value;
                if (cacheValue.Options.SelectedIndex == 1 && !preCaches.ContainsKey(cache.Key))
                {
                    preCaches.Add(cache.Key, cacheValue.Instances.Value);
                }
            }
        }

        return preCaches;
    }

    #region Helper

    /// <summary>
    /// For example "Views\Main" becomes "VIEWS/MAIN", and null becomes an empty string; a
    /// non-string argument makes the cast throw.
    /// </summary>
    private static string TreatGraphicName(object a) => a != null ? ((string)a).Replace("\\", "/").ToUpper() : "";

    #endregion

    #region File and Directory renaming and deleting

    /// <summary>
    /// moves the cache settings of a renamed graphic to its new name
    /// </summary>
    /// <param name="oldName"></param>
    /// <param name="newName"></param>
    public static void RenameGraphicCache(string oldName, string newName)
    {
        // Both names are normalized first, so the move only finds settings keys stored in that
        // upper-case, forward-slash form.
        if (string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(newName))
            return;

        var oldPath = TreatGraphicName(oldName);
        var newPath = TreatGraphicName(newName);

        if (ProjectSettingsHandler.DicCacheWindows == null)
            return;

        if (ProjectSettingsHandler.DicCacheWindows.TryGetValue(oldPath, out var cacheValue))
        {
            ProjectSettingsHandler.DicCacheWindows.Remove(oldPath);

            // A settings entry already under the new name is overwritten with the moved value.
            if (ProjectSettingsHandler.DicCacheWindows.ContainsKey(newPath))
                ProjectSettingsHandler.DicCacheWindows[newPath] = cacheValue;
            else
                ProjectSettingsHandler.DicCacheWindows.Add(newPath, cacheValue);
        }
    }

    /// <summary>
    /// Remove cache when you delete the graphic
    /// </summary>
    /// <param name="graphicName"></param>
    public static void DeleteGraphicCache(string graphicName)
    {
        if (string.IsNullOrEmpty(graphicName))
            return;

        graphicName = TreatGraphicName(graphicName);

        // The null-conditional makes a missing settings dictionary a no-op.
        if (ProjectSettingsHandler.DicCacheWindows?.ContainsKey(graphicName) == true)
            ProjectSettingsHandler.DicCacheWindows.Remove(graphicName);
    }

    /// <summary>
    /// clear the cahce on close project
    /// </summary>
    public static void ClearCachedWindows()
    {
        _dCacheWindows?.Clear();
        // Null rather than just empty, so GetCachedWindowProperty and GetPreCacheWindows reload
        // the options on next use.
        _dCacheWindows = null;

        // The view history is dropped and will be rebuilt by later AddCachedWindow calls.
        _higRuntimeHistory?.Clear(); _higRuntimeHistory = null;
    }

    #endregion
}
