/*
 * Static WPF helpers grouped in one partial class. They cover appending error entries to a daily
 * dump file, turning objects into XAML bytes and back, and searching the visual tree. They also
 * look up DataGrid cells, clean strings for file names, and read the active view and data-context
 * ids by reflection. Other members capture a WinForms control as a frozen bitmap, check the
 * registry uninstall lists, translate WPF keys to characters through user32, raise static events
 * for tag-picker focus and view opening, and run a nested dispatcher loop. The shared state is the
 * two static events and the two static permission dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Windows.Threading;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridRow = System.Windows.Controls.DataGridRow;
using DataGridCellsPresenter = System.Windows.Controls.Primitives.DataGridCellsPresenter;
using Key = System.Windows.Input.Key;
using ConfigSuite.Security;
using Kernel.Tag;
using Microsoft.Win32;

namespace WPFHelpers
{
    [Serializable]
    public partial class WPFHelper
    {

        #region WebDump


        /// <summary>
        /// Appends one entry to today's dump file. The entry holds the message, an optional
        /// tab-indented Source line and an optional Additional Info line preceded by a blank line.
        /// A dashed line carrying the timestamp and a plain dashed line follow, then blank lines to
        /// separate entries. Any failure is swallowed, including a missing dump folder, so logging
        /// never throws to the caller.
        /// </summary>
        public static void AddExceptionToWebDumpFile(string message, string source = null, string additionalInfo = null)
        {
            try
            {
                // One timestamp is used for both the file name and the entry header, so an entry
                // always lands in the file whose date matches its header.
                DateTime dt = DateTime.Now;

                // The second argument true opens the file in append mode and creates it when
                // absent, so entries from the same day accumulate in one file.
                using (StreamWriter writer = new StreamWriter(GetDumpFileName(dt), true))
                {
                    StringBuilder output = new StringBuilder();
                    output.AppendLine(message);

                    if (!string.IsNullOrEmpty(source))
                        output.AppendLine("\tSource: " + source);

                    if (!string.IsNullOrEmpty(additionalInfo))
                        output.AppendLine("\n\tAdditional Info: " + additionalInfo);


                    output.AppendLine("-------------------------------\t" + string.Format("{0:yyyy/MM/dd - HH:mm:ss}", dt) + "\t-------------------------------");

                    output.AppendLine(string.Format("-------------------------------------------------------------------------------------", dt));

                    output.AppendLine("");

                    writer.WriteLine(output.ToString());

                    writer.Close();
                }

            }
            catch { }
        }


        /// <summary>
        /// Builds a file name of the form WebDump_ followed by the date as yyyyMMdd and the .dump
        /// extension, inside Kernel.Helpers.Paths.DumpFilesPath, giving one file per calendar day.
        /// </summary>
        private static string GetDumpFileName(DateTime date)
        {
            return System.IO.Path.Combine(Kernel.Helpers.Paths.DumpFilesPath, string.Format("WebDump_{0:yyyyMMdd}.dump", date));
        }


        #endregion





        #region PMS

        /// <summary>
        /// Translates a virtual key and scan code into Unicode text, using the given 256-byte
        /// keyboard state. It returns the character count, or a negative value for a dead key.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ToUnicode")]
        public static extern int ToUnicode(uint wVirtKey,
                                    uint wScanCode,
                                    byte[] lpKeyState,
                                    [Out,
                                     MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder pwszBuff,
                                    int cchBuff,
                                    uint wFlags);
        /// <summary>
        /// Fills a 256-byte array with the current state of every virtual key; GetCharFromKey
        /// passes it to ToUnicode so modifiers such as Shift affect the result.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetKeyboardState")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);
        /// <summary>
        /// Translation modes for MapVirtualKey; GetCharFromKey uses only the
        /// virtual-key-to-scan-code mode.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
        }
        /// <summary>
        /// Converts between virtual keys, scan codes and characters according to the MapType
        /// passed.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        //convert object into byte array (saved as XAML)
        public static byte[] ConvertObjectToByteArray(Object obj)
        {
            // A null object yields this empty array, which ConvertByteArrayToObject turns back
            // into null.
            byte[] objToByteArray = new byte[0];

            if (obj != null)
            {
                // XamlWriter.Save goes through a temporary file whose bytes are read back and then
                // deleted, so the result is the XAML markup text encoded as bytes.
                string tempFileName = System.IO.Path.GetTempFileName();
                FileStream fs = new FileStream(tempFileName, FileMode.Create);
                XamlWriter.Save(obj, fs);
                fs.Close();
                fs.Dispose();
                fs = null;
                objToByteArray = File.ReadAllBytes(tempFileName);
                File.Delete(tempFileName);
            }

            return objToByteArray;
        }

        /// <summary>
        /// Convert bytes (XAML) back to an object
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static object ConvertByteArrayToObject(byte[] bytes)
        {
            Object obj = null;

            if (bytes == null)
                return null;

            if (bytes.Length == 0)
                return null;
            // The bytes must be XAML markup such as ConvertObjectToByteArray produces;
            // XamlReader.Load builds a new object graph from it and throws on malformed input.
            MemoryStream ms = new MemoryStream(bytes);
            ms.Seek(0, SeekOrigin.Begin);

            obj = XamlReader.Load(ms);
            ms.Close();
            ms.Dispose();

            return obj;
        }

        /// <summary>
        /// Find top level, i.e., parent control (used to find parent user control)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="childObject"></param>
        /// <returns></returns>
        public static T GetVisualParent<T>(System.Windows.Media.Visual childObject) where T : System.Windows.Media.Visual
        {
            // The walk starts at childObject itself, so a child that is already a T is returned
            // unchanged. Otherwise it climbs until a T is found or the root's null parent ends the
            // loop, giving null.
            DependencyObject parent = childObject;
            while ((parent != null) && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as T;
        }

        /// <summary>
        /// Find visual child (recursive) within a control by a given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="visual"></param>
        /// <returns></returns>
        public static T FindVisualChild<T>(System.Windows.Media.Visual visual) where T : System.Windows.Media.Visual
        {
            if (visual != null)
            {
                // Depth-first search in child order: a child's whole subtree is searched before
                // its next sibling, so the result is the first match in that order, not
                // necessarily the shallowest one.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
                {
                    Visual child = (Visual)VisualTreeHelper.GetChild(visual, i);
                    if (child != null)
                    {
                        T correctlyTyped = child as T;
                        if (correctlyTyped != null)
                            return correctlyTyped;

                        T descendent = FindVisualChild<T>(child);
                        if (descendent != null)
                            return descendent;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every descendant of obj that is a T, excluding obj itself. It recurses even
        /// into matches, so nested matches are included, each parent ahead of its own descendants.
        /// </summary>
        public static List<T> FindAllVisualChild<T>(System.Windows.DependencyObject obj) where T : System.Windows.DependencyObject
        {
            List<T> lstObjs = new List<T>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null)
                {
                    if (child is T)
                    {
                        lstObjs.Add((T)child);
                    }
                    List<T> lstGreatChild = FindAllVisualChild<T>(child);

                    if (lstGreatChild.Count > 0)
                        lstObjs.AddRange(lstGreatChild);

                }
            }

            return lstObjs;
        }

        /// <summary>
        /// Like FindAllVisualChild, but matching uses the exact runtime type listed in lstType, so
        /// subclasses of a listed type are skipped. Every listed type must be assignable to T or
        /// the cast throws.
        /// </summary>
        public static List<T> FindAllVisualChildFromTypes<T>(System.Windows.DependencyObject obj, List<Type> lstType) where T : System.Windows.DependencyObject
        {
            List<T> lstObjs = new List<T>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null)
                {
                    if (lstType.Contains(child.GetType()))
                    {
                        lstObjs.Add((T)child);
                    }
                    List<T> lstGreatChild = FindAllVisualChildFromTypes<T>(child, lstType);

                    if (lstGreatChild.Count > 0)
                        lstObjs.AddRange(lstGreatChild);

                }
            }

            return lstObjs;
        }

        /// <summary>
        /// Get the cell of a DataGrid
        /// </summary>
        /// <param name="row"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        public static DataGridCell GetCell(DataGrid grid, DataGridRow row, int columnIndex = 0)
        {
            if (row != null)
            {
                DataGridCellsPresenter presenter = FindVisualChild<DataGridCellsPresenter>(row);


                // With row virtualization the row may have no generated cells yet. Scrolling the
                // row and column into view realizes them before searching again; columnIndex must
                // be a valid index into grid.Columns.
                if (presenter == null)
                {
                    grid.ScrollIntoView(row, grid.Columns[columnIndex]);
                    presenter = FindVisualChild<DataGridCellsPresenter>(row);
                }
                // ContainerFromIndex gives null when the cell at that column has not been
                // generated.
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);

                return cell;
            }
            return null;
        }

        /// <summary>
        /// Uppercase the 1st letter of a string, set the rest to lowercase
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string ToUpperFirst(string source)
        {
            // Null and empty both give an empty string, so the caller never receives null. The
            // rest of the text is lowercased first; for example "hELLO wORLD" becomes "Hello
            // world".
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            // convert to char array of the string
            char[] letters = source.ToLower().ToCharArray();
            letters[0] = char.ToUpper(letters[0]);

            // return the array made of the new string char array
            return new string(letters);
        }

        /// <summary>
        /// Clean a string of invalid characters: !@#$%%^&*()+-={}|[]\:";'<>?,/\\”’`
        /// these characters are invalid for a file name.
        /// The if clause is not mandatory, it will work without.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string RemoveInvalidCharacters(string text, bool removeAccents = true)
        {
            // Accents are stripped before filtering so accented letters survive as plain letters.
            // For example, "Café #1.txt" becomes "Cafe #1.txt" and then "Cafe 1.txt", while with
            // removeAccents false it becomes "Caf 1.txt".
            if (removeAccents)
                text = RemoveAccents(text);
            // Keeps only ASCII letters, digits, dot, underscore, space, parentheses and hyphen;
            // text must not be null here because Regex.Replace rejects it.
            return new Regex("[^a-zA-Z0-9._ ()-]").Replace(text, "");
        }

        /// <summary>
        /// Removes diacritics (accents) from a string so that non-English letters can be kept in file names.
        /// </summary>
        /// <returns></returns>
        public static string RemoveAccents(string text)
        {
            // Null, empty and whitespace-only strings are returned as they are.
            if (string.IsNullOrWhiteSpace(text))
                return text;

            // FormD splits a composed letter into its base letter plus combining marks, for
            // example "é" into "e" followed by a combining acute accent. The loop then drops the
            // marks, which are classed as NonSpacingMark.
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder();

            for (int i = 0; i < normalizedString.Length; i++)
            {
                Char c = normalizedString[i];
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            // Recomposing to FormC keeps the remaining text in its usual composed form.
            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Reads MainWindow.ActiveView.Document.Name by reflection on the runtime types. Any
        /// missing property or null step throws and is caught, giving an empty string; a Name that
        /// is not a string gives null.
        /// </summary>
        public static string GetActiveView()
        {
            dynamic result = null;
            string viewName = null;

            try
            {
                dynamic ssiv4 = Application.Current.MainWindow;

                result = ssiv4.GetType().GetProperty("ActiveView").GetValue(ssiv4, null);
                result = result.GetType().GetProperty("Document").GetValue(result, null);
                result = result.GetType().GetProperty("Name").GetValue(result, null);

                viewName = result as string;

            }
            catch (Exception ex)
            {
                viewName = "";
            }
            return viewName;
        }

        /// <summary>
        /// Reads MainWindow.ActiveView.Document.Path. When Document is null the result stays null
        /// and null is returned, whereas a failure anywhere else returns an empty string.
        /// </summary>
        public static string GetActiveViewPath()
        {
            dynamic result = string.Empty;
            string viewPath = null;

            try
            {
                dynamic ssiv4 = Application.Current.MainWindow;

                result = ssiv4.GetType().GetProperty("ActiveView").GetValue(ssiv4, null);
                result = result.GetType().GetProperty("Document").GetValue(result, null);

                if (result != null)
                    result = result.GetType().GetProperty("Path").GetValue(result, null);

                viewPath = result as string;

            }
            catch (Exception ex)
            {
                viewPath = "";
            }
            return viewPath;
        }

        /// <summary>
        /// Reads a public Id property by reflection; dataContext must be non-null and expose Id,
        /// otherwise the call throws.
        /// </summary>
        public static object GetDataContextAlarmId(object dataContext)
        {
            return dataContext.GetType().GetProperty("Id").GetValue(dataContext, null);
        }

        /// <summary>
        /// Reads dataContext.Event.Id; a null Event gives null, but dataContext must expose an
        /// Event property.
        /// </summary>
        public static object GetDataContextEventId(object dataContext)
        {

            dynamic info = dataContext.GetType().GetProperty("Event").GetValue(dataContext, null);

            if (info != null)
                info = info.GetType().GetProperty("Id").GetValue(info, null);

            return info;

        }

        /// <summary>
        /// Unlike the other id readers, this tolerates a data context without a HistoryID property
        /// and returns null for it.
        /// </summary>
        public static object GetDataContextHistoryId(object dataContext)
        {
            var prop = dataContext.GetType().GetProperty("HistoryID");

            if (prop != null)
                return prop.GetValue(dataContext, null);

            return null;
        }

        /// <summary>
        /// Follows MainWindow.DataContext.ActiveView.Content.IsLoading and returns the value's
        /// text, such as "True" or "False". It returns an empty string when ActiveView is null or
        /// when any step throws.
        /// </summary>
        public static string GetActiveViewerIsLoading()
        {
            dynamic result = null;

            PropertyInfo isLoading = null;

            try
            {
                dynamic ssiv4 = Application.Current.MainWindow;

                result = ssiv4.GetType().GetProperty("DataContext").GetValue(ssiv4, null);
                result = result.GetType().GetProperty("ActiveView").GetValue(result, null);

                if (result != null)
                    result = result.GetType().GetProperty("Content").GetValue(result, null);

                if (result != null)
                    isLoading = result.GetType().GetProperty("IsLoading");

                if (isLoading != null)
                    result = isLoading.GetValue(result, null);

                if (result != null)
                    return result.ToString();

                return "";

            }
            catch (Exception ex)
            {
                return "";
            }
        }


        /// <summary>
        /// Releases a GDI object handle; GetScreen uses it to free the handle created by
        /// GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// The control must have a non-empty client area, because a Bitmap with zero width or
        /// height cannot be created.
        /// </summary>
        public static BitmapSource GetScreen(System.Windows.Forms.Control wb)
        {
            Rectangle bounds = wb.ClientRectangle;
            // The bitmap is sized from ClientRectangle, and drawing uses the same rectangle.
            Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height);
            wb.DrawToBitmap(bitmap, bounds);

            // The GDI handle from GetHbitmap is released once the conversion is done.
            IntPtr hBitmap = bitmap.GetHbitmap();
            BitmapSource bitmapSource;
            try
            {
                // The pixels are copied into a WPF BitmapSource, so the GDI handle and the GDI+
                // bitmap can be released afterwards.
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                      hBitmap,
                      IntPtr.Zero,
                      Int32Rect.Empty,
                      BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }

            // Freezing makes the result immutable and usable from threads other than the one that
            // created it.
            bitmapSource.Freeze();
            bitmap.Dispose();
            bitmap = null;

            return bitmapSource;
        }



        /// <summary>
        /// Searches the 64-bit uninstall list, or the Wow6432Node list when x86Platform is true.
        /// Any registry error, including a missing key, gives false.
        /// </summary>
        public static bool IsProgramInstalled(string displayName, bool x86Platform)
        {
            try
            {
                string uninstallKey = string.Empty;

                if (!x86Platform)
                    uninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                else
                    uninstallKey = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(uninstallKey))
                {
                    try
                    {
                        string[] names = rk.GetSubKeyNames();
                        for (int i = 0; i < names.Length; i += 1)
                        {
                            // This compares subkey names and the DisplayName values inside them,
                            // ignoring case under the current culture.
                            if (names[i].Equals(displayName, StringComparison.CurrentCultureIgnoreCase))
                                return true;
                            using (RegistryKey sk = rk.OpenSubKey(names[i]))
                            {
                                if (sk != null && string.Equals(sk.GetValue("DisplayName") as string, displayName, StringComparison.CurrentCultureIgnoreCase))
                                    return true;
                            }
                        }
                    }
                    finally
                    {
                        if (rk != null)
                            rk.Dispose();
                    }
                }
            }
            catch (Exception)
            {

            }
            return false;
        }


        /// <summary>
        /// Raised through OnFocusTagPicker with no arguments; registration is managed by the helper
        /// methods below.
        /// </summary>
        public static event FocusTagPicker FocusTagPickerEvent;

        /// <summary>
        /// Helper function to call this event.
        /// Use this function in your code instead of calling 
        /// FocusTagPickerEvent() directly, since care 
        /// must be taken to check first that there is an 
        /// event handler attached.
        /// </summary>
        public static void OnFocusTagPicker()
        {
            if (FocusTagPickerEvent != null)
                FocusTagPickerEvent();
        }

        /// <summary>
        /// Helper function to register an 
        /// event handler. This will enable you to 
        /// use += instead of add, in your handler 
        /// registration programming logic.
        /// </summary>
        /// <param name="handler">Reference to a 
        /// method that matches the FocusTagPicker 
        /// signature (returns void; takes no input 
        /// parameters).
        /// </param>
        public static void RegisterOnFocusTagPicker(FocusTagPicker handler)
        {

            // Removing any existing registration of the same method before adding keeps each
            // handler method in the invocation list at most once.
            if (FocusTagPickerEvent == null)
            {
                FocusTagPickerEvent += handler;
            }
            else
            {
                //unregister to make sure it's not already
                //registered or more than once.
                UnregisterOnFocusTagPicker(handler);
                FocusTagPickerEvent += handler;
            }
        }

        /// <summary>
        /// Helper function to unregister an 
        /// event handler. This will enable you to 
        /// use -= instead of remove, in your handler 
        /// registration programming logic.
        /// </summary>
        /// <param name="handler">Reference to a 
        /// method that matches the FocusTagPicker 
        /// signature (returns void; takes no input 
        /// parameters).
        /// </param>
        public static void UnregisterOnFocusTagPicker(FocusTagPicker handler)
        {

            // Each invocation-list entry whose Method equals the handler's Method triggers one
            // removal. For example, a handler added twice produces two entries and therefore two
            // removals.
            if (FocusTagPickerEvent != null)
            {
                System.Delegate[] theDelegates = FocusTagPickerEvent.GetInvocationList();
                for (int i = 0; i < theDelegates.Length; i++)
                {
                    if (theDelegates[i].Method == handler.Method)
                    {
                        FocusTagPickerEvent -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Helper function to determine if a 
        /// particular event has an associated 
        /// event handler reference already registered.
        /// </summary>
        /// <param name="prospectiveHandler">Reference to a 
        /// method that matches the FocusTagPicker 
        /// signature (returns void; takes no input 
        /// parameters).
        /// </param>
        /// <returns>true if the handler is already 
        /// registered for the event.
        /// </returns>
        public static bool IsFocusTagPickerEventRegistered(FocusTagPicker prospectiveHandler)
        {

            if (FocusTagPickerEvent != null)
            {
                Delegate[] theDelegates = FocusTagPickerEvent.GetInvocationList();
                for (int i = 0; i < theDelegates.Length; i++)
                {
                    // Matching is by method name only, so handlers on different types that share a
                    // method name count as registered.
                    if (theDelegates[i].Method.Name == prospectiveHandler.Method.Name)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the System.Type from the Tag Type name (safely)
        /// </summary>
        /// <param name="className"></param>
        /// <returns></returns>
        public static Type GetTypeFromTagType(string className)
        {
            // Type names are resolved against the assembly that defines AbstractTag, giving
            // assembly-qualified names.
            Type t = typeof(AbstractTag);

            System.Reflection.Assembly a = t.Assembly;

            Type classType = null;

            if (className != null)
            {
                // Matching ignores case; for example "float" maps to Kernel.Tag.TagFloat. Any
                // unknown name or null returns null.
                string value = className.ToUpper();

                if (value == "INTEGER")
                {
                    return System.Type.GetType("Kernel.Tag.TagInteger," + a.ToString());
                }
                else if (value == "FLOAT")
                {
                    return System.Type.GetType("Kernel.Tag.TagFloat," + a.ToString());
                }
                else if (value == "BOOLEAN")
                {
                    return System.Type.GetType("Kernel.Tag.TagBool," + a.ToString());
                }
                else if (value == "STRING")
                {
                    return System.Type.GetType("Kernel.Tag.TagString," + a.ToString());
                }
                else if (value == "DATETIME")
                {
                    return System.Type.GetType("Kernel.Tag.TagDateTime," + a.ToString());
                }
                else
                    return classType;
            }
            else
                return classType;
        }

        /// <summary>
        /// Static, settable permission lists keyed by string; null until some caller assigns them.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, List<ConfigSuite.Security.PermissionConfig>> GraphicsObjectsCDA { get; set; }
        public static System.Collections.Generic.Dictionary<string, List<ConfigSuite.Security.PermissionConfig>> GraphicsObjectsCES { get; set; }
        public static char GetCharFromKey(Key key)
        {
            // A space is returned whenever no character can be produced, such as for a dead key
            // (-1) or a key with no text (0).
            char ch = ' ';

            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            // The 256-byte array covers every virtual-key code and receives the live keyboard
            // state, so Shift or Caps Lock changes the translated character.
            byte[] keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);

            // The buffer holds two characters; when ToUnicode writes two, only the first is kept.
            StringBuilder result = new StringBuilder(2);
            int returnValue = ToUnicode((uint)virtualKey, scanCode, keyboardState, result, result.Capacity, 0);

            switch (returnValue)
            {
                case -1:
                case 0:
                default:
                    break;
                case 1:
                    ch = result[0]; // return only the first Unicode character
                    break;
                case 2:
                    ch = result[0];
                    break;
            }
            return ch;
        }

        #region OpenView

        /// <summary>
        /// Raised by OpenView with a view path; nothing happens when no handler is attached.
        /// </summary>
        public static event OpenNewViewHandler OpenNewView;

        public static void OpenView(string path)
        {
            if (OpenNewView != null)
                OpenNewView(path);
        }


        #endregion

        /// <summary>
        /// Force process windows event queue.
        /// It is safe in this application, but not safe to be used in other context
        /// Use with caution. Think about before using. 
        /// </summary>
        public static void DoEvents()
        {
            // Queues ExitFrame at Input priority and pushes a nested message loop. The loop first
            // processes pending work of higher priority, then ExitFrame ends it.
            DispatcherFrame frame = new DispatcherFrame();
            var op = System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Input, exitFrameCallback, frame);

            try { System.Windows.Threading.Dispatcher.PushFrame(frame); }
            catch { }
            // If PushFrame failed before ExitFrame ran, the queued operation is aborted so it
            // cannot later stop a different frame.
            if (op.Status != DispatcherOperationStatus.Completed)
            {
                op.Abort();
            }
        }
        /// <summary>
        /// Cached once so every DoEvents call reuses the same delegate.
        /// </summary>
        static readonly DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);
        /// <summary>
        /// Setting Continue to false makes the Dispatcher.PushFrame call in DoEvents return.
        /// </summary>
        private static object ExitFrame(object a)
        {
            (a as DispatcherFrame).Continue = false;
            return null;
        }
        #endregion

    }
    }
