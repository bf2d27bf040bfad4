/*
 * Supplies the rows of a tag tree view, where every node holds a RowStruct built from
 * ViewerTagManager lookups. GetChildren resets the shared Rows list, fills it through
 * LoadPropertyRows for scalar nodes or LoadTagChildren for all others, and then yields it.
 * PopulateRowStructRead turns a tag path and a row kind into a RowStruct, first gathering name,
 * value, quality, time stamp and a visibility flag into a five-entry array. The
 * calculateExpression flag is raised only while LoadTagChildren runs, and it changes how names are
 * shortened and where child types come from. Relative names starting with "." or "[" are resolved
 * by walking up the parent rows.
 */
using Aga.Controls.Tree;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DataTreeViewer;
using static Kernel.Helpers.RegularExpressions;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using WPFHelpers.Controls;
using WPFHelpers.Converters;

namespace DataViewer.Tree
{
    [Serializable]
    class TagTreeModel : ITreeModel
    {
        /// <summary>
        /// Replaced by a new list on every GetChildren call, so it holds only the children of the
        /// node last expanded; LoadTagChildren also reads its first entry while filling it.
        /// </summary>
        public List<RowStruct> Rows;

        /// <summary>
        /// True only during LoadTagChildren; GetRowName and PopulateRowStructRead read it to pick
        /// short names and to let vector elements inherit the parent's type string.
        /// </summary>
        private bool calculateExpression;

        /// <summary>
        /// Unlike GetChildren, this takes a TreeNode and reads the RowStruct from its Tag, then
        /// rebuilds the row as a zero-level, non-vector row.
        /// </summary>
        public object GetNode(object o)
        {
            RowStruct row = (RowStruct)((TreeNode)o).Tag;
            // A name starting with a dot has its dots removed before lookup, so ".Level" becomes
            // "Level".
            string tagName = row.tagName.StartsWith(".") ? row.tagName.Replace(".", "") : row.tagName;

            // The lookup returns an int kind that is cast straight to RowStructType;
            // LoadTagChildren treats -1 from the same call as unknown.
            var tag = ViewerTagManager.GetRowStructTypeFromTagName(tagName);
            return PopulateRowStructRead(tagName, (RowStructType)tag, row, false, true);
        }

        /// <summary>
        /// Forces RowStructType.NotDefined, which reaches the last branch of PopulateRowStructRead:
        /// the value is the name itself when it parses as an int, otherwise "Error".
        /// </summary>
        public object GetNodeWithVectorError(object o)
        {
            RowStruct row = (RowStruct)((TreeNode)o).Tag;
            string tagName = row.tagName.StartsWith(".") ? row.tagName.Replace(".", "") : row.tagName;

            return PopulateRowStructRead(tagName, RowStructType.NotDefined, row, false, true);
        }

        /// <summary>
        /// Runs as an iterator, so Rows is reset and refilled only when enumeration starts; a null
        /// node yields nothing, and any other input must be a RowStruct.
        /// </summary>
        public IEnumerable GetChildren(object o)
        {
            this.Rows = new List<RowStruct>();

            if (o != null)
            {
                // Scalars expand into their displayable properties, while structs, vectors and
                // other kinds expand into members listed by the tag manager.
                if (((RowStruct)o).rowType == RowStructType.Scalar)
                {
                    this.LoadPropertyRows(o);
                }
                else
                {
                    this.LoadTagChildren(o);
                }
            }

            foreach (RowStruct item in this.Rows)
            {
                yield return item;
            }
        }

