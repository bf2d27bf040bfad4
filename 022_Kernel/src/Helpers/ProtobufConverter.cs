/*
 * Translates between gRPC protobuf messages and the kernel's own types for tag viewers, changed
 * tag values, log messages, users and security, events, history, alarms, filters, drivers and
 * notifications. Each public method is a stateless static mapping, and many delegate element-wise
 * work to a single-item helper further down. Date handling in ConvertToDatetime and the
 * logger-source methods read static settings from ProjectSettingsHandler, so their results depend
 * on that configuration. Null handling differs from method to method: some return null, some
 * return an empty object or list, and others throw on null input.
 */
using ConfigSuite.Notifications;
using GrpcProto.Protos;
using Kernel.Alarm;
using Kernel.DataBaseHelper;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TagItemProto = GrpcProto.Protos.TagItemProto;
using WatchItemProto = GrpcProto.Protos.WatchItemProto;
using WatchTagsProto = GrpcProto.Protos.WatchTagsProto;

namespace Kernel.Helpers
{
    public static partial class ProtobufConverter
    {
        #region Convert to Protobuffer

        /// <summary>
        /// Extension method that rebuilds a viewer config from its proto. A null proto gives null.
        /// Otherwise the config is created with TotalRows and the proto's row count, and row i of
        /// the proto fills slot i of RowsConfig.
        /// </summary>
        public static ServiceCommonTypes.Tags.MultiTagViewerConfig ConvertMultiTagViewerConfig(this MultiTagViewerConfigProto proto)
        {
            if (proto is null) 
                return null;

            // The second argument is the number of rows actually present in the proto, which is
            // what the loop below indexes against, not TotalRows.
            var config = new ServiceCommonTypes.Tags.MultiTagViewerConfig(proto.TotalRows, proto.RowsConfig.Count);
            for (var i = 0; i < proto.RowsConfig.Count; i++)
                config.RowsConfig[i] = ConvertMultiTagViewerRowConfig(proto.RowsConfig[i]);

            return config;
        }

        /// <summary>
        /// Takes an object and casts it to MultiTagViewerRowConfigProto on every access, so any
        /// other type throws InvalidCastException. Column paths are copied by position into an
        /// array sized to the proto's column count.
        /// </summary>
        private static ServiceCommonTypes.Tags.MultiTagViewerRowConfig ConvertMultiTagViewerRowConfig(object c)
        {
            var row = new ServiceCommonTypes.Tags.MultiTagViewerRowConfig(((MultiTagViewerRowConfigProto)c).Index, ((MultiTagViewerRowConfigProto)c).ColumnsTagPath.Count);
            for (var i = 0; i < ((MultiTagViewerRowConfigProto)c).ColumnsTagPath.Count; i++)
                row.ColumnsTagPath[i] = ((MultiTagViewerRowConfigProto)c).ColumnsTagPath[i];

            return row;
        }

        /// <summary>
        /// Builds a string-to-string protobuf map from a loosely typed dictionary. A null
        /// dictionary yields an empty map. Protobuf map values may not be null, so a null value is
        /// stored as an empty string and every other value as its ToString() text.
        /// </summary>
        public static Google.Protobuf.Collections.MapField<string, string> ConvertToMapField(Dictionary<string, object> dic)
        {
            Google.Protobuf.Collections.MapField<string, string> mapFields = new Google.Protobuf.Collections.MapField<string, string>();
            if (dic != null)
            {
                foreach (KeyValuePair<string, object> item in dic)
                    mapFields.Add(item.Key, item.Value != null ? item.Value.ToString() : "");
            }
            return mapFields;
        }




        /// <summary>
        /// Converts each proto in order. An entry that fails to convert is added as null rather
        /// than skipped, so the output keeps the same length and positions as the input list.
        /// </summary>
        public static List<ServiceCommonTypes.Tags.StateInfoWithTypeServer> ConvertToListStateInfoWithTypeServer(List<StateInfoWithTypeServerProto> protos)
        {
            var list = new List<ServiceCommonTypes.Tags.StateInfoWithTypeServer>();

            foreach (var item in protos)
            {
                list.Add(ConvertToStateInfoWithTypeServer(item));
            }

            return list;
        }
        /// <summary>
        /// Builds the server-side state snapshot. Any exception, such as a ViewerId that is not
        /// valid Guid text, is caught and turns the whole result into null, including any tag data
        /// already converted.
        /// </summary>
        public static ServiceCommonTypes.Tags.StateInfoWithTypeServer ConvertToStateInfoWithTypeServer(StateInfoWithTypeServerProto proto)
        {
            try
            {
                var info = new ServiceCommonTypes.Tags.StateInfoWithTypeServer();

                // The array is sized from TagsData.Count, and index advances once per element, so
                // every slot is filled in the proto's order.
                info.TagsData = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer[proto.TagsData.Count];

                int index = 0;
                foreach (var item in proto.TagsData)
                {
                    ServiceCommonTypes.Tags.ChangedItemWithTypeServer itemChanged = CovertToChangedItemWithTypeServer(item);

                    info.TagsData[index] = itemChanged;
                    index++;
                }

                // Unlike the per-item converter, there is no empty check here, so an empty or
                // malformed ViewerId throws and is turned into a null result by the catch below.
                info.ViewerId = new Guid(proto.ViewerId);

                info.NeedsReload = proto.NeedsReload;

                info.Action = proto.Action;

                return info;
            }
            catch {
                return null;
            }
        }


