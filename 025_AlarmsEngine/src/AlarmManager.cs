/*
 * Keeps an in-memory map from tag name to per-alarm-field configuration. AddAlarmItem fills it,
 * and the remove and update methods trim it. Each non-normal alarm event is then routed either to
 * a daily append-only file under the project's Alarms folder or to a database table named after
 * the alarm group. History reads come back through the same daily files or tables, and a merge
 * step folds redundancy copies of daily files into their main files. Every daily-file access is
 * coordinated through a named mutex derived from the file's full path. A separate per-tag list of
 * notification items drives e-mail and WhatsApp messages for active alarms, and one shared
 * DatabaseManager is recreated by the checking, writing and querying methods when they need a
 * different connection string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using AlarmsEditor;
using AlarmsEditor.Util;
using Kernel;
using TagsGroupEditor;
using TagsGroupEditor.Util;
using Kernel.Alarm;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.Messages;
using ZentaDex.Libs;
using ConfigSuite.Notifications;
using static Kernel.Helpers.RedundancyHelper;

namespace AlarmsEngine;

/// <summary>
/// Gerencia o processamento e gerenciamento de alarmes dentro da aplicação.
/// </summary>
public class AlarmManager
{
    #region Fields

    /// <summary>
    /// As configurações por campo de alarme, agrupadas por nome de tag.
    /// </summary>
    private readonly Dictionary<string, Dictionary<AlarmFields, AlarmConfigItem>> _alarmConfigItems;

    /// <summary>
    /// O gerenciador de banco de dados.
    /// </summary>
    private DatabaseManager _databaseManager;

    /// <summary>
    /// As notificações descritas por Grupo Tag, agrupadas por nome de tag.
    /// </summary>
    private readonly Dictionary<string, List<AlarmNotificationItem>> _notifications;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Inicializa uma nova instância da classe <see cref="AlarmManager"/>.
    /// </summary>
    public AlarmManager()
    {
        // Tag keys compare without regard to case, so the ToUpper lookups elsewhere find keys
        // stored in any casing, and "tank1" and "TANK1" share one entry.
        _alarmConfigItems = new Dictionary<string, Dictionary<AlarmFields, AlarmConfigItem>>(StringComparer.InvariantCultureIgnoreCase);
        // This map uses the default ordinal comparer, so AddAlarmNotification and
        // ProcessNotification both upper-case the tag before using it as a key.
        _notifications = new Dictionary<string, List<AlarmNotificationItem>>();
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Obtém o nome do arquivo proprietário associado a um alarme.
    /// </summary>
    /// <param name="tagName">O nome da tag associada ao alarme.</param>
    public static string ProprietaryFilePath(string tagName)
    {
        // Builds "<project>/Alarms/<tagName>.ALR" with the tag exactly as given. Unlike the daily
        // names from AssembleFilename, it is not upper-cased on Windows and carries no date.
        var projectPath = Paths.AppendProjectPath("Alarms");
        var filename = $"{tagName}.ALR";
        return Path.Combine(projectPath, filename);
    }

    /// <summary>
    /// Obtém o nome do arquivo diário associado a um alarme.
    /// </summary>
    /// <param name="tagName">O nome da tag associada ao alarme.</param>
    /// <param name="dt">A data para a qual o alarme está registrado.</param>
    private string AssembleFilename(string tagName, DateTime dt)
    {
        string filename = "";

        try
        {
            // Only on Windows is the tag upper-cased, so every casing of a tag maps to one file
            // name there, while other platforms keep the tag's casing. Example: "Boilers" on
            // Windows gives "BOILERS_", then the year, month and day of dt as eight digits, then
            // ".ALR".
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                tagName = tagName.ToUpper();
            }
            filename = $"{tagName}_{dt:yyyyMMdd}.ALR";
        }
        catch (Exception ex)
        {
            // Any exception, such as a null tagName reaching ToUpper on Windows, is logged and an
            // empty name is returned.
            RuntimeLogger.Log(LogLevel.MessageSeverity.Error,
                RuntimeSource.AlarmEngine, "alarmmanager AssembleFilename", ex);
            return "";
        }
        return filename;
    }

    #region AlarmItem

    /// <summary>
    /// Adiciona um item de monitoramento de alarme.
    /// </summary>
    /// <param name="item">O item de alarme a ser adicionado.</param>
    public void AddAlarmItem(AlarmItem item)
    {
        AlarmFields fields;
        string[] fieldsString;
        string tagConnected;

        // Null items and items without a tag are ignored without logging.
        if (item == null)
        {
            return;
        }

        tagConnected = item.Tag;
        if (string.IsNullOrEmpty(tagConnected))
        {
            return;
        }

        // A tag list written as "A, B" is stored as "A,B". onAlarmEventAsync and RemoveAlarmItem
        // build the same form from their tag names, so the keys match.
        if (tagConnected.Contains(", "))
        {
            tagConnected = tagConnected.Replace(", ", ",");
        }

        // The fields value is split by its text form. A value printing as "X, Y" gives two names,
        // each parsed back and registered as its own entry, while a single value gives one entry.
        // Enum.Parse throws on text it cannot map.
        fieldsString = item.Fields.ToString().Split(',');
        for (var i = 0; i < fieldsString.Length; i++)
        {
            var field = fieldsString[i];
            fields = (AlarmFields)Enum.Parse(typeof(AlarmFields), field.Trim());

            AddConfigItem(item, tagConnected, fields);
        }
    }

    /// <summary>
    /// Obtém o nome da tabela de banco de dados associada a um item de alarme.
    /// </summary>
    /// <param name="item">O item de alarme.</param>
    public string GetItemTableName(AlarmItem item)
    {
        // Turning '/' into the platform separator first lets both characters act as group path
        // separators.
        string group = item.Group.Replace("/", Path.DirectorySeparatorChar.ToString());

        var prefix = "alr_";
        string suffix;
        // Worked example: group "Plant/Area/Boilers" yields suffix "Plant_Area_", so prefixSuffix
        // is "alr_Plant_Area_". A group with no separator, such as "Boilers", has no folder part
        // and gives just "alr_".
        if (group.Contains(Path.DirectorySeparatorChar))
        {
            // The platform separators in the folder part are turned into '_'.
            suffix = group.Substring(0, group.LastIndexOf(Path.DirectorySeparatorChar)).Replace(Path.DirectorySeparatorChar.ToString(), "_") + "_";
        }
        else
        {
            suffix = "";
        }

        string prefixSuffix = prefix + suffix;

        // This reads _databaseManager, so the manager must already be set, as CheckTable does just
        // before calling this method. With a connection string, "_" plus the connection's suffix
        // is appended.
        string cnnName =
            !string.IsNullOrEmpty(_databaseManager.DatabaseConnection)
                ? "_" + DatabaseManager.GetSuffixDatabaseConnection(_databaseManager.DatabaseConnection)
                : "";
        // The last segment is cut at the platform separator of the normalised group.
        string groupName = group.Substring(
            group.LastIndexOf(Path.DirectorySeparatorChar) + 1);
        // Example result: "alr_Plant_Area_Boilers" followed by "_" and the connection suffix.
        // Without a connection string the name ends at the group's last segment.
        return (prefixSuffix + groupName) + cnnName;
    }

    /// <summary>
    /// Verifica se a tabela de banco de dados associada a um item de alarme existe e a cria se necessário.
    /// </summary>
    /// <param name="item">O item de alarme.</param>
    public bool CheckTable(AlarmItem item)
    {
        string tableName;
        List<DataBaseItems> columns;

        // Returns false, creating nothing, when there is no item or the item has no database
        // connection.
        if (item == null || string.IsNullOrEmpty(item.DatabaseConnection))
        {
            return false;
        }

        // The shared manager is reused while the connection string matches and replaced otherwise.
        // After this call, later database calls from any method use this item's connection until
        // another method swaps it.
        if (_databaseManager == null || _databaseManager.DatabaseConnection != item.DatabaseConnection)
        {
            _databaseManager = new DatabaseManager(item.DatabaseConnection);
        }

        // A failed TryConnect returns false before any table lookup.
        if (!_databaseManager.TryConnect(10))
        {
            return false;
        }

        // Only a missing table is created, with the columns from GetDefaultColumns, and the result
        // of CreateTable is returned. An existing table returns true without its columns being
        // checked.
        tableName = GetItemTableName(item);
        if (!_databaseManager.CheckTableExists(tableName))
        {
            columns = GetDefaultColumns();
            return _databaseManager.CreateTable(tableName, columns);
        }
        return true;
    }

    /// <summary>
    /// Handles three cases. If the tag and field are both known, the item is merged into the
    /// existing config through addItemConfig. If the tag is known but the field is new, a new entry
    /// is added to the tag's map. If the tag is unknown, a new inner map holding just this field is
    /// created.
    /// </summary>
    private void AddConfigItem(AlarmItem e, string _tagName, AlarmFields _fields)
    {
        Dictionary<AlarmFields, AlarmConfigItem>? items;
        AlarmConfigItem? ai;

        // This one lock guards the outer map and all inner maps together; it is the same object
        // onAlarmEventAsync locks while dispatching events.
        lock (_alarmConfigItems)
        {
            if (_alarmConfigItems.TryGetValue(_tagName, out items))
            {
                if (items.TryGetValue(_fields, out ai))
                {
                    ai.addItemConfig(e);
                    return;
                }
            }
            else
            {
                _alarmConfigItems.Add(_tagName, new Dictionary<AlarmFields, AlarmConfigItem>()
                {
                    { _fields, new AlarmConfigItem(e, _fields)}
                });
                return;
            }
            // Reached only when the tag exists but the field does not, because both other branches
            // return.
            items.Add(_fields, new AlarmConfigItem(e, _fields));
        }
    }

    /// <summary>
    /// Remove um item de alarme do monitoramento.
    /// </summary>
    /// <param name="item">O item de alarme a ser removido.</param>	
    public void RemoveAlarmItem(AlarmItem item)
    {
        string tagConnected;
        if (item != null)
        {
            tagConnected = item.Tag;
            if (!string.IsNullOrEmpty(tagConnected))
            {
                // The tag is normalised as in AddAlarmItem, so removal hits the stored key. All
                // fields of the tag are dropped at once.
                RemoveMonitoredTag(tagConnected.Replace(", ", ","));
            }
        }
    }

    /// <summary>
    /// Remove uma tag monitorada do sistema de monitoramento de alarmes.
    /// </summary>
    /// <param name="tagName">O nome da tag a ser removida.</param>
    public void RemoveMonitoredTag(string tagName)
    {
        // Null or empty names are ignored, and removing an unknown tag does nothing.
        if (_alarmConfigItems == null) return;
        if (string.IsNullOrEmpty(tagName)) return;
        lock (_alarmConfigItems)
        {
            if (_alarmConfigItems.ContainsKey(tagName))
            {
                _alarmConfigItems.Remove(tagName);
            }
        }
    }

    /// <summary>
    /// Verifica se uma tag está sendo monitorada para alarmes.
    /// </summary>
    /// <param name="sTag">O nome da tag a ser verificada.</param>
    public bool IsTagMonitored(string sTag)
    {
        // Checks the raw name, ignoring case. Unlike the getters below, it strips no spaces, '@'
        // or '#', and a null name makes the dictionary throw ArgumentNullException.
        return _alarmConfigItems.ContainsKey(sTag);
    }

    /// <summary>
    /// Obtém o nome do grupo de alarme associado a uma tag em um tipo específico de alarme.
    /// </summary>
    /// <param name="sTag">O nome da tag.</param>
    /// <param name="type">O tipo do alarme.</param>
    public string GetTagAlarmDocument(string sTag, AlarmFields type)
    {
        // The name is purified first, so "@Tank1" and "Tank1" find the same entry. An unconfigured
        // tag or field returns "".
        string pname = PurifyNameTag(sTag);
        Dictionary<AlarmFields, AlarmConfigItem>? items;
        AlarmConfigItem? ai;

        string group = "";
        if (_alarmConfigItems.TryGetValue(pname, out items))
        {
            if (items.TryGetValue(type, out ai))
            {
                group = ai.Group;
            }
        }

        return group;
    }

    /// <summary>
    /// Obtém o grupo de uma tag.
    /// </summary>
    /// <param name="tagName">O nome da tag.</param>
    /// <param name="tagsGroup">Tags agrupados</param>
    public string GetTagGroup(string tagName, Dictionary<string, List<string>>? tagsGroup = null)
    {
        // Linear search: the first group, in dictionary order, whose list contains the tag
        // (ignoring case) wins, and "" means none. Without a map argument, all groups are reloaded
        // on every call, so callers looping over many tags can pass one preloaded map.
        string group = "";
        if (!string.IsNullOrEmpty(tagName))
        {
            if (tagsGroup == null)
            {
                tagsGroup = TagsGroupUtil.GetAllTagsGroup();
            }

            foreach (var item in tagsGroup)
            {
                foreach (var tn in item.Value)
                {
                    if (tn.Equals(tagName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        group = item.Key;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(group))
                {
                    break;
                }
            }
        }

        return group;
    }

    /// <summary>
    /// Obtém o tipo de salvamento de uma tag em um tipo específico de alarme.
    /// </summary>
    /// <param name="sTag">O nome da tag.</param>
    /// <param name="type">O tipo do alarme.</param>
    public int GetTagSaveType(string sTag, AlarmFields type)
    {
        string pname = PurifyNameTag(sTag);
        Dictionary<AlarmFields, AlarmConfigItem>? items;
        AlarmConfigItem? ai;
        // -1 means the tag or field is not configured. onAlarmEventAsync treats 0 as save-to-disk
        // and any other value as save-to-database.
        var alarmType = -1;

        if (_alarmConfigItems.TryGetValue(pname, out items))
        {
            if (items.TryGetValue(type, out ai))
            {
                alarmType = ai.AlarmType;
            }
        }

        return alarmType;
    }

    /// <summary>
    /// Obtém a conexão de banco de dados associada a uma tag em um tipo específico de alarme.
    /// </summary>
    /// <param name="sTag">O nome da tag.</param>
    /// <param name="type">O tipo do alarme.</param>
    public string GetTagDatabaseConnection(string sTag, AlarmFields type)
    {
        string dbConn = "";
        var pname = PurifyNameTag(sTag);
        Dictionary<AlarmFields, AlarmConfigItem>? items;
        AlarmConfigItem? ai;
        ADocument? group;

        if (_alarmConfigItems.TryGetValue(pname, out items))
        {
            if (items.TryGetValue(type, out ai))
            {
                dbConn = ai.DatabaseConnection;
            }
        }
        // When the config entry is missing or has no connection, the alarm document owning the tag
        // is asked instead, using the unpurified name. The result stays "" if no document is
        // found.
        if (string.IsNullOrEmpty(dbConn))
        {
            group = AlarmsUtil.GetAlarmDocumentByTagName(sTag);
            if (group!=null)
            {
                dbConn = group.DatabaseConnection;
            }
        }
        return dbConn;
    }

    /// <summary>
    /// Obtém os campos monitorados de uma tag específica.
    /// </summary>
    /// <param name="sTag">O nome da tag.</param>
    /// <returns>Uma lista de inteiros representando os tipos de alarmes monitorados para a tag.</returns>
    public List<int> GetTagMonitoredFields(string sTag)
    {
        var monitoredFields = new List<int>();

        // Verifica se o dicionário foi inicializado e se a tag não é nula ou vazia
        if (_alarmConfigItems == null || string.IsNullOrWhiteSpace(sTag))
        {
            // A null, empty or whitespace tag gives an empty list.
            return monitoredFields;
        }

        // Purifica o nome da tag
        string pname = PurifyNameTag(sTag);

        // Tenta obter os itens de configuração de alarme para a tag especificada
        if (_alarmConfigItems.TryGetValue(pname, out var items) && items != null)
        {
            // Adiciona os campos monitorados à lista
            foreach (var field in items.Keys)
            {
                // Each configured field is returned as its integer enum value, in the inner map's
                // order.
                monitoredFields.Add((int)field);
            }
        }

        return monitoredFields;
    }

    private string PurifyNameTag(string e)
    {
        if (e == null) return string.Empty;
        e = e.Replace(" ", "");
        if (e.StartsWith('@') || e.StartsWith('#')) return e.Substring(1);
        return e;
    }

    /// <summary>
    /// Atualiza o estado do alarme de uma tag quando o estado de habilitação do alarme muda.
    /// </summary>
    /// <param name="tagName">O nome da tag.</param>
    /// <param name="type">O tipo do alarme.</param>
    /// <param name="enable">Indica se o alarme está habilitado.</param>
    public void UpdateTagsAlarmEnabledChanged(string tagName, int type, bool enable)
    {
        AlarmFields alarms;
        AlarmItem item;
        KeyValuePair<AlarmFields, AlarmConfigItem> conf;
        Dictionary<AlarmFields, AlarmConfigItem>? items;

        if (string.IsNullOrEmpty(tagName)) return;
        // "Group/Tag" is reduced to its last segment, as the alarm configuration names the tag.
        if (tagName.Contains("/"))
        {
            // "Plant/Area/Tank1" becomes "Tank1".
            tagName = tagName.Split('/').Last();
        }

        // Unknown tags are ignored, so this method only changes fields of tags already in the map.
        if (!_alarmConfigItems.TryGetValue(tagName.ToUpper(), out items)) return;

        alarms = (AlarmFields)type;

        // The first entry serves as a template: its clone carries the tag's configuration, and
        // only Fields is overwritten before it is re-added. If the clone is not an AlarmItem,
        // nothing changes.
        conf = items.First();
        item = conf.Value.Clone() as AlarmItem;

        if (item is null)
        {
            return;
        }

        // Disabling removes the field's entry, and disabling a field that is absent does nothing.
        // If that leaves the tag with no entries, one entry is put back under the same field key
        // with Fields set to None. The tag therefore stays in the map and IsTagMonitored still
        // returns true for it.
        if (!enable)
        {
            if (items.ContainsKey(alarms))
            {
                items.Remove(alarms);
                if (items.Count == 0)
                {
                    item.Fields = AlarmFields.None;
                    AddConfigItem(item, tagName, alarms);
                }
            }
            return;
        }

        // Enabling adds the field. If the field already has an entry, AddConfigItem merges the
        // clone into it through addItemConfig rather than adding a second one.
        item.Fields = (AlarmFields)type;
        AddConfigItem(item, tagName, alarms);
    }

    /// <summary>
    /// Atualiza o estado do alarme de uma tag quando a configuração do alarme muda.
    /// </summary>
    /// <param name="docName">O nome do grupo de alarme.</param>
    /// <param name="alarmType">O tipo de alarme.</param>
    /// <param name="connItem">O item de conexão de banco de dados associado à tag.</param>
    public void AlarmConfigChanged(string docName, int alarmType, string connItem)
    {
        ADocument? group;
        AlarmItem item;
        Dictionary<AlarmFields, AlarmConfigItem>? items;

        // Unknown document names are ignored.
        group = AlarmsUtil.GetAlarmDocument(docName);

        if (group == null) return;
        foreach (var obj in group.Alarms)
        {
            item = obj;

            // Every configured field of each monitored tag in the document gets the new connection
            // and save type. alarmType 0 then sends later events to the daily file and any other
            // value to the database; tags not in the map are skipped.
            if (_alarmConfigItems.TryGetValue((item.Tag).ToUpper(), out items))
            {
                foreach (var par in items)
                {
                    par.Value.DatabaseConnection = connItem;
                    par.Value.AlarmType = alarmType;
                }
            }
        }
    }

    /// <summary>
    /// Processa eventos de alarme para uma tag específica.
    /// </summary>
    /// <param name="item">O evento de alarme a ser processado.</param>
    /// <param name="type">O tipo do alarme.</param>
    public void onAlarmEvent(IAlarm item, AlarmFields type)
    {
        // Null events and events in the Normal state are dropped here, so a return to normal is
        // neither saved nor notified.
        if (item is null)
        {
            return;
        }

        if (item.AlarmStateEnum == EnumAlarmState.Normal)
        {
            return;
        }

        if (!string.IsNullOrWhiteSpace(item.TagName))
        {
            // onAlarmEventAsync is async void, so this call returns as soon as the work is queued
            // to the thread pool, without waiting for it to finish.
            onAlarmEventAsync(item, type);
        }
    }

    /// <summary>
    /// Processa eventos de alarme para uma tag específica de forma assíncrona.
    /// </summary>
    /// <param name="item">O evento de alarme a ser processado.</param>
    /// <param name="type">O tipo do alarme.</param>
    public async void onAlarmEventAsync(IAlarm item, AlarmFields type)
    {
        // The same null, Normal and empty-tag checks run again inside the task, so direct callers
        // of this public method get the same filtering.
        await Task.Run(() =>
        {
            Dictionary<AlarmFields, AlarmConfigItem>? items;
            string tagName;

            if (item is null)
            {
                return;
            }

            if (item.AlarmStateEnum == EnumAlarmState.Normal)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(item.TagName))
            {
                return;
            }

            tagName = item.TagName;
            // Same ", " to "," normalisation as AddAlarmItem, so multi-tag names match their
            // stored key.
            if (tagName.Contains(", "))
            {
                tagName = tagName.Replace(", ", ",");
            }

            // The lock is on the shared config dictionary, so events are handled one at a time and
            // do not reach _alarmConfigItems and _databaseManager while items are added or removed.
            lock (_alarmConfigItems)
            {
                if (_alarmConfigItems.TryGetValue(tagName.ToUpper(), out items))
                {
                    foreach (var par in items)
                    {
                        // The tag description is refreshed on every entry of the tag, including
                        // entries the field filter below then skips.
                        par.Value.TagDescription = item.TagDescription;

                        // IsChecked decides, from the entry's field and the event's type, whether
                        // this entry handles the event; rejected entries are neither written to
                        // disk nor to the database.
                        if (!AlarmUtils.IsChecked(par.Key, type))
                        {
                            continue;
                        }

                        // Save type 0 appends the event to the group's daily file, and any other
                        // value writes a row to the group's table. One event can match several
                        // entries and is then saved once per matching entry.
                        if (par.Value.AlarmType == 0)
                        {
                            /* Save last alarm event if alarm database type is selectd as an item */
                            WriteAlarmItemOnDisk(item, par.Value);
                            continue;
                        }

                        WriteEventItemOnDatabase(item, par.Value);
                    }
                }
            }

            /* process notification */
            ProcessNotification(tagName, item, type);
        });
    }

    /// <summary>
    /// Escreve itens de alarme discrepantes em arquivos.
    /// </summary>
    /// <param name="items">O dicionário contendo os itens de alarme discrepantes por tag.</param>
    public void WriteDiscrepantItems(Dictionary<string, AlarmEngItem[]>? items)
    {
        // Appends each item to its tag's daily file. The file is opened and closed again inside
        // its mutex for each item, so no writer is left open between items.
        if (items != null && items.Count > 0)
        {
            Mutex? _serverMutex;
            var fileStream = default(FileStream);
            var streamWriter = default(StreamWriter);
            string? fileName = null;
            foreach (var i in items)
            {
                foreach (var item in i.Value)
                {
                    // Each dictionary key supplies the file's tag part and each item's OrderTime
                    // its day, so one tag's items spanning several days land in several files
                    // under Paths.AlarmsPath.
                    string filename = AssembleFilename(i.Key, item.OrderTime);
                    var fullFilename = Path.Combine(Paths.AlarmsPath, filename);

                    // Any writer or stream still held from a previous item is closed before the
                    // next file is opened.
                    if (fileName == null || fileName != filename)
                    {
                        if (streamWriter != null)
                        {
                            streamWriter.Close();
                        }
                        if (fileStream != null)
                        {
                            fileStream.Close();
                            fileStream.Dispose();
                        }
                    }

                    {
                        // The mutex name is the full path with each separator replaced by '_', the
                        // same rule the other file methods of this class use. With initiallyOwned
                        // true, a newly created mutex is already held; an existing one is waited
                        // on until its holder releases it.
                        _serverMutex = new Mutex(true, fullFilename.Replace(Path.DirectorySeparatorChar.ToString(),"_"), out var createdNew);
                        if (!createdNew)
                        {
                            _serverMutex.WaitOne();
                        }
                        try
                        {
                            // FileMode.Append creates a missing file and writes at its end, one
                            // serialized item per line.
                            fileStream = new FileStream(fullFilename, FileMode.Append, FileAccess.Write);
                            streamWriter = new StreamWriter(fileStream);
                            streamWriter.WriteLine(item.Serialize());
                        }
                        finally
                        {
                            // After every item the finally block closes the writer and stream and
                            // releases the mutex, even when the write throws. The exception itself
                            // is not caught here and ends the loop.
                            if (streamWriter != null)
                            {
                                streamWriter.Close();
                                streamWriter = null;
                            }
                            if (fileStream != null)
                            {
                                fileStream.Dispose();
                                fileStream = null;
                            }
                            if (_serverMutex != null)
                            {
                                _serverMutex.ReleaseMutex();
                                _serverMutex = null;
                            }
                         }
                    }
                }
            }

            if (streamWriter != null)
            {
                streamWriter.Close();
                streamWriter = null;
            }
            if (fileStream != null)
            {
                fileStream.Dispose();
                fileStream.Close();
                fileStream = null;
            }
        }
    }

    /// <summary>
    /// Escreve itens de alarme em um arquivo de disco.
    /// </summary>
    /// <param name="alarm">O alarme a ser escrito.</param>
    /// <param name="confItem">A configuração do item de alarme.</param>
    public void WriteAlarmItemOnDisk(IAlarm alarm, AlarmConfigItem confItem)
    {
        string filename;
        Mutex? _serverMutex = null;
        StreamWriter? sw = null;
        FileStream? fs = null;
        AlarmEngItem? it = null;

        // In a redundant application, a server in the BackupInactive state adds nothing to the
        // daily files.
        if (ProjectSettingsHandler.IsAppRedundant &&
            RedundancyHelper.ServerStatus == StatusOfServer.BackupInactive)
        {
            return;
        }

        try
        {
            // The file is named after the config entry's group, not the tag, and dated by the
            // alarm's start time. All tags of group "Boilers" therefore append to one
            // "BOILERS_..." file per start day on Windows.
            filename = AssembleFilename(confItem.Group, alarm.StartTimeDate);
            var alarmsPath = Paths.AppendProjectPath("Alarms");
            var fullFilename = alarmsPath + Path.DirectorySeparatorChar + filename;

            // Same named-mutex rule as the other file methods: a new mutex is owned from creation,
            // an existing one is waited on.
            _serverMutex = new Mutex(true, fullFilename.Replace(Path.DirectorySeparatorChar.ToString(),"_"), out var createdNew);
            if (!createdNew)
                _serverMutex.WaitOne();

            // The event becomes an AlarmEngItem appended as one serialized line, the form that
            // getAlarmDataFromFile and the merge step read back line by line.
            it = new AlarmEngItem(alarm);
            fs = new FileStream(fullFilename, FileMode.Append, FileAccess.Write);
            sw = new StreamWriter(fs);
            sw.WriteLine(it.Serialize());
            RuntimeLogger.Log(LogLevel.MessageSeverity.Debug,
                RuntimeSource.AlarmEngine,
                string.Format(StringTable.AlarmManager_DebugLog_Disk, alarm.TagName, alarm.AlarmType));
        }
        catch (Exception ex)
        {
            // Failures, including a failed open, are logged and not rethrown, so the event loop
            // moves on to the next config entry.
            RuntimeLogger.Log(LogLevel.MessageSeverity.Error,
                RuntimeSource.AlarmEngine,
                "WriteAlarmItemOnDisk -- ", ex);
        }
        finally
        {
            // The item, writer and stream are disposed before the mutex is released, so the file
            // is closed before another holder of the lock can open it.
            if (it != null)
            {
                it.Dispose();
                it = null;
            }
            if (sw != null && sw.BaseStream.CanWrite)
            {
                sw.Close();
                sw = null;
            }
            if (fs != null)
            {
                fs.Close();
                fs.Dispose();
                fs = null;
            }
            if (_serverMutex != null)
            {
                _serverMutex.ReleaseMutex();
                _serverMutex = null;
            }
        }
    }

    /// <summary>
    /// Column set for new alarm tables. Its names, types and order match the row built by
    /// GetItemAsListStringItens, so a change to one needs the same change in the other.
    /// </summary>
    private List<DataBaseItems> GetDefaultColumns()
    {
        List<DataBaseItems> columns = new()
        {
            new DataBaseItems("tagName", "", "VARCHAR", DbType.String, false, false),
            new DataBaseItems("alarmState", "", "INTEGER", DbType.Int32, false, false),
            new DataBaseItems("lastAlarmState", "", "INTEGER", DbType.Int32, false, false),
            new DataBaseItems("type", "", "VARCHAR", DbType.String, false, false),
            new DataBaseItems("priorityInt", "", "INTEGER", DbType.Int32, false, false),
            new DataBaseItems("messageString", "", "VARCHAR", DbType.String, false, false),
            new DataBaseItems("groupString", "", "VARCHAR", DbType.String, false, false),
            new DataBaseItems("ts", "", "DECIMAL", DbType.Decimal, false, false),
            new DataBaseItems("ackTimeDate", "", "DECIMAL", DbType.Decimal, false, false),
            new DataBaseItems("returnTimeDate", "", "DECIMAL", DbType.Decimal, false, false),
            new DataBaseItems("tagDescription", "", "VARCHAR", DbType.String, false, false),
            new DataBaseItems("tagValue", "", "VARCHAR", DbType.String, false, false),
            new DataBaseItems("commentary", "", "VARCHAR", DbType.String, false, false)
        };
        return columns;
    }

    /// <summary>
    /// Builds a one-row batch in the shape SaveItem takes: a list of rows, each a list of column
    /// values. Times are stored as UTC ticks in DECIMAL columns; a missing acknowledge or return
    /// time is stored as 0, and a null TagValue or Commentary as "".
    /// </summary>
    private List<List<DataBaseItems>> GetItemAsListStringItens(IAlarm item)
    {
        var row = new List<DataBaseItems>()
            {
                new DataBaseItems("tagName",item.TagName, "VARCHAR",DbType.String, false, false),

                new DataBaseItems("alarmState",(int)item.AlarmStateEnum,"INTEGER",DbType.Int32, false, false),
                new DataBaseItems("lastAlarmState",(int)item.LastAlarmStateEnum,"INTEGER",DbType.Int32, false, false),

                new DataBaseItems("type",item.Type,"VARCHAR",DbType.String, false, false),
                new DataBaseItems("priorityInt",item.PriorityInt,"INTEGER",DbType.Int32, false, false),
                new DataBaseItems("messageString",item.MessageString,"VARCHAR",DbType.String, false, false),
                new DataBaseItems("groupString",item.GroupString,"VARCHAR",DbType.String, false, false),

                new DataBaseItems("ts",item.StartTimeDate.ToUniversalTime().Ticks, "DECIMAL",DbType.Decimal, false, false),
                new DataBaseItems("ackTimeDate",item.AckTimeDate.HasValue ? item.AckTimeDate.Value.ToUniversalTime().Ticks:0,"DECIMAL",DbType.Decimal, false, false),
                new DataBaseItems("returnTimeDate",item.ReturnTimeDate.HasValue ? item.ReturnTimeDate.Value.ToUniversalTime().Ticks : 0,"DECIMAL",DbType.Decimal, false, false),

                new DataBaseItems("tagDescription",item.TagDescription,"VARCHAR",DbType.String, false, false),
                new DataBaseItems("tagValue",item.TagValue ?? "","VARCHAR",DbType.String, false, false),
                new DataBaseItems("commentary",item.Commentary ?? "","VARCHAR",DbType.String, false, false)
            };
        return new List<List<DataBaseItems>>()
        {
           row
        };
    }

    /// <summary>
    /// A instância do <see cref="DatabaseManager"/>.
    /// </summary>
    public DatabaseManager DatabaseManager => _databaseManager!;

    /// <summary>
    /// Grava o item de evento de alarme no banco de dados.
    /// </summary>
    /// <param name="e">O evento do item de alarme.</param>
    /// <param name="item">O objeto do item de configuração de alarme.</param>
    private void WriteEventItemOnDatabase(IAlarm? e, AlarmConfigItem item)
    {
        string filename = "";
        string tableName = "";
        string prefix = "";
        string group;
        List<List<DataBaseItems>> items = null;
        Mutex? _serverMutex = null;

        // Database writes are skipped in more states than disk writes: in a redundant application,
        // Synchronizing, BackupInactive and PrimaryInactive all suppress them.
        if (ProjectSettingsHandler.IsAppRedundant &&
            RedundancyHelper.ServerStatus is StatusOfServer.Synchronizing or StatusOfServer.BackupInactive or StatusOfServer.PrimaryInactive)
        {
            return;
        }

        try
        {
            // The daily file name here only names the mutex, so database writes for a group and
            // day wait on the same lock as file writes for that file; no file is opened. A null
            // event throws at this point and is logged by the catch below.
            filename = AssembleFilename(item.Group, e!.StartTimeDate);
            string alarmsPath = Paths.AppendProjectPath("Alarms");
            var fullFilename = alarmsPath + Path.DirectorySeparatorChar + filename;
            _serverMutex = new Mutex(true, fullFilename.Replace(Path.DirectorySeparatorChar.ToString(), "_"), out var createdNew);
            if (!createdNew)
            {
                _serverMutex.WaitOne();
            }

            // Without a connection the event is logged as an error and dropped. The return still
            // passes through finally, which releases the mutex.
            if (string.IsNullOrEmpty(item.DatabaseConnection))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.AlarmEngine,
                    string.Format(StringTable.Alarm_NoDatabaseItem, e.TagName));
                return;
            }

            // The shared manager is reused or replaced as in CheckTable; this path does not check
            // for or create the table.
            if (_databaseManager == null || (_databaseManager.DatabaseConnection != item.DatabaseConnection))
            {
                _databaseManager = new DatabaseManager(item.DatabaseConnection);
            }
            items = GetItemAsListStringItens(e);

            // Same split as GetItemTableName, but the parts are passed separately:
            // "Plant/Area/Boilers" gives prefix "alr_Plant_Area_" and table "Boilers". The
            // connection string goes to SaveItem as its own argument.
            group = item.Group.Replace("/", Path.DirectorySeparatorChar.ToString());
            prefix = "alr_" + (group.Contains(Path.DirectorySeparatorChar)
                ? group.Substring(0, group.LastIndexOf(Path.DirectorySeparatorChar)).Replace(Path.DirectorySeparatorChar.ToString(), "_") + "_"
                : "");
            tableName = group.Substring(group.LastIndexOf(Path.DirectorySeparatorChar) + 1);

            // The result of SaveItem decides between the debug log and the error log below.
            var saveSucess = _databaseManager.SaveItem(tableName, items, prefix, item.DatabaseConnection, false, true);
            if (saveSucess)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.AlarmEngine,
                    string.Format(StringTable.AlarmManager_DebugLog_Database, e.TagName,
                        e.AlarmType));
                return;
            }

            // The error message uses the manager's ConnectionError when it is set, and a generic
            // connection error text otherwise.
            RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.AlarmEngine,
                string.Format(StringTable.AlarmManager_DebugLog_Database_Error, e.TagName, e.AlarmType,
                    string.IsNullOrEmpty(_databaseManager.ConnectionError) ? StringTable.Database_Connection_Error : _databaseManager.ConnectionError));
        }
        catch (Exception ex)
        {
            RuntimeLogger.Log(LogLevel.MessageSeverity.Error,
                RuntimeSource.AlarmEngine,
                "WriteEventItemOnDatabase -- ", ex);
        }
        finally
        {
            if (_serverMutex != null)
            {
                _serverMutex.ReleaseMutex();
                _serverMutex = null;
            }
        }
    }

    /// <summary>
    /// Reads one group's daily file for one day and returns the events whose tag and alarm type
    /// were requested. items maps a tag name, looked up upper-cased, to the alarm types wanted for
    /// it. When items is empty or the file does not exist, an empty list is returned without
    /// reading.
    /// </summary>
    public IList<AlarmHistItem> getAlarmDataFromFile(string tagGroup,
        Dictionary<string, List<AlarmFields>> items, DateTime day,
        AlarmHistFilter? alarmHistFilter = null)
    {
        AlarmEngItem? it;
        string jsonString;
        List<AlarmHistItem> list = new List<AlarmHistItem>();
        if (items.Count > 0)
        {
            var alarmsPath = Paths.AppendProjectPath("Alarms");
            var filename = AssembleFilename(tagGroup, day);
            var alarmsPathFilename = alarmsPath + Path.DirectorySeparatorChar + filename;
            if (File.Exists(alarmsPathFilename))
            {
                Mutex? _serverMutex = null;
                FileStream? fs = null;
                StreamReader? sr = null;

                try
                {
                    // Same per-file named mutex as the writers, so a read waits until a write in
                    // progress on this file finishes.
                    _serverMutex = new Mutex(true, alarmsPathFilename.Replace(Path.DirectorySeparatorChar.ToString(),"_"), out var createdNew);
                    if (!createdNew)
                    {
                        _serverMutex.WaitOne();
                    }

                    // FileShare.Read lets other readers open the file at the same time.
                    fs = new FileStream(alarmsPathFilename, FileMode.Open, FileAccess.Read, FileShare.Read);
                    sr = new StreamReader(fs);
                    while (!sr.EndOfStream)
                    {
                        jsonString = sr.ReadLine()!;
                        it = AlarmEngItem.Deserialize(jsonString);
                        // A line is kept only if it deserialises to an item with a tag, the
                        // upper-cased tag is a key of items, and the item's alarm type is in that
                        // key's list. Keys therefore need to be upper case unless the caller's
                        // dictionary ignores case.
                        if (it != null && !string.IsNullOrEmpty(it.TagName) && items.TryGetValue(it.TagName.ToUpper(), out var af) && af!.Contains(it.AlarmType))
                        {
                            // With a "Priority" filter, an item survives only if some filter value
                            // parses as an integer equal to its PriorityInt. Values "1" and "3"
                            // keep priority 3 and drop priority 2, and null or non-numeric values
                            // never match.
                            if (alarmHistFilter != null && alarmHistFilter.Filters.TryGetValue("Priority", out var priorityFilter))
                            {
                                if(!priorityFilter!.Any(p => p != null && int.TryParse( p.ToString(), out int priority) && priority == it.PriorityInt))
                                    continue;
                            }

                            list.Add(it);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A read failure is logged, and the items gathered up to that point are still
                    // returned.
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error,
                        RuntimeSource.AlarmEngine,
                        "getAlarmDataFromFile -- ", ex);
                }
                finally
                {
                    if (sr != null)
                    {
                        if (sr.BaseStream.CanRead)
                        {
                            sr.Close();
                            sr = null;
                        }
                    }

                    if (fs is { CanRead: true })
                    {
                        fs.Close();
                        fs.Dispose();
                        fs = null;
                    }

                    if (_serverMutex != null)
                    {
                        _serverMutex.ReleaseMutex();
                        _serverMutex = null;
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Returns one tag's stored events for the day starting at day, from the table of the tag's
    /// alarm group.
    /// </summary>
    public IList<AlarmHistItem> getAlarmDataFromDB(string tagName, DateTime day, AlarmFields field)
    {
        // Strips one leading '@' or '#'; the getters called next purify the name again.
        if (tagName.StartsWith('@') || tagName.StartsWith('#'))
        {
            tagName = tagName.Substring(1);
        }
        var dbConn = GetTagDatabaseConnection(tagName, field);
        var group = GetTagAlarmDocument(tagName, field);
        if (_databaseManager == null || (_databaseManager.DatabaseConnection != dbConn))
        {
            _databaseManager = new DatabaseManager(dbConn);
        }

        // The whole group path goes into the name, with '/' and the platform separator both turned
        // into '_', followed by "_" and the suffix the manager gives for the connection. Group
        // "Plant/Boilers" gives "alr_Plant_Boilers_" plus that suffix, and a tag with no group
        // gives a name starting "alr__".
        var tableName = "alr_" + group.Replace("/", Path.DirectorySeparatorChar.ToString())
            .Replace(Path.DirectorySeparatorChar.ToString(), "_") + "_" + _databaseManager!.GetSuffix(dbConn);

        // The range runs from day to one second before the next day, so a day given at midnight
        // covers 00:00:00 through 23:59:59.
        return _databaseManager!.GetAlarmItems(tableName, day, day.AddDays(1.0).AddSeconds(-1.0));
    }

    /// <summary>
    /// Folds each "*.ALR_redundancy" file in the alarms folder into the daily file it belongs to,
    /// then deletes it. Each file has its own try, so one failure is logged and leaves that
    /// redundancy file for a later run while the others continue.
    /// </summary>
    public void ProcessAlarmHistoryRedundancyFileMerge()
    {
        string __filter;
        string? __lineReadAlarmEng;
        string? __remainingRedundancyFile;
        StreamReader? __streamReaderCommonAlarmEng;
        StreamReader? __streamReaderStandbyAlarmEng;
        List<AlarmEngItem> __listStandbyAlarmEng;
        List<AlarmEngItem> __listCommonAlarmEng;
        Mutex? _serverMutex;
        var array = Directory.GetFiles(Paths.AlarmsPath);

        for (var idx = 0; idx < array.Length; idx++)
        {
            __filter = array[idx];
            _serverMutex = null;
            try
            {
                if (__filter.EndsWith(".ALR_redundancy"))
                {
                    // The redundancy file is read whole before the mutex is taken, one item per
                    // line. Lines that give no item are removed later by the null filter.
                    __streamReaderStandbyAlarmEng = new StreamReader(__filter);
                    __listStandbyAlarmEng = new List<AlarmEngItem>();
                    __listCommonAlarmEng = new List<AlarmEngItem>();

                    while ((__lineReadAlarmEng = __streamReaderStandbyAlarmEng.ReadLine()) != null)
                    {
                        __listStandbyAlarmEng.Add(AlarmEngItem.Deserialize(__lineReadAlarmEng));
                    }
                    __streamReaderStandbyAlarmEng.Close();

                    // The target is the path up to the last '_': "BOILERS_yyyyMMdd.ALR_redundancy"
                    // becomes "BOILERS_yyyyMMdd.ALR", since the '_' before the date comes earlier.
                    var __commonAlarmEng = __filter.Substring(0, __filter.LastIndexOf("_"));
                    // The target is locked with the per-file naming rule before it is read and
                    // rewritten, so this class's file writers wait meanwhile.
                    _serverMutex = new Mutex(true, __commonAlarmEng.Replace(Path.DirectorySeparatorChar.ToString(), "_"), out var createdNew);
                    if (!createdNew)
                    {
                        _serverMutex.WaitOne();
                    }

                    // A missing target is created empty so the read below has a file to open.
                    if (!File.Exists(__commonAlarmEng))
                    {
                        File.Create(__commonAlarmEng).Dispose();
                    }
                    __streamReaderCommonAlarmEng = new StreamReader(__commonAlarmEng);

                    while ((__lineReadAlarmEng = __streamReaderCommonAlarmEng.ReadLine()) != null)
                    {
                        __listCommonAlarmEng.Add(AlarmEngItem.Deserialize(__lineReadAlarmEng));
                    }
                    __streamReaderCommonAlarmEng.Close();

                    // Union keeps the common file's items first, then adds standby items, dropping
                    // any that AlarmEngItem's equality treats as already present. Nulls from
                    // unreadable lines are removed afterwards.
                    var topOpStandbyUnion = __listCommonAlarmEng
                        .Union(__listStandbyAlarmEng)
                        .Where(i => i != null)
                        .ToList();

                    // This StreamWriter rewrites the target from the start with the merged list.
                    // The redundancy file is deleted only after the writer closes, so a failure
                    // before then keeps it for another pass.
                    var __streamWriterWriteLine = new StreamWriter(__commonAlarmEng);

                    foreach (var __writeLine in topOpStandbyUnion)
                    {
                        __streamWriterWriteLine.WriteLine(__writeLine.Serialize());
                    }
                    __streamWriterWriteLine.Close();
                    File.Delete(__filter);
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error,
                    RuntimeSource.AlarmEngine,
                    "Merging alarm history redundancy files -- ", ex);
            }
            finally
            {
                if (_serverMutex != null)
                {
                    _serverMutex.ReleaseMutex();
                    _serverMutex = null;
                }
            }
        }

        // The redundancy flag is cleared only when a fresh directory listing finds no redundancy
        // file left, so files that failed to merge keep it set.
        __remainingRedundancyFile = Array.Find(Directory.GetFiles(Paths.AlarmsPath), f => f.EndsWith(".ALR_redundancy"));
        if (string.IsNullOrEmpty(__remainingRedundancyFile))
        {
            RedundancyHelper.HasALRFileToProcess = false;
        }
    }

    /// <summary>
    /// Queries one group's table for several tags over the start to end range, optionally filtered.
    /// </summary>
    public IList<AlarmHistItem> getAlarmDataFromDB(string group, List<Tuple<string, AlarmFields>> itemsName,
        DateTime start, DateTime end, AlarmHistFilter? alarmHistFilter = null)
    {
        var tagName = "";
        var field = AlarmFields.None;

        // Only the first tuple is used, to find the connection; all tags share the group's table.
        // With an empty list the tag is "" and the field None, and the connection then depends on
        // the lookups for an empty name.
        foreach (var (tag,key) in itemsName)
        {
            tagName = tag;
            field = key;
            break;
        }

        if (tagName.StartsWith('@') || tagName.StartsWith('#'))
        {
            tagName = tagName.Substring(1);
        }
        var dbConn = GetTagDatabaseConnection(tagName, field);
        if (_databaseManager == null || (_databaseManager.DatabaseConnection != dbConn))
        {
            _databaseManager = new DatabaseManager(dbConn);
        }
        // Unlike the single-tag overload, '/' and '\' are replaced literally on every platform.
        // "Plant/Boilers" and "Plant\Boilers" both give "alr_Plant_Boilers_" plus the connection
        // suffix.
        string tableName = "alr_" + group.Replace("/", "\\").Replace("\\", "_") + "_" + _databaseManager!.GetSuffix(dbConn);
 
        // itemsName, the range and the filter are passed to GetAlarmItems unchanged.
        return _databaseManager!.GetAlarmItems(tableName, itemsName, start, end, alarmHistFilter);	 
    }
    #endregion AlarmItem

    #region Notifications

    /// <summary>
    /// Adiciona um item de notificação de alarme a uma tag específica.
    /// </summary>
    /// <param name="tagName">O nome da tag.</param>
    /// <param name="item">O item de notificação de alarme a ser adicionado.</param>
    public void AddAlarmNotification(string? tagName, AlarmNotificationItem item)
    {
        List<AlarmNotificationItem>? items;

        // Null or empty tags are ignored.
        if (string.IsNullOrEmpty(tagName)) return;

        if (tagName.Contains(", "))
        {
            tagName = tagName.Replace(", ", ",");
        }

        // Keys are stored upper-cased after the ", " normalisation, matching ProcessNotification's
        // lookup. Repeated calls append, so an item added twice is processed twice.
        if (!_notifications.TryGetValue(tagName.ToUpper(), out items))
        {
            items = new List<AlarmNotificationItem>();
            _notifications.Add(tagName.ToUpper(), items);
        }

        items.Add(item);
    }

    /// <summary>
    /// Processa uma notificação de alarme.
    /// </summary>
    /// <param name="tagName">O nome da tag.</param>
    /// <param name="item">O item de alarme associado à notificação.</param>
    /// <param name="type">O tipo do alarme.</param>
    private void ProcessNotification(string tagName, IAlarm item, AlarmFields type)
    {
        List<AlarmNotificationItem>? items;

        // Only the Active state notifies. Other non-normal states are still saved by
        // onAlarmEventAsync but send nothing.
        if (item.AlarmStateEnum != EnumAlarmState.Active)
        {
            return;
        }

        if (!_notifications.TryGetValue(tagName.ToUpper(), out items))
        {
            return;
        }

        foreach (var obj in items)
        {
            var not = obj;
            // Items whose notification is disabled or not configured for this alarm type are
            // skipped.
            if (!not.IsNotificationEnabled() || !not.HasConfigured(type))
            {
                continue;
            }

            foreach (var t in not.NotificationItems)
            {
                var aux = t;

                // NotificationType 0 sends e-mail and 1 sends WhatsApp; other values are ignored.
                switch (aux.NotificationType)
                {
                    case 0:
                    {
                        List<EmailSetting> emailConfigurations = ProjectSettingsHandler.Emails;
                        if (emailConfigurations.Count > 0)
                        {
                            // The identification passed first is the alias of the first configured
                            // e-mail setting, while the address comes from the setting whose alias
                            // matches the notification item. No settings, or no match, means
                            // nothing is sent.
                            string emailIdentification = emailConfigurations[0].Alias;
                            EmailSetting? emailSetting = emailConfigurations.FirstOrDefault(e => e.Alias == aux.Alias);
                            if (emailSetting != null)
                            {
                                // Subject and body are built by ParseMessage from the
                                // notification's templates, using the tag, the alarm type's name,
                                // the tag value and the alarm message.
                                string? subject = not.ParseMessage(not.Subject, tagName, type.ToString(),
                                    item.TagValue, item.MessageString);
                                string emailContent = not.ParseMessage(not.Body, tagName, type.ToString(),
                                    item.TagValue, item.MessageString);

                                SVApplications.SendEmail(emailIdentification, emailSetting.Email, subject,
                                    emailContent);
                            }
                        }

                        break;
                    }
                    case 1:
                    {
                        List<WhatsAppSetting> whatsAppConfigurations = ProjectSettingsHandler.WhatsApps;
                        if (whatsAppConfigurations.Count > 0)
                        {
                            // Same pattern for WhatsApp: the first setting's alias is passed as
                            // identification, the setting matching the item's alias supplies the
                            // phone, and only the body template is parsed.
                            string whatsAppIdentification = whatsAppConfigurations[0].Alias;
                            WhatsAppSetting? whatsAppSetting = whatsAppConfigurations.FirstOrDefault(e => e.Alias == aux.Alias);
                            if (whatsAppSetting != null)
                            {
                                string whatsAppContent = not.ParseMessage(not.Body, tagName, type.ToString(),
                                    item.TagValue, item.MessageString);

                                SVApplications.SendWhatsApp(whatsAppIdentification, whatsAppSetting.Phone,
                                    whatsAppContent);
                            }
                        }

                        break;
                    }
                }
            }
        }
    }
    #endregion Notifications

    #endregion Methods
}
