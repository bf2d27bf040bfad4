using System.Windows.Input;
using System.Windows.Controls;

namespace Suite.Controls
{
    /// <summary>
    /// Класс, в котором содержатся статические команды, описывающие различные функции, применяемые в дереве проекта
    /// </summary>
    public abstract class TreeViewCommands
    {
              /// <summary>
        ///Импорт библиотечных документов   
        /// </summary>
        public static readonly RoutedUICommand ImportLibDocuments = new RoutedUICommand("Import", "ImportLibDocuments", typeof(StudioTreeView));

        /// <summary>
        /// Экспорт библиотечных документов
        /// </summary>
        public static readonly RoutedUICommand ExportLibDocuments = new RoutedUICommand("Export", "ExportLibDocuments", typeof(StudioTreeView));

              /// <summary>
        /// Экспорт библиотечного документа   
        /// </summary>
        public static readonly RoutedUICommand ExportLibDocument = new RoutedUICommand("Export", "ExportLibDocument", typeof(StudioTreeView));

        /// <summary>
        /// Импорт графических документов
        /// </summary>
        public static readonly RoutedUICommand ImportUserObjects = new RoutedUICommand("Import", "ImportGraphicDocuments", typeof(StudioTreeView));

        /// <summary>
        /// Экспорт графических документов
        /// </summary>
        public static readonly RoutedUICommand ExportUserObjects = new RoutedUICommand("Export", "ExportGraphicDocuments", typeof(StudioTreeView));

        /// <summary>
        /// Экспорт графического документа
        /// </summary>
        public static readonly RoutedUICommand ExportUserObject = new RoutedUICommand("Export", "ExportGraphicDocument", typeof(StudioTreeView));

        /// <summary>
        /// Сохранение в виде HTML выбранного документа   
        /// </summary>
        public static readonly RoutedUICommand SaveHTMLDocument = new RoutedUICommand("SaveHTML", "SaveHTMLDocument", typeof(StudioTreeView));

        /// <summary>
        /// Сохранение в виде HTML папки с документами   
        /// </summary>
        public static readonly RoutedUICommand SaveHTMLFolder = new RoutedUICommand("SaveHTML", "SaveHTMLFolder", typeof(StudioTreeView));

        /// <summary>
        /// Сохранение в виде HTML всех вкладок   
        /// </summary>
        public static readonly RoutedUICommand SaveHTMLAllDocs = new RoutedUICommand("SaveHTML", "SaveHTMLAllDocs", typeof(StudioTreeView));

        /// <summary>
        /// Сохранение в виде HTML всех открытых окон   
        /// </summary>
        public static readonly RoutedUICommand SaveHTMLAllOpenDocs = new RoutedUICommand("SaveHTML", "SaveHTMLAllOpenDocs", typeof(StudioTreeView));

        /// <summary>
        /// Развернуть все
        /// </summary>
        public static readonly RoutedUICommand ExpanderAll = new RoutedUICommand("Expander", "ExpanderAll", typeof(StudioTreeView));

        /// <summary>
        /// Свернуть все
        /// </summary>
        public static readonly RoutedUICommand CollapseAll = new RoutedUICommand("Collapse", "CollapseAll", typeof(StudioTreeView));

        /// <summary>
        /// Создание простого правила
        /// </summary>
        public static readonly RoutedUICommand CreateSingleRule = new RoutedUICommand("CreateSingleRule", "CreateSingleRule", typeof(StudioTreeView));

        /// <summary>
        /// Создание блок-схемы
        /// </summary>
        public static readonly RoutedUICommand CreateFlowchart = new RoutedUICommand("CreateFlowchart", "CreateFlowchart", typeof(StudioTreeView));

        /// <summary>
        /// Создание набора правил
        /// </summary>
        public static readonly RoutedUICommand CreateRuleSets = new RoutedUICommand("CreateRuleSets", "CreateRuleSets", typeof(StudioTreeView));

        /// <summary>
        /// Создание расширенного набора правил
        /// </summary>
        public static readonly RoutedUICommand CreateAdvancedRuleSets = new RoutedUICommand("CreateAdvancedRuleSets", "CreateAdvancedRuleSets", typeof(StudioTreeView));

        /// <summary>
        /// Открытие набора правил
        /// </summary>
        public static readonly RoutedUICommand OpenRuleSets = new RoutedUICommand("OpenRuleSets", "OpenRuleSets", typeof(StudioTreeView));

        /// <summary>
        /// Переименоване набора правил
        /// </summary>
        public static readonly RoutedUICommand RenameRuleSets = new RoutedUICommand("RenameRuleSets", "RenameRuleSets", typeof(StudioTreeView));

        /// <summary>
        /// Установить пароль на набор правил
        /// </summary>
        public static readonly RoutedUICommand ProtectWithPassword = new RoutedUICommand("ProtectWithPassword", "ProtectWithPassword", typeof(StudioTreeView));

        /// <summary>
        /// Снять пароль с набора правил
        /// </summary>
        public static readonly RoutedUICommand RemovePassword = new RoutedUICommand("RemovePassword", "RemovePassword", typeof(StudioTreeView));

        /// <summary>
        /// Создание нового устройства
        /// </summary>
        public static readonly RoutedUICommand NewDevice = new RoutedUICommand("NewDevice", "NewDevice", typeof(StudioTreeView), new InputGestureCollection() { new KeyGesture(Key.N, ModifierKeys.Control) });

        /// <summary>
        /// Открытие устройства
        /// </summary>
        public static readonly RoutedUICommand OpenDevice = new RoutedUICommand("OpenDevice", "OpenDevice", typeof(StudioTreeView), new InputGestureCollection() { new KeyGesture(Key.O, ModifierKeys.Control) });

    }
}