        /// <summary>
        /// Extension method that decodes one changed tag value whose payload travels as text with a
        /// numeric Type code. A null proto gives a default item. The switch parses the text
        /// according to Type; if parsing fails, Value is left unset while Type is still copied.
        /// </summary>
        public static ServiceCommonTypes.Tags.ChangedItemWithTypeServer CovertToChangedItemWithTypeServer(this ChangedItemWithTypeServerProto proto)
        {
            ServiceCommonTypes.Tags.ChangedItemWithTypeServer changedItem = new ServiceCommonTypes.Tags.ChangedItemWithTypeServer();

            if (proto == null)
                return changedItem;

            // An empty ViewerId leaves the Guid unassigned. Malformed non-empty text makes new
            // Guid throw FormatException.
            if (!string.IsNullOrEmpty(proto.ViewerId))
                changedItem.ViewerId = new Guid(proto.ViewerId);

            changedItem.EventHashCode = proto.EventHashCode;

            changedItem.Key = proto.Key;

            // PropertyIndex arrives as an int and is narrowed through its text form. Values 0 to
            // 255 are stored; for example, 300 or -1 fails byte.TryParse and leaves PropertyIndex
            // at whatever the item already held.
            int propertyIndex = proto.PropertyIndex;
            if (byte.TryParse(propertyIndex.ToString(), out byte convertedValue))
            {
                changedItem.PropertyIndex = convertedValue;
            }

            changedItem.IsDynamicTagSize = proto.IsDynamicTagSize;

            changedItem.Type = proto.Type;

            // Code 1 uses Int32.TryParse, 3 uses TryParseDouble, 4 uses Boolean.TryParse, 5 uses
            // ConvertToDatetime, and 2 or any unknown code keeps the raw string. For example, Type
            // 4 with "True" stores the bool true, while Type 4 with "yes" stores nothing.
            switch (proto.Type) 
            {
                case 1:
                    if (Int32.TryParse(proto.Value, out int parsedInt1))
                    {
                        changedItem.Value = parsedInt1;
                        return changedItem;
                    }
                    // Leaving the switch without a successful parse reaches the final return with
                    // Value never assigned.
                    break;             

                case 3:
                    if (TryParseDouble(proto.Value, out double parsedDouble))
                    {
                        changedItem.Value = parsedDouble;
                        return changedItem;
                    }
                    break;

                case 5:
                    // ConvertToDatetime can throw on text it cannot read, and nothing here catches
                    // that, so the exception reaches the caller.
                    changedItem.Value = ConvertToDatetime(proto.Value);
                    break;

                case 4:
                    if (Boolean.TryParse(proto.Value, out bool parsedBool))
                    {
                        changedItem.Value = parsedBool;
                        return changedItem;
                    }
                    break;      
               
                case 2:
                default:
                    changedItem.Value = proto.Value;
                    break;

            }

            return changedItem;
        }
        /// <summary>
        /// Parses a double whose decimal separator may not match the current culture. It first
        /// rewrites the input's separator to the culture's: under a comma culture "2.5" becomes
        /// "2,5", and under a dot culture "3,25" becomes "3.25". It then tries the current culture
        /// and, failing that, the invariant culture, both with NumberStyles.Any. A null input
        /// throws at Contains.
        /// </summary>
        public static bool TryParseDouble(string input, out double result)
        {
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                if (input.Contains('.'))
                {
                    input = input.Replace('.', ',');
                }
            }

            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
            {
                if (input.Contains(','))
                {
                    input = input.Replace(',', '.');
                }
            }

            // NumberStyles.Any also accepts signs, currency symbols, exponents, thousands
            // separators and surrounding whitespace, not only plain digits.
            if (Double.TryParse(input, NumberStyles.Any, CultureInfo.CurrentCulture, out result))
            {
                return true;
            }
            else if (Double.TryParse(input, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out result))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Converts items one-to-one by index. Null elements become empty protos rather than nulls,
        /// while a null array throws at items.Length.
        /// </summary>
        public static ChangedItemProto[] CovertToChangedItemsProto(ServiceCommonTypes.Tags.ChangedItem[] items)
        {
            ChangedItemProto[] itemsProto = new ChangedItemProto[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                itemsProto[i] = CovertToChangedItemProto(items[i]);
            }
            return itemsProto;
        }

        /// <summary>
        /// Builds the proto for one kernel changed item. A null item gives an empty proto. ViewerId
        /// and Value are set only when non-null, because protobuf string fields reject null; Value
        /// is always carried as ToString() text, and its type is not recorded.
        /// </summary>
        public static ChangedItemProto CovertToChangedItemProto(ServiceCommonTypes.Tags.ChangedItem item)
        {
            ChangedItemProto itemProto = new ChangedItemProto();

            if (item == null)
                return itemProto;

            if (item.ViewerId != null)
                itemProto.ViewerId = item.ViewerId.ToString();

            if (item.Value != null)
                itemProto.Value = item.Value.ToString();

            itemProto.EventHashCode = item.EventHashCode;

            itemProto.Key = item.Key;

            itemProto.PropertyIndex = item.PropertyIndex;
          
            return itemProto;
        }

        #endregion

        #region Convert to Kernel

