/*
 * Translates between the kernel, editor and security objects and the protobuf message types used
 * by the gRPC service, in both directions. Most methods create a fresh target, copy fields one by
 * one, and run collections through a per-item converter in this same class: list converters call
 * single-item converters, message data calls the editor-reference converters, and object security
 * calls the graphic and local security converters. Date values go out as UTC Timestamps, and the
 * inbound event and message converters turn them back into local time. Null handling differs by
 * method: some return null, some return an empty proto, some throw, and a few swallow exceptions
 * and return whatever was built so far. All methods are static and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using GrpcProto.Protos;
using Kernel.Alarm;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Messages;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using ConfigSuite.Security;
using ServiceCommonTypes.Tags;
using System.IO;
using AlarmsEditor;
using ProtoBuf;
using ConfigSuite.ProjectSettings;
using TagsGroupEditor;
namespace GrpcService.HelpersGrpc;

/// <summary>
/// Classe padrão para conversões de objetos do Systemformat para objeto definido em proto.
/// </summary>
public static class ConvertProtobuf
{
    public static MultiTagViewerConfigProto ConvertMultiTagViewerConfigToProto(MultiTagViewerConfig config)
    {
        // A null config returns null, but RowsConfig must not be null, because its Length is read
        // straight away. Row i of the result comes from row i of the source.
        if (config is null) return null;
        MultiTagViewerRowConfigProto[] rows = new MultiTagViewerRowConfigProto[config.RowsConfig.Length];
        for (int i = 0; i < config.RowsConfig.Length; i++) 
        {
            var rowConfig = config.RowsConfig[i];
            var rowConfigProto = ConvertMultiTagViewerRowConfigToProto(rowConfig);
            rows[i] = rowConfigProto;
        }
        // Repeated proto fields are read-only properties, so the collection-initializer form adds
        // the converted rows into the field instead of assigning a new array.
        return new MultiTagViewerConfigProto() { LastIndex = config.LastIndex, RowsConfig = { rows }, TotalRows = config.TotalRows };
    }

    /// <summary>
    /// Takes object and casts it to MultiTagViewerRowConfig, so any other runtime type throws
    /// InvalidCastException. ColumnsTagPath is appended into the repeated field.
    /// </summary>
    private static MultiTagViewerRowConfigProto ConvertMultiTagViewerRowConfigToProto(object f)
    {
        return new MultiTagViewerRowConfigProto() { Index = ((MultiTagViewerRowConfig)f).Index, ColumnsTagPath = { ((MultiTagViewerRowConfig)f).ColumnsTagPath } };
    }

    public static Dictionary<string, object> ConvertToDicStringObject(MapField<string, string> map)
    {
        // Values stay strings and are only typed as object. MapField keys are unique, so Add
        // cannot hit a duplicate here.
        Dictionary<string, object> dicToReturn = new Dictionary<string, object>();
        foreach (var item in map)
            dicToReturn.Add(item.Key, item.Value);
        return dicToReturn;
    }

    /// <summary>
    /// Converte a lista de parametros para a tag que tiveram alteracoes de valor.
    /// </summary>
    public static List<StateInfoWithTypeServerProto> ConvertToListStateInfoWithTypeServerProto(List<StateInfoWithTypeServer> listInfo)
    {
        List<StateInfoWithTypeServerProto> listProto = new List<StateInfoWithTypeServerProto>();
        // The empty catch swallows every failure, including a null listInfo. Items converted
        // before the failure stay in the returned list, so callers can get a partial or empty list
        // with no error.
        try
        {
            foreach (var state in listInfo)
            {
                listProto.Add(ConvertToStateInfoWithTypeServerProto(state));
            }
        }
        catch { }
        return listProto;

    }

    /// <summary>
    /// Converte a lista de parametros para a tag que tiveram alteracoes de valor.
    /// </summary>
    public static StateInfoWithTypeServerProto ConvertToStateInfoWithTypeServerProto(StateInfoWithTypeServer info)
    {
        StateInfoWithTypeServerProto proto = new StateInfoWithTypeServerProto();
        // If info is null, the catch swallows the NullReferenceException and an empty proto is
        // returned. Fields assigned before any failure keep their values.
        try
        {
            proto.Action = info.Action;
            proto.NeedsReload = info.NeedsReload;
            // The Guid is sent as its string form and parsed back with new Guid on the inbound
            // side.
            proto.ViewerId = info.ViewerId.ToString();
            if (info.TagsData != null)
            {
                // ToList copies TagsData first, so the loop walks a snapshot rather than the live
                // collection.
                foreach (var item in info.TagsData.ToList())
                {
                    ChangedItemWithTypeServerProto prm = CovertToChangedItemWithTypeServer(item);
                    proto.TagsData.Add(prm);
                }
            }
        }
        catch { }
        return proto;
    }

    /// <summary>
    /// Convert array of ChangedItemWithTypeServer
    /// </summary>
    public static ChangedItemWithTypeServerProto[] CovertToChangedItemsWithTypeServer(ChangedItemWithTypeServer[] items)
    {

        // A null array throws, but null elements do not, because CovertToChangedItemWithTypeServer
        // turns them into empty protos.
        ChangedItemWithTypeServerProto[] protoItems = new ChangedItemWithTypeServerProto[items.Length];
        for (int i = 0; i < items.Length; i++)         
            protoItems[i] = CovertToChangedItemWithTypeServer(items[i]);
        return protoItems;
    }

    /// <summary>
    /// Convert a  ChangedItemWithTypeServer
    /// </summary>
    public static ChangedItemWithTypeServerProto CovertToChangedItemWithTypeServer(ChangedItemWithTypeServer item)
    {

        ChangedItemWithTypeServerProto protoItem = new ChangedItemWithTypeServerProto();
        try
        {
            // A null item yields a default proto rather than null, which keeps the array free of
            // null slots.
            if (item != null)
            {
                protoItem.ViewerId = item.ViewerId.ToString();
                // Protobuf string setters throw on null, so a null Value is skipped and the field
                // keeps its empty default.
                if (item.Value != null)
                    protoItem.Value = item.Value.ToString();
                // This writes "" back into the caller's item, so the source object is changed as a
                // side effect of the conversion.
                if (item.Key == null)
                    item.Key = "";
                protoItem.Key = item.Key;
                protoItem.Type = item.Type;
                protoItem.EventHashCode = item.EventHashCode;
                protoItem.PropertyIndex = item.PropertyIndex;
                protoItem.IsDynamicTagSize = item.IsDynamicTagSize;
            }
        }
        catch { }

        return protoItem;
    }

    /// <summary>
    /// Convert array of ChangedItem to grpc proto ChangedItem
    /// </summary>
    public static ChangedItemProto[] CovertToChangedItemsProto(ChangedItem[] items)
    {
        // Null elements become empty protos through CovertToChangedItemProto, so no slot in the
        // result is null.
        ChangedItemProto[] protoItems = new ChangedItemProto[items.Length];
        for (int i = 0; i < items.Length; i++)
            protoItems[i] = CovertToChangedItemProto(items[i]);
        return protoItems;
    }

    /// <summary>
    /// Convert ChangedItem to ChangedItemProto
    /// </summary>
    public static ChangedItemProto CovertToChangedItemProto(ChangedItem item)
    {
        ChangedItemProto protoItem = new ChangedItemProto();
        // Returns an empty proto instead of null, matching the handling in the with-type-server
        // variant.
        if (item is null) return protoItem;
        protoItem.ViewerId = item.ViewerId.ToString();
        if (item.Value != null)
            protoItem.Value = item.Value.ToString();
        // There is no null guard or catch here, so Key must be non-null, because the protobuf
        // setter rejects null.
        protoItem.Key = item.Key;
        protoItem.EventHashCode = item.EventHashCode;
        protoItem.PropertyIndex = item.PropertyIndex;

        return protoItem;
    }

    /// <summary>
    /// Convert array of grpc proto ChangedItem to ChangedItem
    /// </summary>
    public static ChangedItem[] CovertToChangedItems(this ChangedItemProto[] protoItems)
    {
        // This is an extension on the proto array, and a null array throws. Each element maps to
        // the same index.
        ChangedItem[] items = new ChangedItem[protoItems.Length];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = CovertToChangedItem(protoItems[i]);
        }
        return items;
    }

    /// <summary>
    /// Convert ChangedItemProto to ChangedItem
    /// </summary>
    public static ChangedItem CovertToChangedItem(ChangedItemProto item)
    {
        ChangedItem newItem = new ChangedItem();
        if (item is null) return newItem;
        // An empty ViewerId, the string protobuf uses for an unset field, leaves ViewerId unset;
        // any other string that is not a valid Guid throws FormatException.
        if (!string.IsNullOrEmpty(item.ViewerId)) newItem.ViewerId = new Guid(item.ViewerId.ToString());
        newItem.Key = item.Key;
        newItem.EventHashCode = item.EventHashCode;
        // PropertyIndex is parsed as a byte through its string form. Anything outside 0–255 or not
        // parsable leaves value at 0; for example, 300 becomes "300", the parse fails, and the
        // index becomes 0.
        var prop = item.PropertyIndex;
        byte.TryParse(prop.ToString(), out byte value);
        // The last dot-separated segment of Key, upper-cased, can override the parsed index. For
        // example, "Tank1.Level.MinValue" gives "MINVALUE" and index 9, while "…MaxValue" gives
        // 10. An empty Key splits to [""] and leaves the parsed index unchanged.
        string txtProp = item.Key.Split('.').Last().ToUpper();
        if (txtProp == "MINVALUE")
            value = 9;
        else if (txtProp == "MAXVALUE")
            value = 10;
        newItem.PropertyIndex = value;

        if (item.Value != null) newItem.Value = item.Value.ToString();

        return newItem;
    }

    /// <summary>
    /// Converte objeto proveniente de grpc proto em classe local TagsFilter
    /// </summary>
    public static TagsFilter ConvertToTagFilterProto(TagsFilterProto proto)
    {
        // Despite the name, this builds the local TagsFilter from the proto. A null proto returns
        // null.
        if (proto is null) return null;
        TagsFilter filter = new TagsFilter();
        filter.Filters = new Dictionary<string, List<string>>();
        foreach (TagsFilterItemProto item in proto.Filters)
        {
            // Each Values list is copied. A repeated Key throws ArgumentException from
            // Dictionary.Add.
            filter.Filters.Add(item.Key, item.Values.ToList());
        }
        return filter;
    }

    public static MessageDataProto ConvertToMessageDataProto(MessageData data)
    {
        // Every string field is null-coalesced to "" because protobuf string setters reject null.
        if (data is null) return null;
        MessageDataProto dataProto = new MessageDataProto();
        dataProto.Message = data.m_sMessage != null ? data.m_sMessage : "";
        dataProto.File = data.m_sFile != null ? data.m_sFile : "";
        dataProto.Line = data.m_sLine != null ? data.m_sLine : "";
        // Timestamp.FromDateTime accepts only UTC, so the date is converted first. Local and
        // Unspecified values are both treated as local time by ToUniversalTime.
        dataProto.Date = Timestamp.FromDateTime(data.m_dtMessageDate.ToUniversalTime());
        // Enums go over the wire as ints, and the inbound converter parses them back by name.
        dataProto.Type = (int)data.m_Type;
        dataProto.Path = data.m_sFilePath != null ? data.m_sFilePath : "";
        dataProto.Severity = (int)data.m_Severity;
        // The reference converter never returns null. A null reference becomes an empty proto with
        // Type "" and Source 0.
        dataProto.Reference = ConvertToEditorReferenceProto(data.m_Reference);
        dataProto.ExceptionMessage = data.m_sExceptionMessage != null ? data.m_sExceptionMessage : "";
        dataProto.ExceptionStrackTrace = data.m_sExceptionStackTrace != null ? data.m_sExceptionStackTrace : "";
        return dataProto;
    }

    public static MessageData ConvertToMessageDataProto(MessageDataProto proto)
    {
        // Reverses ConvertToMessageDataProto. The overload takes the proto, even though its name
        // is the same as the outbound method.
        if (proto is null) return null;
        MessageData data = new MessageData(proto.Message, proto.File);
        // A missing Date gives default(DateTime) with Unspecified kind, which is kept unchanged. A
        // present Date arrives as UTC from Timestamp.ToDateTime and is converted to local time.
        DateTime localDateTime = proto.Date != null ? proto.Date.ToDateTime() : default;
        data.m_dtMessageDate = localDateTime.Kind == DateTimeKind.Utc ? localDateTime.ToLocalTime() : localDateTime;
        // The int is turned into a numeric string and passed to Enum.Parse. For example, 2 becomes
        // "2" and then the enum member with value 2. A number with no defined member still parses,
        // to an unnamed value.
        data.m_Type = (Kernel.Messages.MessageType)Enum.Parse(typeof(Kernel.Messages.MessageType), proto.Type.ToString());
        data.m_sFilePath = proto.Path;
        // An unset Reference gives a plain EditorReference, never null.
        data.m_Reference = ConvertToEditorReference(proto.Reference);
        data.m_Severity = (ConfigSuite.ProjectSettings.LogLevel.MessageSeverity)Enum.Parse(typeof(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity), proto.Severity.ToString());
        data.m_sLine = proto.Line;
        data.m_sExceptionMessage = proto.ExceptionMessage;
        data.m_sExceptionStackTrace = proto.ExceptionStrackTrace;
        return data;
    }

    /// <summary>
    /// Dispatches on the Type name written by ConvertToEditorReferenceProto. Only
    /// "RuntimeReference" rebuilds a subtype with its Source. Any other name, including "", yields
    /// a base EditorReference, and the Source value is dropped. A non-proto argument throws
    /// InvalidCastException.
    /// </summary>
    static EditorReference ConvertToEditorReference(System.Object f)
    {
        EditorReference result = new EditorReference();
        if (f == null)
            return result;
        switch (((EditorReferenceProto)f).Type)
        {
            case nameof(RuntimeReference):
                var reference = new RuntimeReference();
                // Source travels as an int and is parsed back through its string form, the same
                // way as the message enums.
                reference.Source = (RuntimeSource)Enum.Parse(typeof(RuntimeSource), ((EditorReferenceProto)f).Source.ToString());
                result = reference;
                break;
            default:
                break;
        }

        return result;
    }

    static EditorReferenceProto ConvertToEditorReferenceProto(System.Object f)
    {
        string reference = "";
        EditorReferenceProto result = new EditorReferenceProto();
        if (f == null)
            return result;
        // The runtime class name is stored as Type, so renaming the RuntimeReference class changes
        // what is sent and what the switch on the inbound side recognises.
        reference = f.GetType().Name;
        result.Type = reference;
        switch (reference)
        {
            case nameof(RuntimeReference):
                result.Source = (int)((RuntimeReference)f).Source;
                break;
            default:
                // Non-runtime references are marked with Source -1. A null input returns early
                // with Source left at 0 and Type left at "".
                result.Source = -1;
                break;
        }
        return result;
    }
    /// <summary>
    /// Keys come from DocType and must be unique, because Dictionary.Add throws on a repeat.
    /// DocsName values are copied in order.
    /// </summary>
    public static Dictionary<string, List<string>> ConvertToDictionaryDriversConfigureds(List<DriverConfigureds> protos)
    {
        Dictionary<string, List<string>> dic = new Dictionary<string, List<string>>();
        foreach (DriverConfigureds item in protos)
        {
            var listValues = new List<string>();

            foreach (var val in item.DocsName)
            {
                listValues.Add(val);
            }
            dic.Add(item.DocType, listValues);
        }
        return dic;
    }

    public static List<UserProto> ConvertToUsersProto(List<User> lUsers)
    {
        // Users are converted in list order. A null list throws.
        var users = new List<UserProto>();
        foreach (User user in lUsers)
        {
            users.Add(ConvertToUserProto(user));
        }
        return users;
    }

    /// <summary>
    /// Casts to User, so any other type throws. Name and Login have no null guard and must be
    /// non-null for the protobuf setters.
    /// </summary>
    static UserProto ConvertToUserProto(System.Object f)
    {
        UserProto result = new UserProto();
        result.Name = ((User)f).Name;
        result.FirstLogin = ((User)f).FirstLogin;
        result.IsDomainUser = ((User)f).IsDomainUser;
        // Converted to UTC because Timestamp.FromDateTime requires it.
        result.LastPasswordChanged = Timestamp.FromDateTime(((User)f).LastPasswordChanged.ToUniversalTime());
        result.Login = ((User)f).Login;
        foreach (var item in ((User)f).OldPasswords)
        {
            result.OldPasswords.Add(item);
        }
        // Password is taken from User.GetPasswordToProto, not copied from a field.
        result.Password = ((User)f).GetPasswordToProto();
        result.UserProfile = ConvertToProfileProto(((User)f).UserProfile);
        result.Id = ((User)f).Id;

        return result;
    }

    /// <summary>
    /// Only DomainName is null-coalesced. The Name string goes to the proto setter unguarded.
    /// </summary>
    static ProfileProto ConvertToProfileProto(System.Object f)
    {
        ProfileProto returnObject = new ProfileProto();
        returnObject.CanCloseGraphics = ((Profile)f).CanCloseGraphics;
        returnObject.CanEditDoAction = ((Profile)f).CanEditDoAction;
        returnObject.CanEsign = ((Profile)f).CanEsign;
        returnObject.CanOpenGraphics = ((Profile)f).CanOpenGraphics;
        returnObject.CanOpenTaskManager = ((Profile)f).CanOpenTaskManager;
        returnObject.CanShutdownApp = ((Profile)f).CanShutdownApp;
        returnObject.CanStartApp = ((Profile)f).CanStartApp;
        returnObject.CanSwitchTask = ((Profile)f).CanSwitchTask;
        returnObject.Id = ((Profile)f).Id;
        returnObject.IsDomainProfile = ((Profile)f).IsDomainProfile;
        returnObject.IsReadOnly = ((Profile)f).IsReadOnly;
        returnObject.Name = ((Profile)f).Name;
        returnObject.DomainName = ((Profile)f).DomainName != null ? ((Profile)f).DomainName : "";

        return returnObject;
    }

    public static ObjectSecurityProto ConvertObjectSecurity(IObjectSecurity obj)
    {
        // A null obj returns null. CanEditDoAction and CanEsign must be non-null, because
        // ConvertToLocalSecurityConfigProto reads Permissions from them without a check.
        if (obj is null) return null;
        return new ObjectSecurityProto()
        {
            ParentSecurity = ConvertToGraphicSecurityProto(obj.ParentSecurity),
            CanEditDoAction = ConvertToLocalSecurityConfigProto(obj.CanEditDoAction),
            CanEsign = ConvertToLocalSecurityConfigProto(obj.CanEsign),
            AuditMessage = obj.GetAuditMessage()
        };
    }

    /// <summary>
    /// A null argument or any object that is not an IGraphicSecurity returns null, which leaves
    /// ParentSecurity unset in the proto.
    /// </summary>
    static GraphicSecurityProto ConvertToGraphicSecurityProto(System.Object f)
    {
        GraphicSecurityProto returnObject = default;
        switch (f)
        {
            case IGraphicSecurity when f != null:
                returnObject = new GraphicSecurityProto();
                returnObject.CanCloseThisGraphic = ConvertToLocalSecurityConfigProto(((IGraphicSecurity)f).CanCloseThisGraphic);
                returnObject.CanEditDoAction = ConvertToLocalSecurityConfigProto(((IGraphicSecurity)f).CanEditDoAction);
                returnObject.CanOpenThisGraphic = ConvertToLocalSecurityConfigProto(((IGraphicSecurity)f).CanOpenThisGraphic);
                break;
            default:
                break;
        }

        return returnObject;
    }

    /// <summary>
    /// Permissions are staged in a MapField and then added into the proto map through the
    /// initializer. The Type enum is sent as an int.
    /// </summary>
    static LocalSecurityConfigProto ConvertToLocalSecurityConfigProto(System.Object f)
    {
        var p = new MapField<long, bool>();
        foreach (var perms in ((LocalSecurityConfig)f).Permissions)
            p.Add(perms.Key, perms.Value);
        var result = new LocalSecurityConfigProto() { Type = (int)((LocalSecurityConfig)f).Type, Permissions = { p } };
        return result;
    }

    public static EventItem ConvetToEventItem(this EventItemProto itemProto)
    {
        EventItem item = new EventItem();
        // Extension in the inbound direction. EventTime must be set, because it is dereferenced,
        // and the result is converted from UTC to local time.
        item.EventTime = itemProto.EventTime.ToDateTime().ToLocalTime();
        item.GroupString = itemProto.Group;
        item.MessageString = itemProto.Message;
        item.PriorityInt = itemProto.Priority;

        return item;
    }

    public static EventItemProto ConvetToEventItemProto(this EventItem item)
    {
        EventItemProto itemProto = new EventItemProto();
        // Converted to UTC because Timestamp.FromDateTime rejects other kinds, which mirrors the
        // ToLocalTime call in ConvetToEventItem.
        itemProto.EventTime = Timestamp.FromDateTime(item.EventTime.ToUniversalTime());
        itemProto.Group = item.GroupString;
        itemProto.Message = item.MessageString;
        itemProto.Priority = item.PriorityInt;

        return itemProto;
    }

    /// <summary>
    /// Each key's array becomes one HistoryItemsProto, with items in array order. A null array
    /// under any key throws.
    /// </summary>
    public static MapField<string, HistoryItemsProto> ConvertToMapHistoryProto(Dictionary<string, HistoryItem[]> items)
    {
        MapField<string, HistoryItemsProto> items1 = new MapField<string, HistoryItemsProto>();
        foreach (var item in items)
        {
            var itemProto = new HistoryItemsProto();
            foreach (var i in item.Value)
            {
                HistoryItemProto itemProto1 = ConvertToHistoryItemProto(i);
                itemProto.Items.Add(itemProto1);
            }
            items1.Add(item.Key, itemProto);
        }
        return items1;
    }

    public static HistoryItemProto ConvertToHistoryItemProto(HistoryItem item)
    {
        HistoryItemProto itemProto = new HistoryItemProto();
        itemProto.Value = item.Value;
        itemProto.Quality = item.Quality;
        // UTC conversion is required by Timestamp.FromDateTime.
        itemProto.Timestamp = Timestamp.FromDateTime(item.Timestamp.ToUniversalTime());
        return itemProto;
    }

    /// <summary>
    /// Each alarm is carried as the output of AlarmEngItem.Serialize rather than field by field,
    /// grouped under the same key as the source dictionary.
    /// </summary>
    public static MapField<string, AlarmItemsProto> ConvertToMapAlarmProto(Dictionary<string, AlarmEngItem[]> items)
    {
        MapField<string, AlarmItemsProto> items1 = new MapField<string, AlarmItemsProto>();
        foreach (var item in items)
        {
            var itemProto = new AlarmItemsProto();
            foreach (var i in item.Value)
            {
                itemProto.Items.Add(i.Serialize());
            }
            items1.Add(item.Key, itemProto);
        }
        return items1;
    }

    /// <summary>
    /// Each event is sent as its Serialize output, in list order.
    /// </summary>
    public static List<string> ConvertToListEventProto(List<EventEngItem> items)
    {
        List<string> itemsProto = new List<string>();
        foreach (var item in items)
        {
            itemsProto.Add(item.Serialize());

        }
        return itemsProto;
    }
    /// <summary>
    /// A repeated Key throws ArgumentException from Dictionary.Add.
    /// </summary>
    public static Dictionary<string, string> ConvertToDictionary(DbConnectionDictionary[] protoDic)
    {
        Dictionary<string, string> dbDictionary = new Dictionary<string, string>();
        foreach (DbConnectionDictionary keyValue in protoDic)
        {
            dbDictionary.Add(keyValue.Key, keyValue.Value);
        }
        return dbDictionary;
    }

    /// <summary>
    /// Maps each tag name to its deadband. A repeated TagName throws.
    /// </summary>
    public static Dictionary<string, double> ConvertTagDeadbandToDictionary(List<TagDeadbandProto> protos)
    {
        Dictionary<string, double> tagDictionary = new Dictionary<string, double>();
        foreach (TagDeadbandProto keyValue in protos)
        {
            tagDictionary.Add(keyValue.TagName, keyValue.Deadband);
        }
        return tagDictionary;
    }

    public static AlarmHistFilter ConvetToAlarmHistFilter(this AlarmHistFilterProto proto)
    {
        if (proto is null) return null;
        // Filters go through the case-insensitive ConvertToDictionary overload, so filter keys
        // that differ only in case count as the same key.
        Dictionary<string, List<object>> filters = ConvertToDictionary(proto.Filters.ToList());

        // Limit is passed to the constructor and then assigned again through the initializer.
        AlarmHistFilter filter = new AlarmHistFilter(proto.Limit)
        {
            Limit = proto.Limit,
            Offset = proto.Offset,
            SortProperty = proto.SortProperty,
            SortDirection = proto.SortDirection,
            Filters = filters
        };

        return filter;
    }

    public static Dictionary<string, List<object>> ConvertToDictionary(List<FilterProto> items)
    {
        if (items is null) return null;
        // OrdinalIgnoreCase means "Tag" and "TAG" collide, and Add throws ArgumentException for
        // that pair.
        Dictionary<string, List<object>> dicToReturn = new Dictionary<string, List<object>>(StringComparer.OrdinalIgnoreCase);
        foreach (FilterProto item in items)
        {
            var values = new List<object>();
            foreach (var value in item.Values)
                values.Add(value);
            dicToReturn.Add(item.Key, values);
        }
        return dicToReturn;
    }

    public static AlarmNotificationItemProto ConvertAlarmNotificationItemProto(AlarmNotificationItem alarmNotificationItem)
    {
        // There is no null guard. The string fields must be non-null for the protobuf setters. The
        // Select projection of NotificationItems is consumed when the repeated field is filled.
        return new AlarmNotificationItemProto()
        {
            Alias = alarmNotificationItem.Alias,
            IsLoLo = alarmNotificationItem.IsLoLo,
            IsLo = alarmNotificationItem.IsLo,
            IsHi = alarmNotificationItem.IsHi,
            IsHiHi = alarmNotificationItem.IsHiHi,
            IsDeviation = alarmNotificationItem.IsDeviation,
            IsFreeze = alarmNotificationItem.IsFreeze,
            IsTrue = alarmNotificationItem.IsTrue,
            IsFalse = alarmNotificationItem.IsFalse,
            NotificationItems = { alarmNotificationItem.NotificationItems.Select(item => new NotificationItemProto() { Alias = item.Alias, NotificationType = item.NotificationType }) },
            Subject = alarmNotificationItem.Subject,
            Body = alarmNotificationItem.Body,
            IsEnabled = alarmNotificationItem.IsEnabled
        };
    }
    public static List<AlarmNotificationItemProto> ConvertAlarmNotificationItemListProto(List<AlarmNotificationItem> alarmNotificationItems)
    {
        // One proto per item, in the same order. A null list throws.
        return alarmNotificationItems.Select(item => ConvertAlarmNotificationItemProto(item)).ToList();
    }
    public static Dictionary<string, List<int>> ConvertUpdateTagProtoToDic(this List<UpdateTagProto> protos)
    {
        // AlarmTypes are copied in order. A repeated TagName throws from Dictionary.Add.
        Dictionary<string, List<int>> dic = new Dictionary<string, List<int>>();
        foreach (UpdateTagProto item in protos)
        {
            var list = new List<int>();
            foreach (var i in item.AlarmTypes)
            {
                list.Add(i);
            }
            dic.Add(item.TagName, list);
        }
        return dic;
    }

    public static Dictionary<string, string> ConvertConfigurationItem(List<ConfigurationItem> protos)
    {
        // A repeated Name throws ArgumentException.
        Dictionary<string, string> dic = new Dictionary<string, string>();

        foreach (ConfigurationItem item in protos)
        {
            dic.Add(item.Name, item.Value);
        }
        return dic;
    }

    public static Dictionary<string, Dictionary<string, string>> ConvertConfigurationItem(List<AppendTagsDriverProto> protos)
    {
        // Each tag's Config list is flattened through the overload above. A repeated TagName
        // throws, and so does a repeated Name within one tag's Config.
        Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();

        foreach (AppendTagsDriverProto item in protos)
        {
            var dicConfig = ConvertConfigurationItem(item.Config.ToList());
            dic.Add(item.TagName, dicConfig);
        }
        return dic;
    }

    /// <summary>
    /// The Kernel and proto types share the name TagIntegrationItem, which is why both are fully
    /// qualified here.
    /// </summary>
    public static List<Kernel.Helpers.Drivers.TagIntegrationItem> ConvertTagIntegrationItem(List<GrpcProto.Protos.TagIntegrationItem> protos)
    {
        List<Kernel.Helpers.Drivers.TagIntegrationItem> integrationItems = new List<Kernel.Helpers.Drivers.TagIntegrationItem>();
        foreach (var item in protos)
        {
            Kernel.Helpers.Drivers.TagIntegrationItem tagIntegration = new Kernel.Helpers.Drivers.TagIntegrationItem();
            tagIntegration.TagName = item.TagName;
            tagIntegration.TagType = item.TagType;
            tagIntegration.Comm = ConvertTagIntegrationCommItem(item.Comm.ToList());
            integrationItems.Add(tagIntegration);
        }
        return integrationItems;
    }

    /// <summary>
    /// A repeated Key throws ArgumentException.
    /// </summary>
    public static Dictionary<string, string> ConvertTagIntegrationCommItem(List<TagIntegrationCommItem> protos)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();

        foreach (TagIntegrationCommItem item in protos)
        {
            dic.Add(item.Key, item.Value);
        }
        return dic;
    }

    /// <summary>
    /// Each inner list becomes one AuditItem holding the ToString values. Null cells are skipped
    /// rather than kept as placeholders, so later values shift left; for example, ["a", null, 3]
    /// becomes ["a", "3"].
    /// </summary>
    public static List<AuditItem> ConvertAuditItem(List<List<object>> values)
    {
        List<AuditItem> auditItems = new List<AuditItem>();
        foreach (var value in values)
        {
            AuditItem item = new AuditItem();
            foreach (var obj in value)
            {
                if (obj is null) continue;
                item.Values.Add(obj.ToString());
            }
            auditItems.Add(item);
        }
        return auditItems;
    }

    /// <summary>
    /// Same row handling as ConvertAuditItem. Null strings are skipped, so column positions can
    /// shift.
    /// </summary>
    public static List<DbItem> ConvertDbItem(List<List<string>> values)
    {
        List<DbItem> dbItems = new List<DbItem>();
        foreach (var value in values)
        {
            DbItem item = new DbItem();
            item.DbValues = new List<string>();
            foreach (var obj in value)
            {
                if (obj is null) continue;
                item.DbValues.Add(obj);
            }
            dbItems.Add(item);
        }
        return dbItems;
    }
    public static List<DataWatcherItemProto> ConvertToListDataWatcherItemProto(List<DataWatcherItem> listInfo)
    {
        // One proto per item, in list order. A null list throws.
        List<DataWatcherItemProto> listProto = new List<DataWatcherItemProto>();
        foreach (var state in listInfo)
        {
            listProto.Add(ConvertToDataWatcherItemProto(state));
        }
        return listProto;
    }

    public static DataWatcherItemProto ConvertToDataWatcherItemProto(DataWatcherItem dwi)
    {
        DataWatcherItemProto proto = new DataWatcherItemProto();
        proto.Index = dwi.Index;
        // RowType is an enum sent as an int.
        proto.RowType = (int)dwi.RowType;
        proto.TagName = dwi.TagName;
        proto.Type = dwi.Type;
        return proto;
    }

    /// <summary>
    /// Extension overload of ConvertToDictionary. It uses the indexer instead of Add, so a repeated
    /// key overwrites the earlier value rather than throwing.
    /// </summary>
    public static Dictionary<string, string> ConvertToDictionary(this MapField<string, string> mapField)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        foreach (var keyPair in mapField)
        {
            dic[keyPair.Key] = keyPair.Value;
        }
        return dic;
    }
}