        public void LoadPropertyRows(object o)
        {
            // Only public instance properties carrying ShowOnTagViewerAttribute with Show set
            // become rows, and any the tag type does not index are skipped.
            RowStruct row = (RowStruct)o;
            // Only public instance properties that carry ShowOnTagViewerAttribute with Show set
            // become rows. Any that the tag type does not index are skipped.
            PropertyInfo[] properties = row.type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (PropertyInfo property in properties)
            {
                ShowOnTagViewerAttribute attribute = AttibuteHelpers.GetCustomAttribute<ShowOnTagViewerAttribute>(row.type, property, true);
                if (attribute == null || !attribute.Show)
                    continue;

                // Only the text before the first ';' is the tag path, and a leading '@' expression
                // marker is dropped before lookup.
                string tag = row.tagName.Split(';')[0];
                if (tag.StartsWith("@"))
                    tag = tag.Substring(1);

                if (tag.StartsWith(".") || tag.StartsWith("["))
                {
                    tag = BuildFullTagName(tag, row.parent);
                }

                // The index comes from a fake tag of the tag's type, matched by the upper-cased
                // property name; -1 means this type has no such property.
                int index = ((ITag)ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(tag))).GetPropertyIndex(property.Name.ToUpper());
                if (index == -1)
                    continue;

                string value = "";
                // The property is addressed as path, semicolon, index, for example "Tank1;2"; with
                // no match the value stays empty.
                ITagProperty tagProperty = ViewerTagManager.GetTagProperty(string.Format("{0};{1}", tag, index), false);
                if (tagProperty != null)
                {
                    value = (string)tagProperty.ValueScript;
                }

                // Float values are passed through ExponentialToDoubleConverter with the current
                // thread culture, and the converted object's text replaces the raw value.
                if (row.rowType == RowStructType.Scalar && tagProperty != null && tagProperty.Type == EnumTagType.Float)
                {
                    ExponentialToDoubleConverter exp1 = new ExponentialToDoubleConverter();
                    value = exp1.Convert(value, typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString();
                }

                // The "." prefix lets BuildFullTagName append this name to the parent path;
                // typeof(string) makes HasChildren treat the row as a leaf, and the "Type"
                // property is shown disabled and flagged.
                RowStruct r = new RowStruct
                {
                    parent = row,
                    tag = tagProperty,
                    tagName = "." + property.Name,
                    rowType = RowStructType.Property,
                    value = value,
                    type = typeof(string),
                    isEnabled = property.Name != "Type",
                    isITag = visibility.Hidden.ToString(),
                    isProp = true,
                    IsTypeOrSystemTag = property.Name == "Type" ? true : false,
                    IsZeroLevel = false,
                    isDeleted = visibility.Hidden.ToString()
                };

                this.Rows.Add(r);
            }
        }

        public void LoadTagChildren(object o)
        {
            string tag;
            string[] positionArray;
            int type;

            // Raised before members are built so that each child gets a short name and, under
            // vectors, the parent's type string; lowered again at the end.
            this.calculateExpression = true;

            tag = ((RowStruct)o).tagName;
            if (tag.StartsWith("@"))
                tag = tag.Substring(1);

            if (tag.StartsWith(".") || tag.StartsWith("["))
            {
                tag = BuildFullTagName(tag, ((RowStruct)o).parent);
            }

            positionArray = ViewerTagManager.GetTagMembers(tag);
            if (positionArray != null)
            {
                foreach (string position in positionArray)
                {
                    type = -1;
                    // Struct members each get their own kind lookup; for other parents only the
                    // first member is looked up and the rest reuse the kind of the first row
                    // already added.
                    if (((RowStruct)o).rowType == RowStructType.Struct)
                    {
                        type = ViewerTagManager.GetRowStructTypeFromTagName(position);
                    }
                    else if (this.Rows.Count > 0)
                    {
                        type = (int)this.Rows[0].rowType;
                    }
                    else
                    {
                        type = ViewerTagManager.GetRowStructTypeFromTagName(position);
                    }

                    // An unknown kind leaves the member out of the tree.
                    if (type == -1)
                        continue;

                    // Children are built as vector positions and not zero level, which hides them
                    // through isDeleted and skips the system-tag check.
                    this.Rows.Add(PopulateRowStructRead(position, (RowStructType)type, (RowStruct)o, true, false));
                }
            }

            this.calculateExpression = false;
        }

        /// <summary>
        /// Prepends each ancestor's name until a null parent or one with an empty name, such as a
        /// root from NewNode. Example: ".Level" under ".Tank" under "Plant" under an empty root
        /// gives "Plant.Tank.Level".
        /// </summary>
        private static string BuildFullTagName(string tag, RowStruct parent)
        {
            tag = parent.tagName + tag;
            parent = parent.parent;

            while (parent != null)
            {
                if (string.IsNullOrEmpty(parent.tagName))
                    break;

                tag = parent.tagName + tag;
                parent = parent.parent;
            }

            return tag;
        }