        /// <summary>
        /// Inverse of CovertToChangedItemsProto. The output array matches the input length, and
        /// slot i holds the conversion of element i.
        /// </summary>
        public static ServiceCommonTypes.Tags.ChangedItem[] CovertToChangedItems(ChangedItemProto[] protoItems)
        {
            ServiceCommonTypes.Tags.ChangedItem[] items = new ServiceCommonTypes.Tags.ChangedItem[protoItems.Length];

            int i = 0;
            foreach (var item in protoItems)
            {
                items[i] = CovertToChangedItem(item);
                i++;
            }

            return items;
        }

        /// <summary>
        /// Rebuilds a kernel changed item from its proto. A null proto gives a default item. Value
        /// stays a string here; no Type-based parsing is done, unlike
        /// CovertToChangedItemWithTypeServer.
        /// </summary>
        public static ServiceCommonTypes.Tags.ChangedItem CovertToChangedItem(ChangedItemProto item)
        {
            ServiceCommonTypes.Tags.ChangedItem changedItem = new ServiceCommonTypes.Tags.ChangedItem();

            if (item == null)
                return changedItem;

            // An empty ViewerId string leaves the item's ViewerId unset instead of making new
            // Guid throw FormatException.
            if (!string.IsNullOrEmpty(item.ViewerId))
                changedItem.ViewerId = new Guid(item.ViewerId.ToString());

            if (item.Value != null)
                changedItem.Value = item.Value.ToString();

            changedItem.EventHashCode = item.EventHashCode;

            changedItem.Key = item.Key;

            // Unlike the typed-server converter, a failed byte.TryParse here sets the out value to
            // 0, so an out-of-range index such as 256 or -5 becomes PropertyIndex 0 rather than
            // being left unset.
            int _index = item.PropertyIndex;

            byte index = 0;
            byte.TryParse(_index.ToString(), out index);
            changedItem.PropertyIndex = index;

            return changedItem;
        }

       

        /// <summary>
        /// Parses a date-time string by trying several exact formats, all under the invariant
        /// culture, and returns the first that matches. The string "01/01/01 00:00:00" maps to the
        /// default DateTime. After that come the historics format, the standard separator format,
        /// and DateFormat plus TimeFormat with padded or unpadded month and day, then a
        /// culture-aware TryParse. Text that matches none of these reaches Convert.ToDateTime,
        /// whose FormatException escapes because the catch block calls it again.
        /// </summary>
        public static DateTime ConvertToDatetime(string value)
        {
            DateTime dt = new DateTime();

            try
            {
                // A null value throws here inside the try. The catch then calls
                // Convert.ToDateTime(null), which returns the default DateTime instead of
                // throwing.
                if (value.ToString() == "01/01/01 00:00:00")
                {
                    return dt;
                }

                if (DateTime.TryParseExact(value, ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime historicsTime))
                {
                    dt = historicsTime;
                    return dt;
                }
                if (DateTime.TryParseExact(value, ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime resultDate))
                {
                    dt = resultDate;
                    return dt;
                }
                else if (DateTime.TryParseExact(value, $"{ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat} {ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat}", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime resultDateMySql))
                {
                    dt = resultDateMySql;
                    return dt;
                }
                else if (DateTime.TryParseExact(value, $"{ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat.Replace("MM", "M")} {ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat}", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime resultDateMySql3))
                {
                    dt = resultDateMySql3;
                    return dt;
                }
                else if (DateTime.TryParseExact(value, $"{ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat.Replace("dd", "d")} {ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat}", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime resultDateMySql2))
                {
                    dt = resultDateMySql2;
                    return dt;
                }
                else if (DateTime.TryParseExact(value, $"{ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat.Replace("MM", "M").Replace("dd", "d")} {ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat}", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime resultDateMySql4))
                {
                    dt = resultDateMySql4;
                    return dt;
                }
                else if (DateTime.TryParse(value, out DateTime parsedResult))
                {
                    dt = parsedResult;
                    return dt;
                }
                else
                {
                    dt = Convert.ToDateTime(value);
                }
            }
            catch
            {
                dt = Convert.ToDateTime(value);
            }

            return dt;
        }


        /// <summary>
        /// Widens each byte to an int in the same position, so every output value lies between 0
        /// and 255. A null array throws.
        /// </summary>
        public static int[] ConvertToArrayInt(byte[] array)
        {
            var asIntegers = new int[array.Length];
            for (var i = 0; i < array.Length; i++)
            {
                asIntegers[i] = Convert.ToInt32(array[i]);
            }
            return asIntegers;
        }

        /// <summary>
        /// Flattens the filter dictionary into repeated proto items, one per key, with that key's
        /// values in list order. A null Filters dictionary throws.
        /// </summary>
        public static TagsFilterProto ConvertToTagFilterProto(ServiceCommonTypes.Tags.TagsFilter filter)
        {
            TagsFilterProto proto = new TagsFilterProto();

            foreach (KeyValuePair<string, List<string>> keyValuePair in filter.Filters)
            {
                TagsFilterItemProto item = new TagsFilterItemProto();
                item.Key = keyValuePair.Key;
                foreach (var pair in keyValuePair.Value)
                {
                    item.Values.Add(pair);
                }

                proto.Filters.Add(item);
            }

            return proto;
        }

