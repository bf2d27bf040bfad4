/*
 * Holds process-wide settings in static members: constant names and mutex identifiers, flags, and
 * autocomplete tables that other code fills and reads. GetSmartRecipeSepTokens picks separator
 * characters for recipe expressions based on the current UI culture's decimal separator.
 * HasUserFunction checks code text against UserFunctionsNames. A static event lets subscribers
 * register, unregister and be notified when the time format changes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;

namespace ConfigSuite.Configuration
{
    #region ConfigHelper
    public abstract class ConfigHelper
    {
        #region Members

        public const string ProductName = "QUAMELIN SmartView";

        public const string ProjectExtention = "prj";

        public const string RunningMutex = "2B8997F1-23D0-4852-A968-340E2A9304DE";

        public const string SingleInstanceMutex = "FC2D50D3-44E9-4a94-B84A-C32AD9FD2154";

        public const string SuiteMutex = "A1F59993-3B36-4101-A170-7E1E930626BA";

        public const string ActualDemo = "QUAMELIN_SmartViewDemo4.1.5.0";

        public static bool threadState = true;

        public static bool threadStateMessage = false;

        public static bool HasPIInstalled = false;

        public static bool ChangingPropertyItemEditor = false;

        // Characters to be treated as token separators in string containing SmartRecipe ::= concat-variables.
        public static char[] SmartRecipeTokens = new[] { '&', '-', '+', '_', '´', '`' };

        // Autocomplete for User functions
        public static Dictionary<string, List<string>> AutoCompleteUserFunctions = new Dictionary<string, List<string>>();
        public static Dictionary<string, string> AutoCompleteScreenTags = new Dictionary<string, string>();
        public static IList<string> UserFunctionsNames = new List<string>();
        public static bool IsUserObjectDocument = false;

        public static Dictionary<string, List<string>> AutoCompleteObjectsFunctions = new Dictionary<string, List<string>>();
        public static List<string> AutoCompleteGraphicName = new List<string>();
        /// <summary>
        /// Starts with the graphic members always offered by autocomplete, before any names are
        /// added at runtime.
        /// </summary>
        public static List<string> AutoCompleteGraphicFunctions = new List<string>() { "Width", "Height", "Left", "Top", "Title" };
        #endregion

        #region Methods

        /// <summary>
        /// Gets the smart recipe sep tokens.
        /// </summary>
        /// <returns>returns a char list</returns>
        public static char[] GetSmartRecipeSepTokens()
        {
            // Whichever character the culture uses as its decimal separator is left out of the
            // list, so a number such as "1,5" stays one token. Example: with "," the list ends
            // with '.', with "." it ends with ','. Any other separator leaves out both.
            if (Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator == ",")
            {
                return new[] { ' ', '*', '[', ']', '{', '}', '(', ')', ';', ':', '$', '%', '#', '@', '=', '\\', '/', '^', '~', '.' , '\t'};
            }
            else if (Thread.CurrentThread.CurrentUICulture.NumberFormat.NumberDecimalSeparator == ".")
            {
                return new[] { ' ', '*', '[', ']', '{', '}', '(', ')', ';', ':', '$', '%', '#', '@', '=', '\\', '/', '^', '~', ',', '\t'};
            }
            else
            {
                return new[] { ' ', '*', '[', ']', '{', '}', '(', ')', ';', ':', '$', '%', '#', '@', '=', '\\', '/', '^', '~','\t' };
            }
        }

        /// <summary>
        /// Determines whether the specified recipe has user function.
        /// </summary>
        /// <param name="Code">The code.</param>
        /// <returns>
        ///   <c>true</c> if the specified Code has user function; otherwise, <c>false</c>.
        /// </returns>
        public static bool HasUserFunction(string code)
        {
            foreach (string function in UserFunctionsNames)
            {
                // Each name is placed into the pattern as regex text. A match needs the name at
                // the start or after a word boundary, then one character that is not a double
                // quote, then a word boundary. Example: "Foo" matches "Foo(x)" but not "Foo" at
                // the very end of the code. The method returns on the first matching name, and an
                // empty name list gives false.
                if (Regex.IsMatch(code, "(^|\\b)" + function + "[^\"]\\b"))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        public delegate void UpdateTimeFormatHandler();

        public static event UpdateTimeFormatHandler UpdateTimeFormatEvent;

        public static void RegisterUpdateTimeFormatEvent(UpdateTimeFormatHandler handler)
        {
            UpdateTimeFormatEvent += handler;
        }

        public static void UnregisterUpdateTimeFormatEvent(UpdateTimeFormatHandler handler)
        {
            // An event with no subscribers is null, so there is nothing to remove.
            if (UpdateTimeFormatEvent != null)
            {
                // The loop walks a copy of the handler list, so removing entries during the loop
                // is allowed. Every matching entry is removed, which includes duplicate
                // registrations.
                Delegate[] invocationList = UpdateTimeFormatEvent.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    Delegate del = invocationList[i];
                    // Handlers are matched by method and target, so only the instance passed is
                    // removed.
                    if (del.Method == handler.Method && ReferenceEquals(del.Target, handler.Target))
                    {
                        UpdateTimeFormatEvent -= (UpdateTimeFormatHandler)del;
                    }
                }
            }
        }

        public static void RaiseUpdateTimeFormatEvent()
        {
            // Handlers run synchronously on the calling thread, in the order they were registered.
            if (UpdateTimeFormatEvent != null)
            {
                UpdateTimeFormatEvent();
            }
        }
    }
    #endregion
}