        /// <summary>
        /// For an indexed path like "A.B[3]" the split gives {"A","B","3]"} and, during member
        /// loading, the name "[3]"; for "A.B" it gives "B", or ".B" as a vector position. Outside
        /// member loading the full path is returned, and valuesarray[0] is later used to find the
        /// manager.
        /// </summary>
        private string GetRowName(string position, bool isVectorPosition, out string[] valuesarray)
        {
            if (position.Contains("[") && position.EndsWith("]"))
            {
                valuesarray = position.Split(new char[] { '[', '.' });
                return this.calculateExpression ? "[" + valuesarray[valuesarray.Length - 1] : position;
            }

            valuesarray = position.Split('.');
            if (!this.calculateExpression)
                return position;

            return (isVectorPosition ? "." : string.Empty) + valuesarray[valuesarray.Length - 1];
        }

        private RowStruct PopulateRowStructRead(string position, RowStructType rowtype, RowStruct parent, bool isVectorPosition, bool zeroLevel = true)
        {
            string expression = position;
            string rowStringType;
            string name = "";
            bool isSystemTag = false;
            bool isExpression = false;
            ITagProperty tag = null,
                        tagQuality = null,
                        tagTimeStamp = null;
            List<string> expressionTags = null;
            string[] values;
            string[] valuesarray;
            System.Type type;

            // Elements of vectors and matrices take the parent's type string instead of a separate
            // lookup, but only while members are being loaded.
            if (parent != null && this.calculateExpression
                && (parent.rowType == RowStructType.DynamicVector
                    || parent.rowType == RowStructType.Vector
                    || parent.rowType == RowStructType.Matrix
                    || parent.rowType == RowStructType.Matrix3D)
                && !string.IsNullOrEmpty(parent.rowStringType))
            {
                rowStringType = parent.rowStringType;
            }
            else
            {
                rowStringType = ViewerTagManager.GetTagType(position);
            }

            // The '@' marker is stripped for lookups but put back on tagName at the end;
            // expression still keeps the original text for the Expression branch.
            if (!string.IsNullOrEmpty(position) && position.StartsWith("@"))
            {
                isExpression = true;
                position = position.Substring(1);
            }

            if (rowtype == RowStructType.Struct)
            {
                name = GetRowName(position, isVectorPosition, out valuesarray);
                // Values layout is name, value, quality, time stamp, visibility; containers show
                // their type in the value column and "0" in the time-stamp slot.
                values = new string[] { name, "{ " + rowStringType + " }", "", "0", visibility.Hidden.ToString() };
            }
            else if (rowtype == RowStructType.Scalar)
            {
                name = GetRowName(position, isVectorPosition, out valuesarray);

                // Property keys 0, 3 and 4 are requested and mapped below to value, time stamp and
                // quality.
                Dictionary<int, ITagProperty> properties = ViewerTagManager.GetTagProperties(TagKey.FormatTagName(position), new List<byte> { 0, 3, 4 });
                if (properties.Count > 0)
                {
                    foreach (KeyValuePair<int, ITagProperty> item in properties)
                    {
                        switch (item.Key)
                        {
                            case 0:
                                tag = properties[0];
                                break;
                            case 3:
                                tagTimeStamp = properties[3];
                                break;
                            case 4:
                                tagQuality = properties[4];
                                break;
                        }
                    }

                    // An indexed path whose value property is missing is shown with the
                    // InvalidIndex text instead of a value.
                    if (position.Contains("[") && position.EndsWith("]") && tag == null)
                    {
                        values = new string[] { position, StringTable.InvalidIndex, "", "", "" };
                    }
                    else
                    {
                        string timeStamp = tagTimeStamp != null
                            ? tagTimeStamp.ValueDateTime.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator)
                            : string.Empty;

                        values = new string[]
                        {
                            name,
                            tag != null ? (string)tag.ValueScript : "",
                            tagQuality != null ? (string)tagQuality.ValueScript : "",
                            timeStamp,
                            visibility.Visible.ToString()
                        };

                        // Only zero-level rows are checked for belonging to the system tags
                        // manager, found from the first path segment with any index cut off, or
                        // from the whole path when that segment is empty.
                        if (zeroLevel)
                        {
                            string managerName;
                            if (string.IsNullOrEmpty(valuesarray[0]))
                            {
                                managerName = ViewerTagManager.GetManagerNameFromTagName(position);
                            }
                            else if (valuesarray[0].Contains("["))
                            {
                                managerName = ViewerTagManager.GetManagerNameFromTagName(valuesarray[0].Split('[')[0]);
                            }
                            else
                            {
                                managerName = ViewerTagManager.GetManagerNameFromTagName(valuesarray[0]);
                            }

                            // The comparison is case-insensitive through ToUpper on both sides.
                            isSystemTag = managerName != null ? managerName.ToUpper() == "SystemTags".ToUpper() : false;
                        }
                    }
                }
                else
                {
                    // No properties came back for the path, so the row shows "Error".
                    values = new string[] { name, "Error", "", "", "" };
                }
            }
            else if (rowtype == RowStructType.Vector
                || rowtype == RowStructType.Matrix
                || rowtype == RowStructType.Matrix3D
                || rowtype == RowStructType.DynamicVector)
            {
                name = GetRowName(position, isVectorPosition, out valuesarray);

                // Builds the size text, for example a 3 by 4 Float matrix gives "[3, 4], Float",
                // displayed as "{ [3, 4], Float }".
                string size = "[";
                if (rowtype == RowStructType.DynamicVector || rowtype == RowStructType.Vector)
                {
                    size = size + ViewerTagManager.GetTagSize(position, 0) + "], " + rowStringType;
                }
                else if (rowtype == RowStructType.Matrix)
                {
                    size = size + ViewerTagManager.GetTagSize(position, 0) + ", "
                        + ViewerTagManager.GetTagSize(position, 1) + "], " + rowStringType;
                }
                else
                {
                    size = size + ViewerTagManager.GetTagSize(position, 0) + ", "
                        + ViewerTagManager.GetTagSize(position, 1) + ", "
                        + ViewerTagManager.GetTagSize(position, 2) + "], " + rowStringType;
                }

                if (rowtype == RowStructType.DynamicVector)
                {
                    // A dynamic vector keeps its size property as the row's tag.
                    tag = ViewerTagManager.GetDynamicVectorSize(TagKey.FormatTagName(position));
                }

                values = new string[] { name, "{ " + size + " }", "", "0", visibility.Hidden.ToString() };
            }
            else if (rowtype == RowStructType.Property)
            {
                string value = "";
                ITagProperty property2 = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(position), false);
                if (property2 != null)
                {
                    value = (string)property2.ValueScript;
                }