        /// <summary>
        /// Extension method that maps each proto to a message by index. Null protos produce null
        /// entries rather than being dropped.
        /// </summary>
        public static Messages.MessageData[] ConvertToMessageDatasProto(this MessageDataProto[] protos)
        {
            Messages.MessageData[] datas = new Messages.MessageData[protos.Length];
            for (int i = 0; i < protos.Length; i++)
            {
                datas[i] = ConvertToMessageData(protos[i]);
            }
            return datas;
        }
        /// <summary>
        /// Rebuilds a log message from its proto, or returns null for a null proto. Type and
        /// Severity are sent as ints and read back through Enum.Parse on their text, so a number
        /// with no named member is still accepted as that value.
        /// </summary>
        public static Messages.MessageData ConvertToMessageData(MessageDataProto proto)
        {
            if (proto == null)
                return null;

            // A missing Date becomes the default DateTime with Unspecified kind and is kept as is.
            // A present Date comes out of Timestamp.ToDateTime as UTC and is converted to local
            // time, mirroring ConvertToMessageDataProto.
            Messages.MessageData data = new Messages.MessageData(proto.Message, proto.File)
            {
                m_dtMessageDate = (proto.Date == null ? new DateTime() : proto.Date.ToDateTime()).Kind == DateTimeKind.Utc ? (proto.Date == null ? new DateTime() : proto.Date.ToDateTime()).ToLocalTime() : (proto.Date == null ? new DateTime() : proto.Date.ToDateTime()),
                m_Type = (MessageType)Enum.Parse(typeof(MessageType), proto.Type.ToString()),
                m_sFilePath = proto.Path,
                m_Reference = ConvertProtoToEditorReference(proto.Reference),
                m_Severity = (ConfigSuite.ProjectSettings.LogLevel.MessageSeverity)Enum.Parse(typeof(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity), proto.Severity.ToString()),
                m_sLine = proto.Line,
                m_sExceptionMessage = proto.ExceptionMessage,
                m_sExceptionStackTrace = proto.ExceptionStrackTrace
            };

            return data;
        }

        /// <summary>
        /// Extension method and inverse of ConvertToMessageData. A null message gives null. The
        /// date is converted to UTC first, because Timestamp.FromDateTime rejects non-UTC values.
        /// Each null string becomes empty, since protobuf string fields reject null.
        /// </summary>
        public static MessageDataProto ConvertToMessageDataProto(this Messages.MessageData data)
        {
            if (data == null)
                return null;

            MessageDataProto proto = new MessageDataProto
            {
                Date = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(data.m_dtMessageDate.ToUniversalTime()),
                Message = data.m_sMessage == null ? "" : data.m_sMessage,
                Type = (int)data.m_Type,
                File = data.m_sFile == null ? "" : data.m_sFile,
                Path = data.m_sFilePath == null ? "" : data.m_sFilePath,
                Reference = ConverterEditorReferenceToProto(data.m_Reference),
                Severity = (int)data.m_Severity,
                Line = data.m_sLine == null ? "" : data.m_sLine,
                ExceptionMessage = data.m_sExceptionMessage == null ? "" : data.m_sExceptionMessage,
                ExceptionStrackTrace = data.m_sExceptionStackTrace == null ? "" : data.m_sExceptionStackTrace
            };

            return proto;
        }

        /// <summary>
        /// Reads the reference produced by ConverterEditorReferenceToProto. Only a Type of exactly
        /// "RuntimeReference" yields a RuntimeReference, with Source parsed from its int. A null
        /// argument or any other Type name yields a plain EditorReference.
        /// </summary>
        private static Messages.EditorReference ConvertProtoToEditorReference(object c)
        {
            var reference = new Messages.EditorReference();

            var runtimeReference = c != null && ((EditorReferenceProto)c).Type == "RuntimeReference";
            if (runtimeReference)
            {
                reference = new RuntimeReference()
                {
                    Source = (RuntimeSource)Enum.Parse(typeof(RuntimeSource), ((EditorReferenceProto)c).Source.ToString())
                };
            }

            return reference;
        }

        /// <summary>
        /// Encodes a reference by its runtime class name. A null reference gives an empty proto.
        /// Only RuntimeReference carries a real Source; every other class gets -1. So on the way
        /// back, any subclass other than RuntimeReference becomes a base EditorReference.
        /// </summary>
        private static EditorReferenceProto ConverterEditorReferenceToProto(object c)
        {
            var reference = new EditorReferenceProto();

            if (c == null)
                return reference;

            reference.Type = c.GetType().Name;

            if (reference.Type == nameof(Messages.RuntimeReference))
                reference.Source = (int)((Messages.RuntimeReference)c).Source;
            else
                reference.Source = -1;

            return reference;
        }
        #endregion

        #region Config properties
        /// <summary>
        /// Returns null both when the RuntimeLoggerSourceAll setting is on and when the dictionary
        /// is null. Otherwise it produces one entry per key, with the key as DocType and its list
        /// as DocsName. An empty dictionary still gives an empty list rather than null.
        /// </summary>
        public static List<DriverConfigureds> ConvertToListOfDriverConfigureds(Dictionary<string, List<string>> driverConfigureds)
        {
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.RuntimeLoggerSourceAll || driverConfigureds == null)
                return null;

            List<DriverConfigureds> listConfigureds = new List<DriverConfigureds>();

