namespace ZentaDex.Libs
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using Kernel.Helpers;
    using Kernel.Messages;
    using Kernel.Tag;
    using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
    using ViewerTagManager = Kernel.Tag.ViewerTagManager;

    /// <summary>
    /// Static entry points for scripts. Almost every call checks ViewerTagManager.IsRunning and
    /// sends the work to the running viewer if it is up, or to the editor's TagManager or editor
    /// utilities if not, so the same script works in both places.
    /// </summary>
    [BriteDex]
    public abstract class SVTags
    {
        #region [ Static Functions ]

        /// <summary>
        /// Method responsabre for adding a tag to the dynamic
        /// vector.
        /// </summary>
        /// <param name="tagName">
        /// It is the name of the tag which must be added to 
        /// the dynamic vector.
        /// </param>
        /// <param name="property">
        /// should be the tag property.
        /// </param>
        /// <param name="value">
        /// Is the tag property value.
        /// </param>
        /// <returns>The new position of the added tag in the
        /// dynamic vector.
        /// </returns>
        [DrasaLin("int AddDynamicTag(string tagName, string property, object value)", "PHIFunctionLibrary_PHITag_AddDynamicTag1")]
        public static int AddDynamicTag(string tagName, string property, object value)
        {
            // Wraps one property in a dictionary so it uses the same path as the multi-property
            // overload.
            var properties = new Dictionary<string, object>();

            properties.Add(property, value);

            return SetDynamicTag(tagName, properties);
        }

        /// <summary>
        /// Method responsabre for adding a tag to the dynamic
        /// vector.
        /// </summary>
        /// <param name="tagName">
        /// It is the name of the tag which must be added to 
        /// the dynamic vector.
        /// </param>
        /// <param name="properties">
        /// Is a dictionary with the name of the properties
        /// on the key and the properties value on the value.
        /// </param>
        /// <returns>
        /// The new position of the added tag in the dynamic vector.
        /// </returns>
        public static int AddDynamicTagUserFunction(string tagName, Dictionary<string, object> properties)
        {
            var tagProperties = new Dictionary<string, object>();
            int result = -1;

            try
            {
                if (properties != null)
                {
                    foreach (var temp in properties)
                    {
                        // Every value is stored in its string form as a ScriptVar. A null value
                        // throws during ToString; the error is caught and logged, and the keys
                        // added before it are kept.
                        tagProperties.Add(temp.Key, (ScriptVar)temp.Value.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.UserFunction, ex);
            }
            finally
            {
                // The finally block means the tag is still added when conversion fails partway,
                // with whatever properties were converted by then. A null properties dictionary
                // adds the tag with no properties.
                result = SetDynamicTag(tagName, tagProperties);
                // This clears only the local copy. The caller's dictionary is left unchanged.
                tagProperties.Clear();
                tagProperties = null;
            }

            return result;
        }

        /// <summary>
        /// Method responsabre for adding a tag to the dynamic
        /// vector.
        /// </summary>
        /// <param name="tagName">
        /// It is the name of the tag which must be added to 
        /// the dynamic vector.
        /// </param>
        /// <param name="properties">
        /// Is a dictionary with the name of the properties
        /// on the key and the properties value on the value.
        /// </param>
        /// <returns>The new position of the added tag in the
        /// dynamic vector.
        /// </returns>
        [DrasaLin("int AddDynamicTag(string tagName, Dictionary<string, object> properties)", "PHIFunctionLibrary_PHITag_AddDynamicTag2")]
        public static int AddDynamicTag(string tagName, Dictionary<string, object> properties, bool canPauseUnpause = true, bool canSaveManager = true)
        {
            return SetDynamicTag(tagName, properties, canPauseUnpause, canSaveManager);
        }

        /// <summary>
        /// Method responsabre for adding a tag to the dynamic
        /// vector.
        /// </summary>
        /// <param name="tagName">
        /// It is the name of the tag which must be added to 
        /// the dynamic vector.
        /// </param>
        /// <returns>The new position of the added tag in the
        /// dynamic vector.
        /// </returns>
        [DrasaLin("int AddDynamicTag(string tagName)", "PHIFunctionLibrary_PHITag_AddDynamicTag3")]
        public static int AddDynamicTag(string tagName, bool canPauseUnpause = true, bool canSaveManager = true)
        {
            // An empty dictionary adds the tag with no property overrides.
            var properties = new Dictionary<string, object>();

            return SetDynamicTag(tagName, properties, canPauseUnpause, canSaveManager);
        }

        /// <summary>
        /// Clear the tag from the dynamic vector.
        /// </summary>
        /// <param name="tagName">Is the name of the tag which must
        /// be removed from the dynamic vector.</param>
        [DrasaLin("void ClearDynamicTag(string tagName)", "PHIFunctionLibrary_PHITag_ClearDynamicTag")]
        public static void ClearDynamicTag(string tagName)
        {
            // The condition here is inverted compared with the other methods, but the routing is
            // the same: the editor handles the call when the viewer is not running.
            if (!ViewerTagManager.IsRunning)
            {
                TagManager.ClearDynamicVector(tagName);
                return;
            }

            ViewerTagManager.ClearDynamicVector(tagName, false);
        }

        /// <summary>
        /// Remove the tag from the dynamic vector.
        /// </summary>
        /// <param name="tagName">Is the name of the tag which must
        /// be removed from the dynamic vector.</param>
        /// <param name="index">Is the index of the tag into 
        /// the dynamic tag vector.</param>
        [DrasaLin("void RemoveDynamicTag(string tagName, int index)", "PHIFunctionLibrary_PHITag_RemoveDynamicTag2")]
        public static void RemoveDynamicTag(string tagName, int index)
        {
            if (ViewerTagManager.IsRunning)
            {
                ViewerTagManager.RemoveTagFromDynamicVector(tagName, index, false);
                return;
            }

            TagManager.RemoveTagFromDynamicVector(tagName, index);
        }

        /// <summary>
        /// Gets the length of the dynamic vector.
        /// </summary>
        /// <param name="tagName">
        /// Is the name of the tag which must be search.
        /// </param>
        /// <returns>
        /// The lenght of the dynamic vector.
        /// </returns>
        [DrasaLin("int DynamicLength(string tagName)", "PHIFunctionLibrary_PHITag_DynamicLength")]
        public static int DynamicLength(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.DynamicLength(tagName);
            }

            return TagManager.DynamicLength(tagName);
        }

        /// <summary>      
        /// Method responsabre for change tag properties.               
        /// </summary>                                                  
        /// <param name="properties">                                   
        /// is a dictionary with the name of the properties
        /// on the key and the properties value on the value                   
        /// </param>                                                    
        [DrasaLin("void ChangeTagPropertyUserFunction(Dictionary<string, object> properties)", "PHIFunctionLibrary_PHITag_ChangeTagPropertyUserFunction2")]
        public static void ChangeTagPropertyUserFunction(Dictionary<string, object> properties)
        {
            // Failures are logged under UserFunction and not rethrown, so a script calling this
            // cannot detect the error.
            try
            {
                if (ViewerTagManager.IsRunning)
                {
                    ViewerTagManager.ChangeTagProperty(properties);
                }
                else
                {
                    TagManager.ChangeTagProperty(properties);
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.UserFunction, ex);
            }
        }

        /// <summary>
        /// Method responsabre for change tag properties.
        /// </summary>
        /// <param name="propertyName">Name of the property (ACCESS NAME, NAME, VALUE, TYPE, etc).</param>
        /// <param name="value">Is the tag property value.</param>
        [DrasaLin("void ChangeTagProperty(string propertyName, object value)", "PHIFunctionLibrary_PHITag_ChangeTagProperty2")]
        public static void ChangeTagProperty(string propertyName, ScriptVar value)
        {
            if (ViewerTagManager.IsRunning)
            {
                // The value always reaches the manager as its string form.
                ViewerTagManager.ChangeTagProperty(propertyName, value.ToString());
            }
            else
            {
                TagManager.ChangeTagProperty(propertyName, value.ToString());
            }
        }

        /// <summary>
        /// Method responsabre for copy tag configuration from tagToCopy to tagToPaste.
        /// </summary>
        /// <param name="tagToCopy"></param>
        /// <param name="tagToPaste"></param>
        [DrasaLin("void CopyDataTypes(string tagToCopy, string tagToPaste)", "PHIFunctionLibrary_PHITag_Copy")]
        public static void CopyDataTypes(string tagToCopy, string tagToPaste)
        {
            int result = 0;

            if (ViewerTagManager.IsRunning)
            {
                result = ViewerTagManager.CopyDataTypes(tagToCopy, tagToPaste, false);
            }
            else
            {
                result = TagManager.CopyDataTypes(tagToCopy, tagToPaste);
            }

            // Result 1 and result 2 each log a different error. Zero, or any other code, is
            // silent, and no result is returned to the script.
            if (result == 1)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, string.Format(StringTable.SVTags_CopyTypeError2, tagToCopy, tagToPaste));
                return;
            }

            if (result == 2)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, string.Format(StringTable.SVTags_CopyTypeError, tagToCopy, tagToPaste));
            }
        }

        /// <summary>
        /// Method responsabre for copy tag configuration from tagToCopy to tagToPaste.
        /// </summary>
        /// <param name="tagToCopy"></param>
        /// <param name="tagToPaste"></param>
        [DrasaLin("void CopyDataTypes(string tagToCopy, string tagToPaste, bool CopyAllProperties)", "PHIFunctionLibrary_PHITag_Copy2")]
        public static void CopyDataTypes(string tagToCopy, string tagToPaste, bool CopyAllProperties)
        {
            int result = 0;

            if (ViewerTagManager.IsRunning)
            {
                result = ViewerTagManager.CopyDataTypes(tagToCopy, tagToPaste, CopyAllProperties);
            }
            else
            {
                result = TagManager.CopyDataTypes(tagToCopy, tagToPaste, CopyAllProperties);
            }

            // Same result codes as the two-argument overload.
            if (result == 1)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, string.Format(StringTable.SVTags_CopyTypeError2, tagToCopy, tagToPaste));
                return;
            }

            if (result == 2)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, string.Format(StringTable.SVTags_CopyTypeError, tagToCopy, tagToPaste));
            }
        }

        /// <summary>
        /// Method responsabre for setting a tag in the dynamic vector
        /// </summary>
        /// <param name="tagName">
        /// It is the name of the tag which must be set to the dynamic vector.
        /// </param>
        /// <param name="properties">
        /// Is a dictionary with the name of the properties
        /// on the key and the properties value on the value.
        /// </param>
        /// <param name="canSaveManager">
        /// Is an option to desable the save manager call.
        /// </param>
        /// <returns>The new position of the added tag in the
        /// dynamic vector.
        /// </returns>
        private static int SetDynamicTag(
            object tagName,
            Dictionary<string, object> properties,
            bool canPauseUnpause = true,
            bool canSaveManager = true)
        {
            // tagName is typed as object but is always cast to string, so a non-string argument
            // throws InvalidCastException.
            if (ViewerTagManager.IsRunning)
            {
                int result = ViewerTagManager.AddTagToDynamicVector(
                    (string)tagName,
                    properties,
                    canPauseUnpause,
                    canSaveManager);

                // A result of -2 means the viewer refused the tag because of the runtime tag-count
                // limit. The warning box appears only in the viewer, and -2 is still returned to
                // the caller.
                if (result == -2)
                {
                    WPFHelpers.Dialogs.CustomMessageBox.Show(
                        StringTable.RuntimeNumberOfTags_CantCreateMoreTags,
                        StringTable.Warning,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Warning);
                }

                return result;
            }

            // The editor path always passes false for its first two flags and true for its last
            // one. Only the pause and save choices come from the caller.
            return TagManager.AddTagToDynamicVector((string)tagName, properties, false, false, canPauseUnpause, canSaveManager, true);
        }

        /// <summary>
        /// Gets the value of a tag.
        /// </summary>
        /// <param name="tagName">Is the name of the tag which must be search.</param>
        /// <returns>The value of the specified property.</returns>
        [DrasaLin("object GetValue(string tagName)", "PHIFunctionLibrary_PHITag_GetValue")]
        public static object GetValue(string tagName)
        {
            ITag tag = null;
            object property = null;

            if (!ViewerTagManager.IsRunning)
            {
                // In the editor the runtime tag's own value is returned. An unknown name or a
                // non-ITag object gives null.
                tag = TagManager.GetRuntimeTagFromTagName(tagName) as ITag;
                if (tag != null)
                {
                    return tag.Value.Value;
                }
            }
            else
            {
                // If the name contains '@' anywhere, the first character is dropped, so "@Tank1"
                // is looked up as "Tank1".
                if (tagName.Contains('@'))
                {
                    tagName = tagName.Substring(1);
                }

                // Index 0 is passed, so the first element is read. Anything that is not a
                // TagProperty, including null, makes the method return null.
                property = ViewerTagManager.GetTagProperty(tagName, 0, false);
                if (property is TagProperty)
                {
                    return ((TagProperty)property).Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Filters the tags obeying the criterion.
        /// </summary>
        /// <param name="filters">Criterion used to filter the tags.</param>
        /// <param name="satisfies">Determines the filter behavior.</param>
        /// <returns>A list with the names of the matching tags.</returns>
        [DrasaLin("List<string> Filter(Dictionary<string, List<string>> filters, bool satisfies)", "PHIFunctionLibrary_PHITag_Filter")]
        public static List<string> Filter(Dictionary<string, List<string>> filters, bool satisfies)
        {
            // An empty document name means all tag collections, and members are unfolded.
            return Filter(string.Empty, filters, satisfies, false);
        }

        /// <summary>
        /// Filters the tags obeying the criterion.
        /// </summary>
        /// <param name="docName">Name of the document to be filtered.</param>
        /// <param name="filters">Criterion used to filter the tags.</param>
        /// <param name="satisfies">Determines the filter behavior.</param>
        /// <returns>A list with the names of the matching tags.</returns>
        [DrasaLin("List<string> Filter(string docName, Dictionary<string, List<string>> filters, bool satisfies)", "PHIFunctionLibrary_PHITag_Filter1")]
        public static List<string> Filter(string docName, Dictionary<string, List<string>> filters, bool satisfies)
        {
            return Filter(docName, filters, satisfies, false);
        }

        /// <summary>
        /// Filters the tags obeying the criterion.
        /// </summary>
        /// <param name="filters">Criterion used to filter the tags.</param>
        /// <param name="satisfies">Determines the filter behavior.</param>
        /// <param name="excludeMembers">When true, extract members of tags.</param>
        /// <returns>A list with the names of the matching tags.</returns>
        [DrasaLin("List<string> Filter(Dictionary<string, List<string>> filters, bool satisfies, bool excludeMembers)", "PHIFunctionLibrary_PHITag_Filter2")]
        public static List<string> Filter(Dictionary<string, List<string>> filters, bool satisfies, bool excludeMembers)
        {
            return Filter(string.Empty, filters, satisfies, excludeMembers);
        }


        /// <summary>
        /// Filters the tags obeying the criterion.
        /// </summary>
        /// <param name="docName">Name of the document to be filtered.</param>
        /// <param name="filters">Criterion used to filter the tags.</param>
        /// <param name="satisfies">Determines the filter behavior.</param>
        /// <param name="excludeMembers">When true, extract members of tags.</param>
        /// <returns>A list with the names of the matching tags.</returns>
        [DrasaLin("List<string> Filter(string docName, Dictionary<string, List<string>> filters, bool satisfies, bool excludeMembers)", "PHIFunctionLibrary_PHITag_Filter3")]
        public static List<string> Filter(string docName, Dictionary<string, List<string>> filters, bool satisfies, bool excludeMembers)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.Filter(docName, filters, satisfies, excludeMembers);
            }

            // From here on only the editor is involved. The viewer does its own filtering.
            var result = new List<string>();
            List<string> columns = new List<string>() { "NAME", "VALUE", "TYPE", "DESCRIPTION" };
            string strColumns = string.Empty;

            foreach (string column in columns)
            {
                if (!string.IsNullOrEmpty(strColumns))
                {
                    strColumns += ", ";
                }

                strColumns += "'" + column + "'";
            }

            // Unknown keys are only logged here and do not stop the method. FilterUnfold then
            // rejects every tag for them.
            foreach (var filter in filters)
            {
                string param = filter.Key.ToUpper();

                if (!columns.Contains(param))
                {
                    string message = string.Format(StringTable.SVTagsFilter_InvalidParam, filter.Key, strColumns);
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Tags, message);
                }
            }

            foreach (var tagManager in TagManager.Managers)
            {
                // An empty docName searches every tag manager. Otherwise only the manager whose
                // Name is exactly docName is searched.
                if (string.IsNullOrEmpty(docName) || tagManager.Value.Name == docName)
                {
                    FilterUnfold(filters, satisfies, tagManager.Value, ref result, excludeMembers);
                }
            }
            
            // Distinct merges short names that repeat across folders and managers. The ordinal
            // string sort gives scripts a stable order.
            return result.Distinct().OrderBy(oTag => oTag).ToList();
        }

        /// <summary>
        /// A single value passes if any one pattern in the list accepts it, so the patterns are
        /// ORed together. A null value or an empty pattern list always gives false. Every
        /// comparison is case-insensitive because both sides are upper-cased.
        /// </summary>
        private static bool FilterSatisfies(object value, List<string> filters, bool satisfies)
        {
            bool result = false;

            if (value == null)
            {
                return result;
            }

            foreach (var valueFilter in filters)
            {
                //Compares string
                if (valueFilter == "*" || (value.ToString().ToUpper() == valueFilter.ToUpper()) || (!satisfies && value.ToString().ToUpper().Contains(valueFilter.ToUpper())))
                {
                    // "*" alone accepts any non-null value. When satisfies is false, a plain
                    // substring match also counts, so "PUMP" accepts "MAIN_PUMP_1".
                    result = true;
                    break;
                }

                //Compares regex
                //Transform * in a valid regex expression
                if (new Regex(valueFilter.ToUpper().Replace("*", @"(\S*)")).IsMatch(value.ToString().ToUpper()))
                {
                    //If the regex is T_*_*, then we need to account for at least 'T_' in the effective tag name
                    if (valueFilter.StartsWith("*") || value.ToString().ToUpper().StartsWith(valueFilter.Split(new string[] { "*" }, StringSplitOptions.None).First().ToUpper()))
                    {
                        //If the regex is T_*_*, then we need to account for at least '_' at the end of the effective tag name, otherwise regex will fail
                        if (valueFilter.EndsWith("*") || value.ToString().ToUpper().EndsWith(valueFilter.Split(new string[] { "*" }, StringSplitOptions.None).Last().ToUpper()))
                        {
                            // This branch is reached only after the regex, prefix and suffix
                            // checks all pass. Example: "T_*" against "T_PUMP" builds the regex
                            // "T_(\S*)", the text starts with "T_", and the pattern ends in "*",
                            // so the value is accepted.
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks one node of the tag tree and appends the matching names to result. Tags are always
        /// leaves. Vectors and folders are leaves only when excludeMembers is set (and, for
        /// folders, only when they have a parent); otherwise the walk goes down into their
        /// children. The keys of one filter dictionary are ANDed, so a tag must satisfy every key.
        /// </summary>
        private static void FilterUnfold(Dictionary<string, List<string>> filters, bool satisfies, object itemToFold, ref List<string> result, bool excludeMembers)
        {
            if (result == null)
            {
                result = new List<string>();
            }

            var tagToInspect = itemToFold as ITag;
            if (tagToInspect != null)
            {
                // Only the last segment after '/' is matched and stored, so tags with the same
                // short name in different folders or documents give the same entry. The caller's
                // Distinct step merges them.
                string tagName = tagToInspect.Name.ValueString.Split('/').Last();

                // With an empty filter dictionary this stays true, so every tag that is visited is
                // added.
                bool satisfiesFilters = true;
                foreach (var filter in filters)
                {
                    if (!satisfiesFilters)
                    {
                        break;
                    }

                    switch (filter.Key.ToUpper())
                    {
                        case "NAME":
                            if (!FilterSatisfies(tagName, filter.Value, satisfies))
                            {
                                satisfiesFilters = false;
                            }

                            break;
                        case "VALUE":
                            if (!FilterSatisfies(tagToInspect.Value.ValueString, filter.Value, satisfies))
                            {
                                satisfiesFilters = false;
                            }

                            break;
                        case "TYPE":
                            if (!FilterSatisfies(tagToInspect.StringType, filter.Value, satisfies))
                            {
                                satisfiesFilters = false;
                            }

                            break;
                        case "DESCRIPTION":
                            if (!FilterSatisfies(tagToInspect.Description.ValueString, filter.Value, satisfies))
                            {
                                satisfiesFilters = false;
                            }

                            break;
                        // Any key outside NAME, VALUE, TYPE and DESCRIPTION rejects every tag.
                        // Filter only logs such keys and carries on, so one misspelled key gives
                        // an empty result.
                        default:
                            //Puts a false, as the column name is incorrect.
                            satisfiesFilters = false;
                            break;
                    }
                }

                if (satisfiesFilters)
                {
                    result.Add(tagName);
                }
            }
            else
            {
                if (itemToFold is AbstractVector)
                {
                    var vectorToInspect = itemToFold as AbstractVector;

                    // Treated as a leaf, a vector can be matched only by NAME and TYPE. VALUE or
                    // DESCRIPTION keys fall into the default case and exclude it.
                    if (excludeMembers)
                    {
                        //Process as a leaf
                        bool satisfiesFilters = true;
                        foreach (var filter in filters)
                        {
                            if (!satisfiesFilters)
                            {
                                break;
                            }

                            switch (filter.Key.ToUpper())
                            {
                                case "NAME":
                                    if (!FilterSatisfies(vectorToInspect.AtomicName, filter.Value, satisfies))
                                    {
                                        satisfiesFilters = false;
                                    }

                                    break;
                                case "TYPE":
                                    if (!FilterSatisfies(vectorToInspect.StringType, filter.Value, satisfies))
                                    {
                                        satisfiesFilters = false;
                                    }

                                    break;
                                default:
                                    //Puts a false, as the column name is incorrect.
                                    satisfiesFilters = false;
                                    break;
                            }
                        }

                        if (satisfiesFilters)
                        {
                            result.Add(vectorToInspect.AtomicName);
                        }
                    }
                    else
                    {
                        //Process like a branch
                        vectorToInspect.Reset();
                        while (vectorToInspect.MoveNext())
                        {
                            var currentElement = vectorToInspect.Current;
                            FilterUnfold(filters, satisfies, currentElement, ref result, excludeMembers);
                        }
                    }
                }
                else if (itemToFold is TagManager)
                {
                    //Item is a folder
                    var folderToInspect = itemToFold as TagManager;

                    // Top-level managers have no parent, so they are always walked through as
                    // branches, even with excludeMembers, and their own names are never added.
                    if (folderToInspect.GetParent() != null && excludeMembers)
                    {
                        //Process as a leaf
                        bool satisfiesFilters = true;
                        foreach (var filter in filters)
                        {
                            if (!satisfiesFilters)
                            {
                                break;
                            }

                            switch (filter.Key.ToUpper())
                            {
                                case "NAME":
                                    if (!FilterSatisfies(folderToInspect.AtomicName, filter.Value, satisfies))
                                    {
                                        satisfiesFilters = false;
                                    }

                                    break;
                                case "TYPE":
                                    if (!FilterSatisfies(folderToInspect.StringType, filter.Value, satisfies))
                                    {
                                        satisfiesFilters = false;
                                    }

                                    break;
                                default:
                                    //Puts a false, as the column name is incorrect.
                                    satisfiesFilters = false;
                                    break;
                            }
                        }

                        if (satisfiesFilters)
                        {
                            result.Add(folderToInspect.AtomicName);
                        }
                    }
                    else
                    {
                        //Process like a branch
                        IList<object> collectionToInspect = folderToInspect.Tags;
                        // Each child is cast with "as". A child that is not an ITypeString comes
                        // through as null and matches none of the branches, so it adds nothing.
                        for (int i = 0; i < collectionToInspect.Count; i++)
                        {
                            var tag = collectionToInspect[i] as ITypeString;
                            FilterUnfold(filters, satisfies, tag, ref result, excludeMembers);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method resposabel for starting the tag(s) simulation. This will remove the
        /// dynamic tag form the vector, calculate the new value and add up this new 
        /// dynamic tag with another name.
        /// </summary>
        /// <param name="tagName">
        /// Is the name of the tag which must be simulated.
        /// </param>
        [DrasaLin("void StartTagSimulation(string tagName)", "PHIFunctionLibrary_PHITag_StartTagSimulation")]
        public static void StartTagSimulation(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                // The same call starts or stops simulation; true means start.
                ViewerTagManager.StartStopTagSimulation(tagName, true);
                return;
            }

            TagManager.StartStopTagSimulation(tagName, true);
        }

        /// <summary>
        /// Method resposabel for stopping the tag(s) simulation.
        /// </summary>
        /// <param name="tagName">Is the name of the tag which must be
        /// finished simulating.</param>
        [DrasaLin("void StopTagSimulation(string tagName)", "PHIFunctionLibrary_PHITag_StopTagSimulation")]
        public static void StopTagSimulation(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                // false means stop.
                ViewerTagManager.StartStopTagSimulation(tagName, false);
                return;
            }

            TagManager.StartStopTagSimulation(tagName, false);
        }

        /// <summary>
        /// Method resposabel for unsubscribing a tag from a communication driver. The tag can
        /// still be used by the project, but it will no longer be updated by the communication
        /// driver.
        /// </summary>
        /// <param name="tagName">Is the name of the tag which must be removed.</param>
        [DrasaLin("void RemoveTagCommunication(string tagName)", "PHIFunctionLibrary_PHITag_RemoveTagCommunication")]
        public static void RemoveTagCommunication(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                ViewerTagManager.RemoveTagCommunication(tagName);
                return;
            }

            TagManager.RemoveTagCommunication(tagName);
        }

        /// <summary>
        /// Create a tag collection given its name.
        /// </summary>
        /// <param name="docName">Name of the tag collection.</param>
        /// <returns>True if the tag collection is created, or false otherwise.</returns>
        [DrasaLin("bool Create(string docName)", "PHIFunctionLibrary_PHITag_Create")]
        public static bool Create(string docName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.Create(docName);
            }
            else
            {
                // The editor call always passes true as its second argument. The viewer overload
                // takes only the name.
                return TagManager.Create(docName, true);
            }
        }

        /// <summary>
        /// Create a tag given its name.
        /// </summary>
        /// <param name="docName">Name of the tag collection.</param>
        /// <param name="tagName">Name of the tag to be created.</param>
        /// <param name="type">Type of the tag to be created.</param>
        /// <returns>True if the tag is created, or false otherwise.</returns>
        [DrasaLin("bool CreateTag(string docName, string tagName, string type)", "PHIFunctionLibrary_PHITag_CreateTag")]
        public static bool CreateTag(string docName, string tagName, string type)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.CreateTag(docName, tagName, type);
            }
            else
            {
                return TagManager.CreateTag(docName, tagName, type);
            }
        }

        /// <summary>
        /// Create a array type tag.
        /// </summary>
        /// <param name="tagName">Name of the tag to be created.</param>
        /// <param name="type">Type of the tag to be created.</param>
        /// <returns>True if the tag is created, or false otherwise.</returns>
        [DrasaLin("bool CreateArray(string docName, string tagName, string type, int dim1, int dim2, int dim3)", "PHIFunctionLibrary_PHITag_CreateArray")]
        public static bool CreateArray(string docName, string tagName, string type, int dim1, int dim2, int dim3)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.CreateArray(docName, tagName, type, dim1, dim2, dim3);
            }
            else
            {
                return TagManager.CreateArray(docName, tagName, type, dim1, dim2, dim3);
            }
        }
        
        /// <summary>
        /// Create a dynamic tag given its name.
        /// </summary>
        /// <param name="docName">Name of the tag collection.</param>
        /// <param name="tagName">Name of the dynamic tag.</param>
        /// <param name="type">Type of the tag to be created.</param>
        /// <returns>True if the tag is created, or false otherwise.</returns>
        [DrasaLin("bool CreateDynamicTag(string docName, string tagName, string type)", "PHIFunctionLibrary_PHITag_CreateDynamicTag")]
        public static bool CreateDynamicTag(string docName, string tagName, string type)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.CreateDynamicTag(docName, tagName, type);
            }
            else
            {
                return TagManager.CreateDynamicTag(docName, tagName, type);
            }
        }

        /// <summary>
        /// Delete a tag given its name.
        /// </summary>
        /// <param name="tagName">Name of the tag.</param>
        /// <returns>True if the tag is deleted, or false otherwise.</returns>
        [DrasaLin("bool DeleteTag(string tagName)", "PHIFunctionLibrary_PHITag_DeleteTag")]
        public static bool DeleteTag(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.DeleteTag(tagName);
            }
            else
            {
                return TagManager.DeleteTag(tagName);
            }
        }

        /// <summary>      
        /// Get History info from side panel properties list             
        /// </summary>                                                  
        [DrasaLin("List<string> GetHistoryInfo(string tagName)", "PHIFunctionLibrary_PHITag_GetHistoryInfo")]
        public static List<string> GetHistoryInfo(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.GetHistoryInfo(tagName);
            }

            return HistoryEditor.Utils.HistoryUtil.GetHistoryInfo(tagName);
        }

        /// <summary>      
        /// Get Alarm History info from side panel properties list             
        /// </summary>                                                  
        [DrasaLin("List<string> GetAlarmHistoryInfo(string tagName)", "PHIFunctionLibrary_PHITag_GetAlarmHistoryInfo")]
        public static List<string> GetAlarmHistoryInfo(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.GetAlarmHistoryInfo(tagName);
            }

            return AlarmsEditor.Util.AlarmsUtil.GetAlarmHistoryInfo(tagName);
        }

        /// <summary>      
        /// Get Communication info from side panel properties list             
        /// </summary>                                                  
        [DrasaLin("List<string> GetCommunicationInfo(string tagName)", "PHIFunctionLibrary_PHITag_GetCommunicationInfo")]
        public static List<string> GetCommunicationInfo(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.GetCommunicationInfo(tagName);
            }

            return TagManager.GetCommunicationInfo(tagName);
        }

        /// <summary>      
        /// Get Alarm info from side panel properties list             
        /// </summary>                                                  
        [DrasaLin("List<string> GetAlarmInfo(string tagName)", "PHIFunctionLibrary_PHITag_GetAlarmInfo")]
        public static List<string> GetAlarmInfo(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.GetAlarmInfo(tagName);
            }

            return TagManager.GetAlarmInfo(tagName);
        }

        /// <summary>      
        /// Get Triggers info from side panel properties list             
        /// </summary>                                                  
        [DrasaLin("List<string> GetTriggersInfo(string tagName)", "PHIFunctionLibrary_PHITag_GetTriggersInfo")]
        public static List<string> GetTriggersInfo(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.GetTriggersInfo(tagName);
            }

            return EventsEditor.Utils.EventsUtil.GetTriggersInfo(tagName);
        }

        /// <summary>    
        /// Get Simulation info from side panel properties list             
        /// </summary>                                                  
        [DrasaLin("List<string> GetSimulationInfo(string tagName)", "PHIFunctionLibrary_PHITag_GetSimulationInfo")]
        public static List<string> GetSimulationInfo(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.GetSimulationInfo(tagName);
            }

            return TagManager.GetSimulationInfo(tagName);
        }

        /// <summary>      
        /// Get list of tags for a specif Tag collection
        /// </summary>                                                  
        [DrasaLin("List<string> GetListOfTags(string docName)", "PHIFunctionLibrary_PHITag_GetListOfTags")]
        public static List<string> GetListOfTags(string docName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.GetListOfTags(docName);
            }

            return TagManager.GetListOfTags(docName);
        }

        /// <summary>
        /// Create a tags group given its name.
        /// </summary>
        /// <param name="groupName">Name of the tags group.</param>
        /// <returns>True if the tag group is created, or false otherwise.</returns>
        [DrasaLin("bool CreatesTagGroup(string groupName)", "PHIFunctionLibrary_CreateTagsGroup")]
        public static bool CreateTagsGroup(string groupName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.CreateTagsGroup(groupName);
            }
            else
            {
                return TagsGroupEditor.Util.TagsGroupUtil.CreateTagsGroup(groupName);
            }
        }

        /// <summary>
        /// Delete a tag group given its name.
        /// </summary>
        /// <param name="groupName">Name of the tag group.</param>
        /// <returns>True if the tag group is deleted, or false otherwise.</returns>
        [DrasaLin("bool DeleteTagsGroup(string groupName)", "PHIFunctionLibrary_DeleteTagsGroup")]
        public static bool DeleteTagsGroup(string groupName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.DeleteTagsGroup(groupName);
            }
            else
            {
                return TagsGroupEditor.Util.TagsGroupUtil.DeleteTagsGroup(groupName);
            }
        }

        /// <summary>
        /// Get a list of tags from the tag group.
        /// </summary>
        /// <param name="groupName">Name of the tag group.</param>
        /// <returns>List with the tags name.</returns>
        [DrasaLin("List<string> GetTagsFromGroup(string groupName)", "PHIFunctionLibrary_GetTagsFromGroup")]
        public static List<string> GetTagsFromGroup(string groupName)
        {
            // The editor passes false and the viewer passes true as the second argument to
            // GetTagsFromGroup.
            if (!ViewerTagManager.IsRunning)
            {
                return TagsGroupEditor.Util.TagsGroupUtil.GetTagsFromGroup(groupName, false);
            }
            else
            {
                return ViewerTagManager.GetTagsFromGroup(groupName, true);
            }
        }

        /// <summary>
        /// Add a tag to a specific tag group.
        /// </summary>
        /// <param name="groupName">Name of the tag group.</param>
        /// <param name="tagName">Name of the tag to be added.</param>
        /// <returns>True, if the tag is added, false otherwise.</returns>
        [DrasaLin("bool AddTagsToGroup(string groupName, string tagName)", "PHIFunctionLibrary_AddTagsToGroup")]
        public static bool AddTagsToGroup(string groupName, string tagName)
        {
            // The single-tag form wraps the name in a list so both overloads use the same path.
            List<string> tagsName = new List<string>();
            tagsName.Add(tagName);
            return AddTagsToGroup(groupName, tagsName);
        }

        /// <summary>
        /// Add a list of tags to a specific tag group.
        /// </summary>
        /// <param name="groupName">Name of the tag group.</param>
        /// <param name="tagsName">Names of the tags to be added.</param>
        /// <returns>True, if the tags are added, false otherwise.</returns>
        [DrasaLin("bool AddTagsToGroup(string groupName, List<string> tagsName)", "PHIFunctionLibrary_AddTagsToGroup1")]
        public static bool AddTagsToGroup(string groupName, List<string> tagsName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.AddTagsToGroup(groupName, tagsName);
            }
            else
            {
                return TagsGroupEditor.Util.TagsGroupUtil.AddTagsToGroup(groupName, tagsName);
            }
        }

        /// <summary>
        /// Remove a tag from a specific tag group.
        /// </summary>
        /// <param name="groupName">Name of the tag group.</param>
        /// <param name="tagName">Name of the tag to be removed.</param>
        /// <returns>True, if the tag is removed, false otherwise.</returns>
        [DrasaLin("bool RemoveTagsFromGroup(string groupName, string tagName)", "PHIFunctionLibrary_RemoveTagsFromGroup")]
        public static bool RemoveTagsFromGroup(string groupName, string tagName)
        {
            // The single-tag form wraps the name in a list so both overloads use the same path.
            List<string> tagsName = new List<string>();
            tagsName.Add(tagName);
            return RemoveTagsFromGroup(groupName, tagsName);
        }

        /// <summary>
        /// Remove a list of tags from a specific tag group.
        /// </summary>
        /// <param name="groupName">Name of the tag group.</param>
        /// <param name="tagsName">Name of the tag to be removed.</param>
        /// <returns>True, if the tag is removed, false otherwise.</returns>
        [DrasaLin("bool RemoveTagsFromGroup(string groupName, List<string> tagsName)", "PHIFunctionLibrary_RemoveTagsFromGroup1")]
        public static bool RemoveTagsFromGroup(string groupName, List<string> tagsName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.RemoveTagsFromGroup(groupName, tagsName);
            }

            return TagsGroupEditor.Util.TagsGroupUtil.RemoveTagsFromGroup(groupName, tagsName);
        }

        /// <summary>
        /// Get a list of the alarm properties 
        /// </summary>
        /// <param name="docName">Name of the tag.</param>
        /// <returns>List of the alarm properties.</returns>
        [DrasaLin("List<string> GetAlarmConfig(string tagName)", "PHIFunctionLibrary_SVTag_GetAlarmConfig")]
        public static List<string> GetAlarmConfig(string docName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.GetAlarmConfig(docName);
            }

            return AlarmsEditor.Util.AlarmsUtil.GetAlarmConfig(docName);
        }

        /// <summary>
        /// Set a tag's alarm properties
        /// </summary>
        /// <param name="docName">Name of the document to be filtered.</param>
        /// <param name="saveType">Indicate if it should be save in project or driver  (0 == project, 1 == driver).</param>
        /// <param name="connItem">Indicate which it must use(used in case the save type be for driver).</param>
        /// <returns>True, if the tag properties were been changed, false otherwise.</returns>
        [DrasaLin("bool SetAlarmConfig(string docName, int saveType, string connItem)", "PHIFunctionLibrary_SVTag_SetAlarmConfig")]
        public static bool SetAlarmConfig(string docName, int saveType, string connItem)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.SetAlarmConfig(docName, saveType, connItem);
            }

            return AlarmsEditor.Util.AlarmsUtil.SetAlarmConfig(docName, saveType, connItem);
        }

        /// <summary>
        /// Get a list of the save properties 
        /// </summary>
        /// <param name="tagName">Tag to Get Save props.</param>
        /// <returns>List of the save properties.</returns>
        [DrasaLin("List<string> GetSaveHist(string tagName)", "PHIFunctionLibrary_SVTag_GetSaveHist")]
        public static List<string> GetSaveHist(string tagName)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.GetSaveHist(tagName);
            }

            // The editor path always passes true as the second argument.
            return AlarmsEditor.Util.AlarmsUtil.GetSaveHist(tagName, true);
        }

        /// <summary>
        /// Set a tag's save properties
        /// </summary>
        /// <param name="tagName">Name of the tag that will have save properties set.</param>
        /// <param name="saveAlarmHist">True if should save alarm history.</param>
        /// <param name="daysToKeep">Number of days that are keeped.</param>
        /// <returns>True, if the tag properties were been changed, false otherwise.</returns>
        [DrasaLin("bool SetSaveHist(string tagName, bool saveAlarmHist, int daysToKeep)", "PHIFunctionLibrary_SVTag_SetSaveHist")]
        public static bool SetSaveHist(string tagName, bool saveAlarmHist, int daysToKeep)
        {
            if (ViewerTagManager.IsRunning)
            {
                return ViewerTagManager.SetSaveHist(tagName, saveAlarmHist, daysToKeep);
            }

            // The editor path always passes null as the last argument.
            return AlarmsEditor.Util.AlarmsUtil.SetSaveHist(tagName, saveAlarmHist, daysToKeep, null);
        }

        /// <summary>
        /// Get a list of Notifications
        /// </summary>
        /// <param name="groupName">Group name.</param>
        /// <returns>List of Dictionaries of the notifications properties.</returns>
        [DrasaLin("List<Dictionary<string, string>> GetNotificationInfo(string tagGroupName)", "PHIFunctionLibrary_SVTag_GetNotificationInfo")]
        public static List<Dictionary<string, string>> GetNotificationInfo(string groupName)
        {
            // The viewer or editor source only changes where the data comes from. The shape
            // returned is one dictionary per notification in either case.
            if (!ViewerTagManager.IsRunning)
            {
                return TagsGroupEditor.Util.TagsGroupUtil.GetNotificationInfoAsDictionaryList(groupName);
            }

            return ViewerTagManager.GetNotificationInfo(groupName);
        }

        /// <summary>
        /// Get a list of the notification's info.
        /// </summary>
        /// <param name="groupName">Group name.</param>
        /// <param name="notificationAlias">The notification alias</param>
        /// <returns>List notification's info.</returns>
        [DrasaLin("Dictionary<string, string> GetNotificationInfo(string tagGroupName, string notificationAlias)", "PHIFunctionLibrary_SVTag_GetNotificationInfo1")]
        public static Dictionary<string, string> GetNotificationInfo(string groupName, string notificationAlias)
        {
            if (!ViewerTagManager.IsRunning)
            {
                return TagsGroupEditor.Util.TagsGroupUtil.GetNotificationInfoAsDictionary(groupName, notificationAlias);
            }

            return ViewerTagManager.GetNotificationInfo(groupName, notificationAlias);
        }

        /// <summary>
        /// Create a notification in the tag group.
        /// </summary>
        /// <param name="groupName">Group name.</param>
        /// <param name="alias">Notification alias.</param>
        /// <param name="properties">Dictionary with notification properties.</param>
        /// <returns>Result of the success or failure of performing the operation.</returns>
        [DrasaLin("int CreateNotification(string groupName, string alias, Dictionary<string, string> properties)", "PHIFunctionLibrary_SVTag_CreateNotification")]
        public static int CreateNotification(string groupName, string alias, Dictionary<string, string> properties)
        {
            if (!ViewerTagManager.IsRunning)
            {
                return TagsGroupEditor.Util.TagsGroupUtil.CreateNotification(groupName, alias, properties);
            }

            return ViewerTagManager.CreateNotification(groupName, alias, properties);
        }

        /// <summary>
        /// Deletes a notification from a tag group
        /// </summary>
        /// <param name="groupName">Tag group name where notification is located.</param>
        /// <param name="alias">Alias of the notification.</param>
        /// <returns>Result of the success or failure of performing the operation.</returns>
        [DrasaLin("int DeleteNotification(string groupName, string alias)", "PHIFunctionLibrary_SVTag_DeleteNotification")]
        public static int DeleteNotification(string groupName, string alias)
        {
            if (!ViewerTagManager.IsRunning)
            {
                return TagsGroupEditor.Util.TagsGroupUtil.DeleteNotification(groupName, alias);
            }

            return ViewerTagManager.DeleteNotification(groupName, alias);
        }

        #endregion

        #region [ * Bit Functions * ]

        /// <summary>
        /// Gets the bit value from the operand selected.
        /// </summary>
        /// <param name="operand"> Is the operand (value) whose will have it's bit value fetched.</param>
        /// <param name="bitPosition"> Is the bit's index counting from right to left (starts in 0) in the operand.</param>
        /// <returns> Returns the boolean value (true or false) of the bit according to the given operand.</returns>
        [DrasaLin("bool GetBit(uint operand, int bitPosition)", "PHIFunctionLibrary_SVTags_GetBit1")]
        public static bool GetBit(uint operand, int bitPosition)
        {
            // C# uses only the low five bits of an int shift count, so bitPosition 32 tests bit 0
            // and 33 tests bit 1. For bit 31, 1 << 31 is int.MinValue. The uint & int expression
            // is widened to long, and 0x80000000 still gives a non-zero result, so bit 31 reads
            // correctly.
            return (operand & (1 << bitPosition)) != 0;
        }

        /// <summary>
        /// Gets the bit value from the operand selected.
        /// </summary>
        /// <param name="operand"> Is the operand (signed value) whose will have it's bit value fetched.</param>
        /// <param name="bitPosition"> Is the bit's index counting from right to left (starts in 0) in the operand.</param>
        /// <returns> Returns the boolean value (true or false) of the bit according to the given operand.</returns>
        [DrasaLin("bool GetBit(int operand, int bitPosition)", "PHIFunctionLibrary_SVTags_GetBit2")]
        public static bool GetBit(int operand, int bitPosition)
        {
            // Same shift rule as the uint overload. For a negative operand such as -1, every
            // position from 0 to 31 returns true.
            return (operand & (1 << bitPosition)) != 0;
        }

        /// <summary>
        /// Sets the bit value from the operand selected.
        /// </summary>
        /// <param name="operand"> Is the operand (value) whose will have it's bit value replaced.</param>
        /// <param name="bitValue"> Is the bit that will replace the [bitPosition](nth) bit into 
        /// the [operand](unsigned value).</param>
        /// <param name="bitPosition"> Is the bit's index counting from right to left (starts in 0) in the [operand](signed value).</param>
        /// <returns> Returns the new value of the operand.</returns>
        [DrasaLin("uint SetBit(uint operand, bool bitValue, int bitPosition)", "PHIFunctionLibrary_SVTags_SetBit1")]
        public static uint SetBit(uint operand, bool bitValue, int bitPosition)
        {
            if (bitValue == true)
            {
                // The shift count wraps modulo 32, so bitPosition 35 sets bit 3. Example:
                // SetBit(0u, true, 3) returns 8.
                operand |= (uint)(1 << bitPosition);
            }
            else
            {
                // The mask is cast to uint before it is inverted. Example: clearing bit 0 of 7u
                // gives 6u.
                operand &= ~((uint)(1 << bitPosition));
            }

            return operand;
        }

        /// <summary>
        /// Sets the bit value from the operand selected.
        /// </summary>
        /// <param name="operand"> Is the operand (value) whose will have it's bit value replaced.</param>
        /// <param name="bitValue"> Is the bit that will replace the [bitPosition](nth) bit into the operand.</param>
        /// <param name="bitPosition"> Is the bit's index counting from right to left (starts in 0) in the operand.</param>
        /// <returns> Returns the new value of the operand.</returns>
        [DrasaLin("int SetBit(int operand, bool bitValue, int bitPosition)", "PHIFunctionLibrary_SVTags_SetBit2")]
        public static int SetBit(int operand, bool bitValue, int bitPosition)
        {
            if (bitValue)
            {
                // Setting bit 31 makes the result negative. For example, SetBit(0, true, 31)
                // returns int.MinValue.
                operand |= (1 << bitPosition);
            }
            else
            {
                // Example: SetBit(-1, false, 0) returns -2, because only the chosen bit is cleared
                // and the sign bit stays set.
                operand &= ~(1 << bitPosition);
            }

            return operand;
        }

        #endregion
    }
}