                tag = property2;
                name = position;
                values = new string[] { name, value, "", "", visibility.Hidden.ToString() };
            }
            else if (rowtype == RowStructType.Expression)
            {
                string result = "";
                try
                {
                    // Each '@' reference matched by ScriptTagSintax is replaced with its current
                    // ValueString and the result is evaluated by DataTable.Compute; text with '@'
                    // but no match leaves the result empty.
                    if (expression.Contains("@"))
                    {
                        if (ScriptTagSintax.IsMatch(expression))
                        {
                            expressionTags = new List<string>();
                            string script = expression;

                            foreach (Match match in ScriptTagSintax.Matches(expression))
                            {
                                string tagReference = match.Value;
                                string tagValue = ViewerTagManager.GetTagProperty(tagReference.Substring(1).ToUpper(), false).ValueString;
                                // Shifts the match offset by how much earlier replacements changed
                                // the length. Example: "@A+@B" with A as "100" becomes "100+@B",
                                // so the second match at 3 moves to 4.
                                int start = match.Index + script.Length - expression.Length;
                                script = script.Substring(0, start) + tagValue + script.Substring(start + match.Length);
                                expressionTags.Add(tagReference);
                            }

                            object computed = new DataTable().Compute(script, "");
                            if (computed != null)
                                result = computed.ToString();
                        }
                    }
                    else
                    {
                        object computed = new DataTable().Compute(position, "");
                        if (computed != null)
                            result = computed.ToString();
                    }
                }
                catch (Exception)
                {
                    result = "Error";
                }

                values = new string[] { position, result, "", "", "" };
            }
            else
            {
                if (int.TryParse(position, out int number))
                {
                    values = new string[] { position, number.ToString(), "", "", "" };
                }
                else
                {
                    values = new string[] { position, "Error", "", "", "" };
                }
            }

