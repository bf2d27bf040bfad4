/*
 * Helpers on the dialog that turn bulk data-exchange plan items into fields of tag DataTypes and
 * resolve plan items to local tags. SelectPlanItemsForType picks one type's items in hierarchy
 * order, and CreateDataTypeFields adds each missing field, checks existing ones through
 * FieldTypeMatches and ArrayShapeMatches, then saves and updates instances through
 * RefreshDataTypeInstances. TryResolveItemTag walks a dotted local tag path through nested
 * managers to add one missing leaf field to the type that owns it. ResolveLocalTag retries its
 * lookups after HasRegisteredTagType has refreshed the instances of the tag's type. All of these
 * share the global TagManager.TagsMap, and type names compare case-insensitively after
 * NormalizePath.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Kernel.DataExchange;
using Kernel.Tag;

namespace Suite.Dialogs
{
    public partial class DataExchangeBrokerDlg
    {
        /// <summary>
        /// Reports whether field missingDataTypeKey of DataType dataTypeName exists with the
        /// expected type and array shape. It returns false when no manager comes back, when the
        /// field name is blank or absent, or when the field is not an ITypeString. Type strings are
        /// compared after NormalizePath with case ignored, so an expected "Lib\Motor" matches an
        /// existing "lib/motor ".
        /// </summary>
        private static Boolean FieldTypeMatches(String dataTypeName, String missingDataTypeName, String missingFieldTypeName, Int32 missingArrayDimension, Int32 missingArraySize1, Int32 missingArraySize2, Int32 missingArraySize3)
        {
            TagManager textDataTypeManager;
            String missingDataTypeKey;
            Object textExistingField;
            ITypeString textExistingType;
            String textExpectedType;
            AbstractVector textExistingVector;
            String text = dataTypeName;
            if (dataTypeName == null)
            {
                text = "";
            }
            textDataTypeManager = TagManager.GetManager(text.Trim(), create: true);
            missingDataTypeKey = (missingDataTypeName ?? "").Trim();
            if (textDataTypeManager == null)
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(missingDataTypeKey))
            {
                return false;
            }
            if (!textDataTypeManager.CheckExists(missingDataTypeKey))
            {
                return false;
            }
            textExistingField = textDataTypeManager.Get(missingDataTypeKey);
            textExistingType = textExistingField as ITypeString;
            if (textExistingType == null)
            {
                return false;
            }
            textExpectedType = NormalizePath(missingFieldTypeName);
            // An array request needs an existing vector of the same rank and sizes, and its
            // element type string is what gets compared.
            if (missingArrayDimension > 0)
            {
                textExistingVector = textExistingField as AbstractVector;
                if (textExistingVector == null || !ArrayShapeMatches(textExistingVector, missingArrayDimension, missingArraySize1, missingArraySize2, missingArraySize3))
                {
                    return false;
                }
                return String.Equals(NormalizePath(((AbstractTypeString)textExistingVector).StringType), textExpectedType, StringComparison.OrdinalIgnoreCase);
            }
            // A scalar request never matches an array field, even when the element type is the
            // same.
            if (textExistingField is AbstractVector)
            {
                return false;
            }
            return String.Equals(NormalizePath(textExistingType.StringType), textExpectedType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns an empty list for a blank type name or a null plan. Names are trimmed and
        /// compared ignoring case. LINQ orderby is stable, so items with equal HierarchyOrder keep
        /// their plan order.
        /// </summary>
        private static IReadOnlyList<DataExchangeBulkPlanItem> SelectPlanItemsForType(IReadOnlyList<DataExchangeBulkPlanItem> plan, String dataTypeName)
        {
            String textDataTypeName;
            textDataTypeName = (dataTypeName ?? "").Trim();
            if (String.IsNullOrWhiteSpace(textDataTypeName))
            {
                return Array.Empty<DataExchangeBulkPlanItem>();
            }
            return (from item in plan ?? Array.Empty<DataExchangeBulkPlanItem>()
                    where String.Equals((item.DataTypeName ?? "").Trim(), textDataTypeName, StringComparison.OrdinalIgnoreCase)
                    orderby item.HierarchyOrder
                    select item).ToList();
        }

        /// <summary>
        /// Adds every planned field to DataType dataTypeName and stops at the first failure with a
        /// message for the caller. Fields added before a failure are not removed here. Save and
        /// RefreshDataTypeInstances run only when every item succeeds.
        /// </summary>
        private static Boolean CreateDataTypeFields(String dataTypeName, IReadOnlyList<DataExchangeBulkPlanItem> items, out String message)
        {
            DataExchangeBulkPlanItem textItem;
            String textFieldName;
            String textFieldType;
            Object textFieldObject;
            message = "";
            String text = dataTypeName;
            if (dataTypeName == null)
            {
                text = "";
            }
            String textDataTypeName = text.Trim();

            if (String.IsNullOrWhiteSpace(textDataTypeName))
            {
                message = "DataType name is required.";
                return false;
            }

            TagManager textDataTypeManager = TagManager.GetManager(textDataTypeName, create: true);
            // When GetManager gives no manager, an explicit CreateManager is tried before giving
            // up.
            if (textDataTypeManager == null)
            {
                textDataTypeManager = TagManager.CreateManager(textDataTypeName, create: true);
                if (textDataTypeManager == null)
                {
                    message = String.Format(CultureInfo.InvariantCulture, "Could not create DataType '{0}'.", textDataTypeName);
                    return false;
                }
            }

            foreach (DataExchangeBulkPlanItem item in items ?? Array.Empty<DataExchangeBulkPlanItem>())
            {
                textItem = item;
                textFieldName = (textItem?.FieldName ?? "").Trim();
                textFieldType = (textItem?.FieldTypeName ?? "").Trim();
                if (String.IsNullOrWhiteSpace(textFieldName) || String.IsNullOrWhiteSpace(textFieldType))
                {
                    message = "DataType field, parent, and type are required.";
                    return false;
                }
                // A field that already exists is accepted only if FieldTypeMatches confirms the
                // same type and shape. Otherwise the whole call fails rather than altering the
                // field.
                if (textDataTypeManager.CheckExists(textFieldName))
                {
                    if (!FieldTypeMatches(textDataTypeName, textFieldName, textFieldType, textItem.ArrayDimension, textItem.ArraySize1, textItem.ArraySize2, textItem.ArraySize3))
                    {
                        message = String.Format(CultureInfo.InvariantCulture, "Field '{0}' already exists in DataType '{1}' with a different type.", textFieldName, textDataTypeName);
                        return false;
                    }
                    continue;
                }

                // A null tag from the factory means the field type can no longer be built, and
                // this is reported as unavailable.
                textFieldObject = CreateTagForDimensions(textFieldType, textItem.ArrayDimension, textItem.ArraySize1, textItem.ArraySize2, textItem.ArraySize3);
                if (textFieldObject == null)
                {
                    message = String.Format(CultureInfo.InvariantCulture, "Field type '{0}' is no longer available.", textFieldType);
                    return false;
                }
                if (!textDataTypeManager.Add(textFieldName, textFieldObject))
                {
                    message = String.Format(CultureInfo.InvariantCulture, "Could not create field '{0}' in DataType '{1}'.", textFieldName, textDataTypeName);
                    return false;
                }
            }

            // Saving comes first, then existing instances of this DataType are updated so they
            // carry the new fields.
            textDataTypeManager.Save(true);
            RefreshDataTypeInstances(textDataTypeName);
            return true;
        }

        /// <summary>
        /// Dimensions 1, 2 and 3 pick the matching TagFactory overload with that many sizes. Any
        /// other value, including 0, negatives or values above 3, builds a scalar tag.
        /// </summary>
        private static Object CreateTagForDimensions(String fieldTypeName, Int32 arrayDimension, Int32 arraySize1, Int32 arraySize2, Int32 arraySize3)
        {
            if (arrayDimension == 3) return TagFactory.CreateTag(fieldTypeName, arraySize1, arraySize2, arraySize3);
            if (arrayDimension == 2) return TagFactory.CreateTag(fieldTypeName, arraySize1, arraySize2);
            if (arrayDimension == 1) return TagFactory.CreateTag(fieldTypeName, arraySize1);
            return TagFactory.CreateTag(fieldTypeName);
        }

        /// <summary>
        /// Checks rank first and then each length up to the expected dimension. For example, with
        /// expectedDimension 2 and sizes 4, 8, 0, the vector needs Rank 2, GetLength(0) of 4 and
        /// GetLength(1) of 8, and the third size is ignored. A dimension of zero or less never
        /// matches.
        /// </summary>
        private static Boolean ArrayShapeMatches(AbstractVector vector, Int32 expectedDimension, Int32 expectedSize1, Int32 expectedSize2, Int32 expectedSize3)
        {
            if (vector == null)
            {
                return false;
            }
            if (expectedDimension <= 0)
            {
                return false;
            }
            if (vector.Rank != expectedDimension)
            {
                return false;
            }
            if (expectedDimension >= 1 && vector.GetLength(0) != expectedSize1)
            {
                return false;
            }
            if (expectedDimension >= 2 && vector.GetLength(1) != expectedSize2)
            {
                return false;
            }
            if (expectedDimension >= 3 && vector.GetLength(2) != expectedSize3)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns null into "", backslashes into forward slashes, and trims. Case is left unchanged,
        /// because callers compare ignoring case.
        /// </summary>
        private static String NormalizePath(String value)
        {
            String textValue;
            textValue = value ?? "";
            return textValue.Replace('\\', '/').Trim();
        }

        /// <summary>
        /// Only for link-only items. Adds a field that is missing at the end of the item's dotted
        /// LocalTagName to the DataType that should hold it. It returns true only when the field
        /// was created and that type's instances were refreshed. The message from
        /// TryCreateDataTypeField is discarded.
        /// </summary>
        private static Boolean TryResolveItemTag(DataExchangeBulkPlanItem item)
        {
            String textLocalTagName;
            String[] textChildKeys;
            String missingDataTypeKey;
            String missingDataTypeName;
            String missingFieldTypeName;
            String textMessage;
            Object textRootField;
            Object textExistingField;
            TagManager textResolvedManager;
            Int32 textChildIndex;
            AbstractVector textExistingVector;
            if (!IsLinkOnlyItem(item))
            {
                return false;
            }
            textLocalTagName = item.LocalTagName;
            if (textLocalTagName == null)
            {
                textLocalTagName = "";
            }
            // Segments are split on dots, trimmed, and empty ones dropped, so "A..B " becomes
            // ["A", "B"]. The path needs at least a root and a leaf.
            textChildKeys = textLocalTagName.Trim().Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Select((segmentValue) => segmentValue.Trim()).Where((segmentValue) => !String.IsNullOrWhiteSpace(segmentValue)).ToArray();

            if (textChildKeys.Length < 2)
            {
                return false;
            }
            if (TagManager.TagsMap == null)
            {
                return false;
            }
            // If the item's DataType cannot be mapped to a tag type name, the method gives up
            // before any tag lookup.
            if (!DataExchangeNamespaceBulkPlanner.TryMapDataTypeToTagTypeName(item.DataType, out missingDataTypeName))
            {
                return false;
            }
            // TagsMap is keyed in upper case, so the root segment is upper-cased before lookup.
            if (!TagManager.TagsMap.TryGetValue(textChildKeys[0].ToUpperInvariant(), out textRootField))
            {
                return false;
            }
            textResolvedManager = textRootField as TagManager;
            if (textResolvedManager == null)
            {
                return false;
            }
            // Walks only the middle segments. For "Line1.Motor.Speed", "Motor" is resolved inside
            // Line1's manager and "Speed" is kept as the leaf.
            for (textChildIndex = 1; textChildIndex < textChildKeys.Length - 1; textChildIndex++)
            {
                if (!textResolvedManager.CheckExists(textChildKeys[textChildIndex]))
                {
                    return false;
                }
                textExistingField = textResolvedManager.Get(textChildKeys[textChildIndex]);
                textExistingVector = textExistingField as AbstractVector;
                // For an array segment the walk descends into the vector's sample element, so the
                // path needs no index and follows the element type.
                if (textExistingVector != null)
                {
                    textExistingField = textExistingVector.getSample();
                }
                textResolvedManager = textExistingField as TagManager;
                if (textResolvedManager == null)
                {
                    return false;
                }
            }
            missingDataTypeKey = textChildKeys.Last();
            // An existing leaf means there is nothing to create, so the method returns false.
            if (textResolvedManager.CheckExists(missingDataTypeKey))
            {
                return false;
            }
            // The StringType of the manager that holds the leaf names the DataType that gets the
            // new field. Primitive or blank type names are refused.
            missingFieldTypeName = ((AbstractTypeString)textResolvedManager).StringType;
            if (String.IsNullOrWhiteSpace(missingFieldTypeName) || IsPrimitiveTypeName(missingFieldTypeName))
            {
                return false;
            }
            if (!TryCreateDataTypeField(missingFieldTypeName, missingDataTypeKey, missingDataTypeName, out textMessage))
            {
                return false;
            }
            RefreshDataTypeInstances(missingFieldTypeName);
            return true;
        }

        /// <summary>
        /// An item is link-only when its Action is "LinkExisting" and its trimmed ReviewGroupKey
        /// ends with ":Create", both compared ignoring case.
        /// </summary>
        private static Boolean IsLinkOnlyItem(DataExchangeBulkPlanItem item)
        {
            if (item == null)
            {
                return false;
            }
            if (!String.Equals(item.Action, "LinkExisting", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return (item.ReviewGroupKey ?? "").Trim().EndsWith(":Create", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Lookups run in this order: the structure-mapping leaf resolver, then TagManager.GetITag,
        /// then both again if the tag's type had its instances refreshed, and finally ResolveTag. A
        /// blank name returns null at once.
        /// </summary>
        private static ITag ResolveLocalTag(DataExchangeBulkPlanItem plan, IDictionary<String, String> createdDataTypeNamesByOriginal = null)
        {
            String text;
            text = plan?.LocalTagName;
            if (text == null)
            {
                text = "";
            }
            String textLocalName = text.Trim();

            if (String.IsNullOrWhiteSpace(textLocalName))
            {
                return null;
            }

            ITag textResolvedTag = DataExchangeStructureMappingPlanner.ResolveLocalLeafTag(textLocalName);
            if (textResolvedTag != null)
            {
                return textResolvedTag;
            }

            textResolvedTag = TagManager.GetITag(textLocalName);
            if (textResolvedTag != null)
            {
                return textResolvedTag;
            }

            // Refreshing the type's instances can make newly added fields resolvable, which is why
            // the two lookups are repeated.
            if (HasRegisteredTagType(textLocalName, createdDataTypeNamesByOriginal))
            {
                textResolvedTag = DataExchangeStructureMappingPlanner.ResolveLocalLeafTag(textLocalName);
                if (textResolvedTag != null)
                {
                    return textResolvedTag;
                }

                textResolvedTag = TagManager.GetITag(textLocalName);
                if (textResolvedTag != null)
                {
                    return textResolvedTag;
                }
            }

            return ResolveTag(textLocalName);
        }

        /// <summary>
        /// Derives the type name with ExtractBaseName. A name mapped in
        /// createdDataTypeNamesByOriginal refreshes the created type. Otherwise it is looked up
        /// upper-cased in TagsMap and, if it is an ITypeString, its StringType is refreshed. True
        /// means a refresh actually ran, not merely that the type was found.
        /// </summary>
        private static Boolean HasRegisteredTagType(String localTagName, IDictionary<String, String> createdDataTypeNamesByOriginal)
        {
            String missingDataTypeName;
            String textCreatedDataTypeName;
            Object textExistingField;
            ITypeString textExistingType;

            missingDataTypeName = ExtractBaseName(localTagName);
            if (String.IsNullOrWhiteSpace(missingDataTypeName))
            {
                return false;
            }
            if (createdDataTypeNamesByOriginal != null && createdDataTypeNamesByOriginal.TryGetValue(missingDataTypeName, out textCreatedDataTypeName) && RefreshDataTypeInstances(textCreatedDataTypeName))
            {
                return true;
            }
            if (TagManager.TagsMap != null && TagManager.TagsMap.TryGetValue(missingDataTypeName.ToUpperInvariant(), out textExistingField))
            {
                textExistingType = textExistingField as ITypeString;

                if (textExistingType == null)
                {
                    return false;
                }

                return RefreshDataTypeInstances(textExistingType.StringType);
            }
            return false;
        }
        /// <summary>
        /// Updates existing instances of the named DataType through TagManager.UpdateUDTInstances.
        /// It returns false for blank or primitive names and when no manager comes back, and true
        /// once the update has been called.
        /// </summary>
        private static Boolean RefreshDataTypeInstances(String typeName)
        {
            String textTypeName;
            TagManager textTypeManager;
            textTypeName = typeName;
            if (textTypeName == null)
            {
                textTypeName = "";
            }
            textTypeName = textTypeName.Trim();

            if (String.IsNullOrWhiteSpace(textTypeName))
            {
                return false;
            }
            if (IsPrimitiveTypeName(textTypeName))
            {
                return false;
            }

            textTypeManager = TagManager.GetManager(textTypeName, create: true);
            if (textTypeManager == null)
            {
                return false;
            }
            TagManager.UpdateUDTInstances(textTypeManager);

            return true;
        }
    }
}
