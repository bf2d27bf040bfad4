/*
 * Turns a chart's category headers into flat lists of category names and values. Headers starting
 * with '#' are screen tags that resolve to '@' tag references. ExtractMembers expands each '@'
 * reference into one entry per vector element, or into the viewer's category names at runtime.
 * UpdateCategories rebuilds subscribedTagGroups, which maps each extracted member to the index
 * tags it depends on. RegisterCategories reads that map to queue ChartVectorIndexItem entries, so
 * UpdateCategories must run first. UpdateSerie lines a serie's semicolon-separated values up with
 * the expanded categories, and SetCategories and the change handler signal "Categories" changes
 * outside undo/redo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

using WPFHelpers.Collections;

using Kernel.Tag;
using Kernel.Helpers;

using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;

#pragma warning disable 660, 661
namespace Editors.PropertyObjects
{
    /// <summary>
    /// Classe permettant de gérer la configuration des charts.
    /// Une configuration est définit par des axes, une largeur, un titre et des courbes
    /// </summary>
    public partial class PropChartConfig : AbstractPropertyContainer, IComparable, ICloneable, IDisposable, System.ComponentModel.IDataErrorInfo, IScreenTagProperty
    {
        #region Event Handler(s)

        /// <summary>
        /// Evènement signalant le changement des catégories.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertyChanged(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            // No "Categories" change is signalled while undo/redo is replaying or while
            // RemovingChangingCategory is set.
            if (!InUndoRedo)
            {
                if (RemovingChangingCategory)
                    return;

                SetChanging("Categories");
            }
        }
        #endregion

        #region Export Function(s)
        /// <summary>
        /// Met à jour les index de tableaux utilisés dans l'export 
        /// </summary>
        /// <param name="collection"></param>
        public void SetCategories(PHIObservableCollectionWpf<ChartValue> collection)
        {
            // Nothing is signalled or replaced when the incoming collection matches the current
            // one item by item.
            if (!IsCategoriesEquals(collection))
            {
                // Only SetChanging is suppressed during a removal or undo/redo; SetChanged still
                // follows every actual replacement.
                if (!RemovingChangingCategory && !InUndoRedo)
                    SetChanging("Categories");
                Categories.SetCollection(collection);
                SetChanged("Categories");
            }
        }
        #endregion

        #region Public Method(s)
        /// <summary>
        /// Vérifie si les catégories sont égales ou non
        /// </summary>
        /// <param name="oFiels"></param>
        /// <returns></returns>
        public bool IsCategoriesEquals(PHIObservableCollectionWpf<ChartValue> oFiels)
        {
            // A null collection or one of a different length counts as different. Otherwise order
            // matters, because items are compared with CompareTo at the same index.
            if (oFiels == null || oFiels.Count != this.Categories.Count)
                return false;
            for (int i = 0; i < oFiels.Count; i++)
            {
                if (oFiels[i].CompareTo(this.Categories[i]) != 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Met à jour les catégories d'un chart
        /// </summary>
        /// <returns>Tableau d'entier qui est composé des valeurs plus l'index de la valeur</returns>
        public Collection<ChartValue> UpdateCategories()
        {
            // Collects the extracted members of every category, in category order, as the loop
            // proceeds.
            object[] oCategories = new object[0];
            // Rebuilt from scratch on each call; RegisterCategories later looks tag names up in
            // it.
            subscribedTagGroups = new Dictionary<string, Dictionary<string, ITagProperty>>();
            // Maps each header after index substitution back to its original form, which is later
            // copied into HeaderWithAt.
            Dictionary<string, string> dicHeaderBeforeRuntimeModif = new Dictionary<string, string>();
            foreach (ChartValue item in this.Categories)
            {
                string sHeader = item.Header;
                Dictionary<string, ITagProperty> oMembersProperties = new Dictionary<string, ITagProperty>();
                // A screen tag that resolves to an empty name leaves the header empty, so the '@'
                // branch is skipped.
                if (sHeader.StartsWith("#"))
                {
                    sHeader = GetScreenTag(sHeader);
                    if (!string.IsNullOrEmpty(sHeader))
                        sHeader = "@" + sHeader;
                }
                if (sHeader.StartsWith(@"@"))
                {
                    #region header dynamique
                    // Applies only to indexed headers that hold a second '@' past position 1, such
                    // as "@ARR[@IDX]".
                    if (sHeader.Contains('[') && sHeader.LastIndexOf('@') > 1)
                    {
                        string[] splitedHeader = sHeader.Split('.');
                        if (splitedHeader != null)
                        {
                            string newHeader = string.Empty;
                            foreach (string element in splitedHeader)
                            {
                                if (element.Contains('@') && element.Contains('['))
                                {
                                    // Takes the text between '[' and the last character. For
                                    // "@ARR[@IDX]", IndexOf('[') is 4 and Length is 10, so
                                    // Substring(5, 4) yields "@IDX".
                                    string sVectorIndexAlarmHeader = element.Substring(element.IndexOf('[') + 1, element.Length - element.IndexOf('[') - 2);

                                    // Uses the viewer's tag manager while it runs, otherwise the
                                    // design TagManager. Properties are keyed by tag key name, and
                                    // the first one found for a name is kept.
                                    foreach (System.Collections.Generic.KeyValuePair<ServiceCommonTypes.Tags.TagKey, ITagProperty> memberKey in (ViewerTagManager.IsRunning ? ViewerTagManager.GetTagsPropertiesFromTagName(sVectorIndexAlarmHeader) : TagManager.GetTagsPropertiesFromTagName(sVectorIndexAlarmHeader)))
                                    {
                                        var key = memberKey.Key.Name;
                                        if (!oMembersProperties.ContainsKey(key))
                                            oMembersProperties.Add(key, memberKey.Value);
                                    }
                                }
                                newHeader += ((string.IsNullOrEmpty(newHeader) ? "" : ".") + element);

                            }
                            // The header is upper-cased before each "@"+key is replaced by that
                            // index tag's current ValueString. For example, "@ARR[@IDX]" with IDX
                            // at "3" becomes "@ARR[3]".
                            newHeader = newHeader.ToUpper();
                            foreach (var member in oMembersProperties)
                            {
                                newHeader = newHeader.Replace("@" + member.Key, member.Value.ValueString);
                            }
                            // Dictionary.Add throws if two categories resolve to the same header.
                            dicHeaderBeforeRuntimeModif.Add(newHeader, sHeader);
                            sHeader = newHeader;
                        }
                    }
                    #endregion

                    // When the header names a dynamically sized vector, its size property is
                    // subscribed under the upper-cased header.
                    ITagProperty oTagVectorProperty = (ViewerTagManager.IsRunning ? ViewerTagManager.GetDynamicVectorSize(sHeader) : TagManager.GetDynamicVectorSize(sHeader));
                    if (oTagVectorProperty != null)
                    {
                        AddTagToSubscribe(sHeader.ToUpper(), oTagVectorProperty);
                    }
                }

                List<object> memberValues = new List<object>();
                if (oCategories != null)
                {
                    memberValues.AddRange(oCategories);
                }
                // Every extracted member, upper-cased, maps to this category's index tags, which
                // are an empty dictionary for plain headers. On a duplicate member the first
                // category's mapping stays.
                List<object> members = ExtractMembers(sHeader);
                foreach (object member_ in members)
                {
                    if (!subscribedTagGroups.ContainsKey(member_.ToString().ToUpper()))
                        subscribedTagGroups.Add(member_.ToString().ToUpper(), oMembersProperties);
                }
                memberValues.AddRange(members);
                oCategories = memberValues.ToArray();
            }

            Collection<ChartValue> oValues = new Collection<ChartValue>();
            for (int index = 0; index < oCategories.Length; index++)
            {
                string value = oCategories[index].ToString();
                ChartValue oChartValue = new ChartValue(value);
                // HeaderWithAt is set only when an extracted value equals a resolved header, for
                // instance when ExtractMembers fell back to returning the header itself.
                if (dicHeaderBeforeRuntimeModif.ContainsKey(value))
                {
                    oChartValue.HeaderWithAt = dicHeaderBeforeRuntimeModif[value];
                }
                oValues.Add(oChartValue);
            }
            return oValues;
        }

        public List<object> RegisterCategories(Serie serie)
        {
            // IndexOf returns -1 when the serie is not in Series, and that index is passed on to
            // every cell and vector-index item.
            int iSerieIndex = this.Series.IndexOf(serie);
            IEnumerator<ChartValue> valuesEnumerator = serie.CategoryValues.GetEnumerator();
            List<object> categoriesValues = new List<object>();
            int iCategorieIndex = 0;
            while (valuesEnumerator.MoveNext())
            {
                ChartValue cValue_ = valuesEnumerator.Current;
                string value_ = cValue_.Header;

                // Unlike UpdateCategories, an empty screen tag name still yields "@" here.
                if (value_.StartsWith('#'.ToString()))
                {
                    value_ = "@" + GetScreenTag(value_);
                }
                if (value_.StartsWith('@'.ToString()))
                {
                    string sTagName;
                    string sMemberKey;
                    ITagProperty oTag = GetTagPropertyForScreen(value_, out sTagName, out sMemberKey);
                    if (oTag != null)
                    {
                        // The cell value replaces the tag reference; the "as string" cast gives
                        // null when GetCellValue returns anything other than a string.
                        value_ = GetCellValue(iSerieIndex, iCategorieIndex, value_, sTagName, oTag, COLUMN_CATEGORY_TYPE, ProjectSettingsHandler.Decimals) as string;
                        if (subscribedTagGroups.ContainsKey(sTagName))
                        {
                            foreach (KeyValuePair<string, ITagProperty> member in subscribedTagGroups[sTagName])
                            {
                                // One item is queued per index tag recorded for this tag in
                                // UpdateCategories, and vectorIndexValue is created on first use.
                                ChartVectorIndexItem oVectorIndexItem = new ChartVectorIndexItem(member.Key, cValue_.HeaderWithAt, member.Value, iSerieIndex, iCategorieIndex, COLUMN_VECTOR_INDEX_CATEGORY);
                                if (vectorIndexValue == null)
                                    vectorIndexValue = new List<ChartVectorIndexItem>();
                                vectorIndexValue.Add(oVectorIndexItem);
                            }
                        }
                    }                    
                    // Counts only '@' categories. For "A", "@T1", "B", "@T2", T1 gets index 0 and
                    // T2 gets index 1.
                    iCategorieIndex++;

                }
                // Literal categories pass through unchanged, so the result keeps one entry per
                // category value in order.
                categoriesValues.Add(value_);
            }

            return categoriesValues;
        }

        public void UpdateSerie(Serie oSerie)
        {
            #region Categories
            // Flattens all categories into their extracted members, so a vector category adds one
            // slot per element.
            object[] arrayValue = new object[0];
            foreach (ChartValue item in this.Categories)
            {
                List<object> list = new List<object>();
                if (arrayValue != null)
                    list.AddRange(arrayValue);
                list.AddRange(ExtractMembers(item.Header));
                arrayValue = list.ToArray();
            }
            #endregion // Categories

            #region Values
            List<object> memberValues = new List<object>();
            int nCategoriesCount = arrayValue.Count();
            for (int i = 0; i < nCategoriesCount; i++)
            {
                // The first entries of Values are added to DataValues as they are read, though the
                // SetCollection call at the end replaces that list. Slots past the end become "@"
                // when the first value is a tag reference, otherwise "0".
                string[] values = oSerie.Values.Trim().Split(';');
                ChartValue oChartValue;
                if (i < values.Length)
                {
                    oChartValue = new ChartValue(values[i]);
                    oSerie.DataValues.Add(oChartValue);
                }
                else if (values.Length > 0 && values[0].StartsWith('@'.ToString()))
                    oChartValue = new ChartValue('@'.ToString());
                else
                    oChartValue = new ChartValue("0");

                // Each slot adds at least one member, because ExtractMembers never returns an
                // empty list. The list is then cut back to the category count: with 3 categories
                // and a first value "@V" naming a 5-element vector, the first pass already fills
                // all 3 slots.
                memberValues.AddRange(ExtractMembers(oChartValue.Header));
                if (memberValues.Count > nCategoriesCount)
                    memberValues.RemoveRange(nCategoriesCount, memberValues.Count - nCategoriesCount);
            }
            object[] arrayDataValue = memberValues.ToArray();

            // Le nombre de valeurs doit correspondre au nombre de catégories
            if (arrayValue.Length != arrayDataValue.Length)
                return;

            Collection<ChartValue> categories = new Collection<ChartValue>();
            Collection<ChartValue> dataValues = new Collection<ChartValue>();
            // Category names and data values are paired by position into new collections.
            for (int i = 0; i < arrayValue.Length; i++)
            {
                categories.Add(new ChartValue(arrayValue[i].ToString()));
                dataValues.Add(new ChartValue(arrayDataValue[i].ToString()));
            }

            // Both of the serie's collections are replaced together, so they end with equal
            // lengths.
            oSerie.CategoryValues.SetCollection(categories);
            oSerie.DataValues.SetCollection(dataValues);

            #endregion // Values     
        }
        #endregion

        #region Public Static Method(s)

        public static List<object> ExtractMembers(string _tagName, bool returnDouble = false)
        {
            List<object> values = new List<object>();
            // At runtime with the viewer running, '@' names are expanded from the viewer's chart
            // category tag names rather than from the tag tree.
            if (Program.IsRuntime && ViewerTagManager.IsRunning && _tagName.StartsWith(@"@"))
            {
                string[] chartChangedCategoryTagNames = ViewerTagManager.GetChartCategoryTagNames(_tagName);
                if (chartChangedCategoryTagNames != null)
                {
                    foreach (string sName in chartChangedCategoryTagNames)
                    {
                        // Names are normalised to a single leading '@' and, when they contain '/',
                        // to their second segment, so "G/X" becomes "@X".
                        values.Add((sName.StartsWith(@"@") ? "" : @"@") + (sName.Contains('/') ? sName.Split('/')[1] : sName));
                    }
                }
            }
            else
            {
                // Only the first tag the enumerator yields for the name is examined.
                GeneralTagEnumerator tagEnumerator = new GeneralTagEnumerator(_tagName, null);
                if (tagEnumerator.MoveNext())
                {
                    ITypeString typeString = tagEnumerator.FindTag(tagEnumerator.Current);
                    if (typeString != null)
                    {
                        if (typeString is AbstractVector)
                        {
                            AbstractVector vector = typeString as AbstractVector;
                            vector.Reset();

                            while (vector.MoveNext())
                            {
                                ITypeString item = vector.Current;

                                // Iteration stops at the first vector item that is not a tag, so
                                // only the leading run of tags is returned.
                                if (!(item is ITag))
                                    break;

                                // Vector elements give their InitialValue, while a single tag
                                // below gives its current Value.
                                if (returnDouble)
                                    values.Add(((ITag)item).InitialValue.ValueReal);
                                else
                                    values.Add(@"@" + ((ITag)item).Name.ValueString.Split('/')[1]);
                            }
                        }
                        else
                        {
                            // A non-vector tag adds an entry only when doubles are requested;
                            // otherwise the name fallback below applies.
                            if (returnDouble)
                                if (typeString is ITag)
                                    values.Add(((ITag)typeString).Value.ValueReal);
                        }

                    }
                }
                tagEnumerator.Dispose();
                tagEnumerator = null;
            }

            // The list is never empty: without members it holds the input name itself, which is a
            // string even when returnDouble is true.
            if (values.Count == 0)
                values.Add(_tagName);

            return values;
        }
        #endregion
    }
}
#pragma warning restore 660, 661