            // Float scalars are converted the same way as in LoadPropertyRows.
            if (rowtype == RowStructType.Scalar && !string.IsNullOrEmpty(rowStringType) && rowStringType.Equals(EnumTagType.Float.ToString()))
            {
                ExponentialToDoubleConverter exp1 = new ExponentialToDoubleConverter();
                values[1] = exp1.Convert(values[1], typeof(double), null, Thread.CurrentThread.CurrentCulture).ToString();
            }

            // The type chosen here drives HasChildren: string and null types are leaves, anything
            // else can expand.
            if (rowtype == RowStructType.Property)
            {
                type = typeof(string);
            }
            else if (!string.IsNullOrEmpty(rowStringType) && Enum.IsDefined(typeof(EnumTagType), rowStringType))
            {
                // This check comes before the container checks, so a vector whose type string
                // names an EnumTagType gets the fake tag's type, and the container branches apply
                // only otherwise.
                type = ViewerTagManager.GetFakeTag(rowStringType).GetType();
            }
            else if (rowtype == RowStructType.DynamicVector)
            {
                type = typeof(DynamicVector);
            }
            else if (rowtype == RowStructType.Vector || rowtype == RowStructType.Matrix || rowtype == RowStructType.Matrix3D)
            {
                type = typeof(AbstractVector);
            }
            else if (rowtype == RowStructType.Struct)
            {
                type = typeof(TagManager);
            }
            else
            {
                type = null;
            }

            // IsTypeOrSystemTag marks names ending in ".Type" and system tags; zero-level rows are
            // visible while child rows are hidden through isDeleted.
            RowStruct r = new RowStruct
            {
                parent = parent,
                tag = tag,
                rowType = rowtype,
                rowStringType = rowStringType,
                IsTypeOrSystemTag = (values[0].EndsWith(".Type") | isSystemTag) ? true : false,
                tagName = isExpression ? "@" + values[0] : values[0],
                value = values[1],
                quality = values[2],
                timeStamp = values[3],
                type = type,
                isProp = rowtype.Equals(RowStructType.Property),
                isITag = values[4],
                IsZeroLevel = zeroLevel,
                isDeleted = zeroLevel ? visibility.Visible.ToString() : visibility.Hidden.ToString(),

                expressionTags = expressionTags
            };

            return r;
        }

	    /// <summary>
	    /// Rows with a string type (property rows) or no type are leaves; any other typed row can
	    /// be expanded.
	    /// </summary>
	    public bool HasChildren(object o)
		{
			if (o == null)
			{
				return false;
			}
			else if (((RowStruct)o).type == typeof(string))
			{
				return false;
			}

			return ((RowStruct)o).type != null;
		}

		/// <summary>
		/// Builds an empty-named root at level zero, which IsEmpty reports as empty and
		/// BuildFullTagName stops at.
		/// </summary>
		public object NewNode()
		{
			return new RowStruct
			{
				tagName = string.Empty,
				timeStamp = string.Empty,
				isEnabled = true,
				tag = null,
				rowType = RowStructType.NotDefined,
                IsZeroLevel = true
			};
		}

		/// <summary>
		/// The object is kept as the row's tag only when it is an ITagProperty; anything else
		/// leaves tag null.
		/// </summary>
		public object NewNode(object o, string name, bool isEnabled, string unixTime, System.Type type)
		{
			return new RowStruct
			{
				tagName = name,
				timeStamp = unixTime,
				isEnabled = isEnabled,
				tag = o as ITagProperty,
				type = type
			};
		}

		/// <summary>
		/// Anything other than a TreeNode holding a RowStruct counts as empty; otherwise a blank or
		/// whitespace name does.
		/// </summary>
		public bool IsEmpty(object o)
		{
			if (o is TreeNode node)
			{
                if (node.Tag is RowStruct rowStruct)
                {
                    return string.IsNullOrWhiteSpace(rowStruct.tagName);
                }
			}

			return true;
		}
	}
}