            foreach (KeyValuePair<string, List<string>> keyValue in driverConfigureds)
            {
                var drivers = new DriverConfigureds();
                drivers.DocType = keyValue.Key;
                foreach (var docName in keyValue.Value)
                {
                    drivers.DocsName.Add(docName);
                }

                listConfigureds.Add(drivers);
            }

            return listConfigureds;
        }

        /// <summary>
        /// Same rules as ConvertToListOfDriverConfigureds, with each key stored as RuleSet instead
        /// of DocType.
        /// </summary>
        public static List<RbsConfigureds> ConvertToListOfRbsConfigureds(Dictionary<string, List<string>> rbsConfigureds)
        {
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.RuntimeLoggerSourceAll || rbsConfigureds == null)
                return null;

            List<RbsConfigureds> listConfigureds = new List<RbsConfigureds>();

            foreach (KeyValuePair<string, List<string>> keyValue in rbsConfigureds)
            {
                var rbs = new RbsConfigureds();
                rbs.RuleSet = keyValue.Key;
                foreach (var docName in keyValue.Value)
                {
                    rbs.DocsName.Add(docName);
                }

                listConfigureds.Add(rbs);
            }

            return listConfigureds;
        }

        #endregion

        #region Convert security

        /// <summary>
        /// Converts users in list order. A null list throws, and an element that fails makes the
        /// whole call throw.
        /// </summary>
        public static List<ConfigSuite.Security.User> ConvertToUsers(List<UserProto> lUsersProto)
        {
            List<ConfigSuite.Security.User> lUsers = new List<ConfigSuite.Security.User>();
            foreach (UserProto item in lUsersProto)
            {
                lUsers.Add(ConvertToUser(item));
            }

            return lUsers;
        }

        /// <summary>
        /// Copies one user from its proto through the user's setters, with the password passed to
        /// setPasswordFromProto. The `as` cast yields null for a non-UserProto, so such input fails
        /// at the first member access. LastPasswordChanged is converted from the proto's UTC
        /// timestamp to local time, and OldPasswords is copied into a new list.
        /// </summary>
        private static ConfigSuite.Security.User ConvertToUser(object c)
        {
            ConfigSuite.Security.User user = new ConfigSuite.Security.User();
            user.SetId((c as UserProto).Id);
            user.IsDomainUser = (c as UserProto).IsDomainUser;
            user.Login = (c as UserProto).Login;
            user.Name = (c as UserProto).Name;
            user.setPasswordFromProto((c as UserProto).Password);
            // ConvertToProfile dereferences its argument without a null check, so this line needs
            // UserProfile to be present on the proto.
            user.UserProfile = ConvertToProfile((c as UserProto).UserProfile);
            user.LastPasswordChanged = (c as UserProto).LastPasswordChanged.ToDateTime().ToLocalTime();
            user.FirstLogin = (c as UserProto).FirstLogin;
            user.OldPasswords = (c as UserProto).OldPasswords.ToList();

            return user;
        }

        /// <summary>
        /// Copies a profile's name, id, domain data and each capability flag one to one from its
        /// proto.
        /// </summary>
        private static ConfigSuite.Security.Profile ConvertToProfile(object c)
        {
            ConfigSuite.Security.Profile profile = new ConfigSuite.Security.Profile
            {
                Name = (c as ProfileProto).Name
            };

            profile.SetId((c as ProfileProto).Id);
            profile.DomainName = (c as ProfileProto).DomainName;
            profile.IsReadOnly = (c as ProfileProto).IsReadOnly;
            profile.IsDomainProfile = (c as ProfileProto).IsDomainProfile;
            profile.CanCloseGraphics = (c as ProfileProto).CanCloseGraphics;
            profile.CanEditDoAction = (c as ProfileProto).CanEditDoAction;
            profile.CanEsign = (c as ProfileProto).CanEsign;
            profile.CanOpenGraphics = (c as ProfileProto).CanOpenGraphics;
            profile.CanOpenTaskManager = (c as ProfileProto).CanOpenTaskManager;
            profile.CanShutdownApp = (c as ProfileProto).CanShutdownApp;
            profile.CanStartApp = (c as ProfileProto).CanStartApp;
            profile.CanSwitchTask = (c as ProfileProto).CanSwitchTask;

            return profile;
        }

        /// <summary>
        /// Rebuilds object-level security. A null proto gives null. The nested graphic security and
        /// local configs pass through helpers that return null when their part is absent, so unset
        /// proto sub-messages arrive as null members.
        /// </summary>
        public static ConfigSuite.Security.IObjectSecurity ConvertObjectSecurity(ObjectSecurityProto proto)
        {
            if (proto == null)
                return null;

            ConfigSuite.Security.IObjectSecurity objectSecurity = new ConfigSuite.Security.ObjectSecurity()
            {
                ParentSecurity = ConvertGraphicSecurity(proto.ParentSecurity),
                CanEditDoAction = ConvertLocalSecurityConfig(proto.CanEditDoAction),
                CanEsign = ConvertLocalSecurityConfig(proto.CanEsign),
                AuditMessage = proto.AuditMessage,
            };

            return objectSecurity;
        }

        /// <summary>
        /// Null gives null. Otherwise each of the three graphic permissions is converted through
        /// ConvertLocalSecurityConfig, which can itself return null.
        /// </summary>
        private static ConfigSuite.Security.IGraphicSecurity ConvertGraphicSecurity(object c)
        {
            if (c == null)
                return null;

            ConfigSuite.Security.IGraphicSecurity security = new ConfigSuite.Security.GraphicSecurity()
            {
                CanCloseThisGraphic = ConvertLocalSecurityConfig((c as GraphicSecurityProto).CanCloseThisGraphic),
                CanEditDoAction = ConvertLocalSecurityConfig((c as GraphicSecurityProto).CanEditDoAction),
                CanOpenThisGraphic = ConvertLocalSecurityConfig((c as GraphicSecurityProto).CanOpenThisGraphic)
            };

            return security;
        }

        /// <summary>
        /// Copies the proto's permission map into a new Dictionary&lt;long, bool&gt;. Type is cast
        /// straight from its int to EPermissionType, with no check that the value is a defined
        /// member.
        /// </summary>
        private static ConfigSuite.Security.LocalSecurityConfig ConvertLocalSecurityConfig(object c)
        {
            if (c == null)
                return null;

            Dictionary<long, bool> permissions = new Dictionary<long, bool>();
            foreach (var item in (c as LocalSecurityConfigProto).Permissions)
            {
                permissions.Add(item.Key, item.Value);
            }

            ConfigSuite.Security.LocalSecurityConfig config = new ConfigSuite.Security.LocalSecurityConfig()
            {
                Type = (ConfigSuite.Security.EPermissionType)(c as LocalSecurityConfigProto).Type,
                Permissions = permissions
            };

            return config;
        }

        #endregion

        #region Configuration
        /// <summary>
        /// Turns each dictionary pair into a ConfigurationItem, with the key as Name and the value
        /// as Value, in the dictionary's enumeration order. A null dictionary throws.
        /// </summary>
        public static List<ConfigurationItem> ConvertDicToConfigurationItem(Dictionary<string, string> dic)
        {
            List<ConfigurationItem> items = new List<ConfigurationItem>();

            foreach (var keyValuePair in dic)
            {
                var item = new ConfigurationItem();
                item.Name = keyValuePair.Key;
                item.Value = keyValuePair.Value;
                items.Add(item);
            }

            return items;

        }


        /// <summary>
        /// For each tag name key, builds one proto whose Config holds that tag's settings,
        /// converted through ConvertDicToConfigurationItem.
        /// </summary>
        public static List<AppendTagsDriverProto> ConvertDicToAppendTagsDriverProto(Dictionary<string, Dictionary<string, string>> dic)
        {
            List<AppendTagsDriverProto> items = new List<AppendTagsDriverProto>();

            foreach (var keyValuePair in dic)
            {
                var item = new AppendTagsDriverProto();
                item.TagName = keyValuePair.Key;
                var configs = ConvertDicToConfigurationItem(keyValuePair.Value);

                foreach (var config in configs)
                {
                    item.Config.Add(config);
                }


                items.Add(item);
            }

            return items;

        }
        #endregion

        #region Events
        /// <summary>
        /// Event time arrives as a UTC timestamp and is converted to local time. Group, Message and
        /// Priority are copied unchanged.
        /// </summary>
        public static EventItem ConvetToEventItem(EventItemProto itemProto)
        {
            EventItem item = new EventItem()
            {
                EventTime = itemProto.EventTime.ToDateTime().ToLocalTime(),
                GroupString = itemProto.Group,
                MessageString = itemProto.Message,
                PriorityInt = itemProto.Priority
            };

            return item;
        }
        /// <summary>
        /// Inverse of ConvetToEventItem. The time is converted to UTC as Timestamp.FromDateTime
        /// requires, and a null group is sent as an empty string.
        /// </summary>
        public static EventItemProto ConvetToEventItemProto(EventItem item)
        {
            EventItemProto itemProto = new EventItemProto()
            {
                EventTime = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(item.EventTime.ToUniversalTime()),
                Group = item.GroupString == null ? "" : item.GroupString,
                Message = item.MessageString,
                Priority = item.PriorityInt
            };

            return itemProto;
        }
        #endregion

        #region History Items

        /// <summary>
        /// Converts each map entry's item list into an array under the same key. Map keys are
        /// unique, so Dictionary.Add cannot hit a duplicate.
        /// </summary>
        public static Dictionary<string, History.HistoryItem[]> ConvertToDicHistoryItems(Google.Protobuf.Collections.MapField<string, HistoryItemsProto> mapItems)
        {
            Dictionary<string, History.HistoryItem[]> items = new Dictionary<string, History.HistoryItem[]>();

            foreach (var keyValue in mapItems)
            {
                var listItems = new List<History.HistoryItem>();
                foreach (var item in keyValue.Value.Items)
                {
                    var convItem = ConvertToHistoryItem(item);
                    listItems.Add(convItem);
                }

                items.Add(keyValue.Key, listItems.ToArray());
            }

            return items;
        }

        /// <summary>
        /// Copies value and quality unchanged and converts the UTC timestamp to local time.
        /// </summary>
        public static History.HistoryItem ConvertToHistoryItem(HistoryItemProto protoItem)
        {
            History.HistoryItem item = new History.HistoryItem()
            {
                Value = protoItem.Value,
                Quality = protoItem.Quality,
                Timestamp = protoItem.Timestamp.ToDateTime().ToLocalTime(),
            };

            return item;
        }

        #endregion

        #region Alarm Items
        /// <summary>
        /// Each entry under a key is rebuilt through AlarmEngItem.Deserialize, and the results are
        /// stored as an array under that key, in the original order.
        /// </summary>
        public static Dictionary<string, AlarmEngItem[]> ConvertToDicAlarmItems(Google.Protobuf.Collections.MapField<string, AlarmItemsProto> mapItems)
        {
            Dictionary<string, AlarmEngItem[]> dic = new Dictionary<string, AlarmEngItem[]>();

            foreach (var keyValue in mapItems)
            {
                var listItems = new List<AlarmEngItem>();
                foreach (var item in keyValue.Value.Items)
                {
                    var convItem = AlarmEngItem.Deserialize(item);
                    listItems.Add(convItem);
                }

                dic.Add(keyValue.Key, listItems.ToArray());
            }

            return dic;
        }
        /// <summary>
        /// Despite its parameter name, this takes a plain list and rebuilds each entry through
        /// EventEngItem.Deserialize, keeping the input order.
        /// </summary>
        public static List<EventEngItem> ConvertToListEventItems(List<string> mapItems)
        {
            var listItems = new List<EventEngItem>();
            foreach (var item in mapItems)
            {
                var convItem = EventEngItem.Deserialize(item);
                listItems.Add(convItem);
            }

            return listItems;
        }

        #endregion

        #region Tags
        /// <summary>
        /// The array is sized to dic.Count and filled in enumeration order, one key/value entry per
        /// slot.
        /// </summary>
        public static DbConnectionDictionary[] ConvertToDbConnectionDictionary(Dictionary<string, string> dic)
        {
            DbConnectionDictionary[] proto = new DbConnectionDictionary[dic.Count];

            int i = 0;
            foreach (var item in dic)
            {
                DbConnectionDictionary convertedItem = new DbConnectionDictionary();
                convertedItem.Key = item.Key;
                convertedItem.Value = item.Value;
                proto[i] = convertedItem;
                i++;
            }

            return proto;
        }

        /// <summary>
        /// One proto per tag, carrying its deadband value unchanged.
        /// </summary>
        public static List<TagDeadbandProto> ConvertToListTagDeadbandProto(Dictionary<string, double> tags)
        {
            List<TagDeadbandProto> protoList = new List<TagDeadbandProto>();
            foreach (var item in tags)
            {
                protoList.Add(new TagDeadbandProto()
                {
                    TagName = item.Key,
                    Deadband = item.Value
                });
            }
            return protoList;
        }

        /// <summary>
        /// For each tag, copies its list of int alarm types into the proto's repeated field, in
        /// list order.
        /// </summary>
        public static List<UpdateTagProto> ConvertDicToUpdateTagProto(Dictionary<string, List<int>> dic)
        {
            List<UpdateTagProto> protos = new List<UpdateTagProto>();

            foreach (var item in dic)
            {
                var proto = new UpdateTagProto();
                proto.TagName = item.Key;
                foreach (var alarmType in item.Value)
                {
                    proto.AlarmTypes.Add(alarmType);
                }

                protos.Add(proto);
            }

            return protos;
        }

        /// <summary>
        /// Each tuple supplies the tag name (Item1) and the alarm field (Item2), which is sent as
        /// its int value.
        /// </summary>
        public static List<AlarmItemProto> ConvertListToAlarmItemProto(List<Tuple<string, AlarmFields>> listProto)
        {
            List<AlarmItemProto> protos = new List<AlarmItemProto>();

            foreach (var item in listProto)
            {
                AlarmItemProto proto = new AlarmItemProto();
                proto.TagName = item.Item1;
                proto.Field = (int)item.Item2;

                protos.Add(proto);
            }

            return protos;
        }

        /// <summary>
        /// This overload converts an alarm history filter, not a list. A null filter gives a proto
        /// with default values. A null sort property or direction is sent as an empty string, and
        /// the filter dictionary goes through ConvertToListFilterProto.
        /// </summary>
        public static AlarmHistFilterProto ConvertListToAlarmItemProto(AlarmHistFilter alarmHistFilterProto)
        {
            if (alarmHistFilterProto == null)
                return new AlarmHistFilterProto();

            var filters = ConvertToListFilterProto(alarmHistFilterProto.Filters);
            return new AlarmHistFilterProto()
            {
                Limit = alarmHistFilterProto.Limit,
                Offset = alarmHistFilterProto.Offset,
                SortProperty = alarmHistFilterProto.SortProperty == null ? "" : alarmHistFilterProto.SortProperty,
                SortDirection = alarmHistFilterProto.SortDirection == null ? "" : alarmHistFilterProto.SortDirection,
                Filters = { filters}
                
            };
        }

        /// <summary>
        /// A null dictionary gives an empty list. Within each key, null values are dropped and the
        /// others are sent as text: for example, a value list of 5, null and "x" becomes "5" and
        /// "x".
        /// </summary>
        public static List<FilterProto> ConvertToListFilterProto(Dictionary<string, List<object>> dic)
        {
            List<FilterProto> protos = new List<FilterProto>();
            if (dic == null)
                return protos;

            foreach (var item in dic)
            {
                List<string> values = new List<string>();
                foreach (var value in item.Value)
                {
                    if (value != null)
                        values.Add(value.ToString());
                }

                protos.Add(new FilterProto() { Key = item.Key, Values = { values } });
            }

            return protos;
        }

        #endregion

        #region Driver Integration
        /// <summary>
        /// The result element type is the unqualified TagIntegrationItem, a different type from the
        /// fully qualified Drivers input. Each tag's name and type are copied, and its Comm
        /// dictionary is flattened through ConvertToTagIntegrationCommItems.
        /// </summary>
        public static List<TagIntegrationItem> ConvertToTagIntegrationItems(List<Kernel.Helpers.Drivers.TagIntegrationItem> tags)
        {
            List<TagIntegrationItem> protos = new List<TagIntegrationItem>();

            foreach (var tag in tags)
            {
                var proto = new TagIntegrationItem();
                proto.TagName = tag.TagName;
                proto.TagType = tag.TagType;
                foreach (var comm in ConvertToTagIntegrationCommItems(tag.Comm))
                {
                    proto.Comm.Add(comm);
                }

                protos.Add(proto);
            }

            return protos;
        }

        /// <summary>
        /// One key/value proto per dictionary entry, in enumeration order. A null dictionary
        /// throws.
        /// </summary>
        public static List<TagIntegrationCommItem> ConvertToTagIntegrationCommItems(Dictionary<string, string> dic)
        {
            List<TagIntegrationCommItem> protos = new List<TagIntegrationCommItem>();

            foreach (var item in dic)
            {
                var proto = new TagIntegrationCommItem();
                proto.Key = item.Key;
                proto.Value = item.Value;

                protos.Add(proto);
            }

            return protos;
        }
        #endregion

        #region Auditing
        /// <summary>
        /// Builds a new outer list with one new inner list per audit item. The value objects
        /// themselves are placed in the new lists, not converted.
        /// </summary>
        public static List<List<object>> ConvertAuditValues(List<AuditItem> auditItems)
        {
            List<List<object>> values = new List<List<object>>();

            foreach (var item in auditItems)
            {
                List<object> list = new List<object>();
                foreach (var valueItem in item.Values)
                {
                    list.Add(valueItem);
                }
                values.Add(list);
            }

            return values;
        }
        #endregion

        #region Database Helper
        /// <summary>
        /// A null input gives an empty list. Otherwise each item's DbValues are copied into a new
        /// string list, keeping row and value order.
        /// </summary>
        public static List<List<string>> ConvertDatabaseValues(List<Kernel.DataBaseHelper.DbItem> dbItems)
        {
            var values = new List<List<string>>();
            if (dbItems != null)
            {
                foreach (Kernel.DataBaseHelper.DbItem item in dbItems)
                {
                    var list = new List<string>();
                    foreach (var valueItem in item.DbValues)
                    {
                        list.Add(valueItem);
                    }
                    values.Add(list);
                }
            }
           
            return values;
        }
        #endregion

        #region DataWatcher
        /// <summary>
        /// Converts each proto in list order. A null list throws.
        /// </summary>
        public static List<DataWatcherItem> ConvertToListDataWatcherItem(List<DataWatcherItemProto> protos)
        {
            List<DataWatcherItem> items = new List<DataWatcherItem>();

            foreach (var item in protos)
            {
                items.Add(ConvertToDataWatcherItem(item));
            }

            return items;
        }

        /// <summary>
        /// RowType arrives as an int and is cast to RowStructType without checking that it names a
        /// member. Tag name, type and index pass straight to the constructor.
        /// </summary>
        public static DataWatcherItem ConvertToDataWatcherItem(DataWatcherItemProto proto)
        {
            var item = new DataWatcherItem(proto.TagName, (RowStructType)proto.RowType, proto.Type, proto.Index);

            return item;
        }

        #endregion

        #region Notifications
        /// <summary>
        /// Extension method that builds the email proto. User name, password, display name and SMTP
        /// host fall back to empty strings when null, while Alias and Email are copied as they are.
        /// The port is sent as its ToString() text.
        /// </summary>
        public static EmailSettingProto ConvertToEmailSettingProto(this EmailSetting emailSetting)
        {
            EmailSettingProto proto = new EmailSettingProto()
            {
                Alias = emailSetting.Alias,
                Email = emailSetting.Email,
                Username = emailSetting.UserName != null ? emailSetting.UserName : "",
                Password = emailSetting.Password != null ? emailSetting.Password : "",
                DisplayName = emailSetting.DisplayName != null ? emailSetting.DisplayName : "",
                SmtpHost = emailSetting.SmtpClientHost != null ? emailSetting.SmtpClientHost : "",
                SmtpPort = emailSetting.SmtpClientPort.ToString()
            };

            return proto;
        }


        /// <summary>
        /// Extension method for WhatsApp settings. Only TwilioAccountSID has an empty-string
        /// fallback; Alias and Phone are copied as they are.
        /// </summary>
        public static WhatsAppSettingProto ConvertToWhatsAppSettingProto(this WhatsAppSetting whatsAppSetting)
        {
            WhatsAppSettingProto proto = new WhatsAppSettingProto()
            {
                Alias = whatsAppSetting.Alias,
                PhoneNumber = whatsAppSetting.Phone,
                TwilioAccountSID = whatsAppSetting.TwilioAccountSID != null ? whatsAppSetting.TwilioAccountSID : "",
            };

            return proto;
        }

        #endregion
    }
}
