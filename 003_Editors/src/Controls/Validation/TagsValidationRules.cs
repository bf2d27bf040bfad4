/*
 * Validates tag names and scripts that refer to tags, and offers to create tags that do not exist
 * yet. As a WPF ValidationRule it checks one name against a regex and the reserved words. The
 * script path strips comments, takes quoted text out through LogicalHelper.CleanQuotes, and finds
 * each @-prefixed name. It looks each name up by its uppercase form in TagManager.TagsMap, asks
 * through NewTag when the name is missing, and logs constant indexes that go past a fixed-size
 * vector's sizes. ProcessValidSyntaxTagsFromExpression and ProcessTagIfValidSyntax share
 * ContainsReservedWord and AskToCreateTag for a lighter create-if-missing flow without index
 * checks. The static flags isValidating and ValidateScriptTag are shared by every instance and
 * call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Linq;
using WPFHelpers.Converters;
using WPFHelpers;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.Windows.Shell;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Logic;
using Kernel.Exceptions;
using ConfigSuite;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Internationalization;
using Editors.Controls;
using System.Text.RegularExpressions;
using Kernel.Messages;
using Kernel.Logic;
using Kernel.Tag;
using WPFHelpers.Dialogs;
using WPFHelpers;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using System.Windows;
using Editors.Controls;
using System.Windows.Media;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;
namespace Editors.Controls.Validation {
    /// <summary>
    /// Contains all the methods to validate tag names and the scripts
    /// </summary>
    public class TagsValidationRules : ValidationRule {
        /// <summary>
        /// Regex used by Validate; when null, Validate sets it to TagManager.ValidSintax on first
        /// use and keeps it from then on.
        /// </summary>
        private Regex syntaxRule;
        /// <summary>
        /// Either a field name placed into the invalid-string format or the whole error text,
        /// depending on customMessageIsFieldName.
        /// </summary>
        private String customMessage;
        private Boolean customMessageIsFieldName;
        /// <summary>
        /// Static, so it is shared by every instance; ValidateScript and ValidateTag set it to true
        /// while they run and back to false at their end.
        /// </summary>
        public static Boolean isValidating = false;
        /// <summary>
        /// Static and shared; ValidateScript sets it to true when the user declines to create a
        /// missing tag, and this class never sets it back to false.
        /// </summary>
        public static Boolean ValidateScriptTag = false;
        /// <summary>
        /// Holds the last tag name handled by the most recent ValidateScript call on this instance;
        /// it is cleared at the start of each call.
        /// </summary>
        public string oldTagName;
        public TagsValidationRules() {
            // By default the message is a field name, so a syntax failure reads as the
            // invalid-string format filled with that name.
            customMessage = ConfigSuite.Internationalization.StringTable.Validations_FieldName; customMessageIsFieldName = true;
        }
        /// <summary>
        /// Sintax to valid the tag name against
        /// </summary>
        public Regex SintaxRule { set { syntaxRule = value; } get { return syntaxRule; } }
        public String CustomMessage { set { customMessage = value; } get { return customMessage; } }
        /// <summary>
        /// When true, CustomMessage is inserted into
        /// StringTable.StringValidationRules_InvalidString; when false, it is returned unchanged as
        /// the error text.
        /// </summary>
        public Boolean CustomMessageIsFieldName { set { customMessageIsFieldName = value; } get { return customMessageIsFieldName; } }
        /// <summary>
        /// Validates
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo) {
            // A value that is not a string becomes null here and fails with the empty-or-null
            // message, just as a real null does.
            var str = value as string;
            if (syntaxRule == null) { syntaxRule = TagManager.ValidSintax; }
            if (str == null) return new ValidationResult(false, StringTable.StringValidationRules_EmptyorNullString);
            // An empty string skips the regex failure even when the regex rejects it, and goes on
            // to the reserved-word check.
            if (!syntaxRule.IsMatch(str) && str != "") return customMessageIsFieldName ? new ValidationResult(false, String.Format(StringTable.StringValidationRules_InvalidString, customMessage)) : new ValidationResult(false, customMessage);
            // The name passes only when ReservedWords accepts it; otherwise the rejection is
            // logged against the active view and its path, and the same message is returned.
            if (new ReservedWords().IsValid(value.ToString(), false)) return new ValidationResult(true, null);
            Logger.Log(MessageSeverity.ERROR, new MessageData(String.Format(StringTable.Log_InvalidTokenMessage, str), WPFHelpers.WPFHelper.GetActiveView() + " - ScreenTag", null, WPFHelpers.WPFHelper.GetActiveViewPath()));
            return new ValidationResult(false, String.Format(StringTable.Log_InvalidTokenMessage, str));
        }
        /// <summary>
        /// Validates the script and makes the adecuate notifications
        /// </summary>
        /// <returns></returns>
        public static bool ValScript(string script) { return ValScript(script, false, true, true); }
        /// <summary>
        /// Validates the script and makes the adecuate notifications
        /// </summary>
        /// <returns></returns>
        public static bool ValScript(string script, bool validateSyntax, bool showMessageBox = true, bool acceptsOnlyITag = true) {
            // A fresh instance gives each call its own oldTagName, but the static flags are still
            // shared with every other call.
            TagsValidationRules rules = new TagsValidationRules();
            return rules.ValidateScript(script, validateSyntax, showMessageBox, acceptsOnlyITag);
        }
        /// <summary>
        /// Changes the Border Color acording to the line validation Response
        /// </summary>
        /// <param name="b">Border to be modified</param>
        /// <param name="validScript">validation result</param>
        public static void ValidateBorderScript(Border b, bool validScript) {
            // A valid script gets the ScriptOkStyle brush at thickness 1; an invalid one gets the
            // ScriptErrorStyle brush at thickness 2, which makes the error easier to see.
            if (validScript) { b.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptOkStyle"); b.BorderThickness = new Thickness(1); return; }
            b.BorderBrush = (Brush)Application.Current.TryFindResource("ScriptErrorStyle"); b.BorderThickness = new Thickness(2);
        }
        /// <summary>
        /// Validates the script and makes the adecuate notifications
        /// </summary>
        /// <returns></returns>
        public bool ValidateScript(string sText) { return ValidateScript(sText, false); }
        /// <summary>
        /// Validates the script and makes the adecuate notifications
        /// </summary>
        /// <returns></returns>
        public bool ValidateScript(string sText, bool validateSyntax, bool showMessageBox = true, bool acceptsOnlyITag = true) {
            // res builds up the outcome over all tags, and result is what gets returned; any
            // exception caught below forces result to false.
            Boolean res = true;
            Boolean result = false;
            string script = "";
            /// Temporal List that will contain the changed token previously escapeds
            List<TextToEscape> escaped = new List<TextToEscape>();
            /// We use LogicalHelper to take out the texts in quotation marks ("")  to avoid swapping texts as variables
            if (sText.Contains('\"')) { script = LogicalHelper.CleanQuotes(TakeCommentsOut(sText), ref escaped); } else { script = TakeCommentsOut(sText); }
            // Any exception in this block, including the syntax exception thrown below, is caught
            // at the end and makes the method return false.
            try {
                /// We want to show @@ In the editor, so the tags written with @@
                /// are kept to know which matches must not be taken as new tags
                List<Capture> atatMatchs = new List<Capture>();
                if (script.Contains("@@")) {
                    foreach (Match atatMatch in TagManager.ValidSintaxWithATAT.Matches(script)) atatMatchs.Add(atatMatch);
                }
                /// Matches Collection to contain all the matches when Validating the tags name in the script
                MatchCollection matchs = TagManager.ValidSintaxWithAT.Matches(script);
                /// If there is no match but the script has an @, the script is not well written
                if (matchs.Count == 0 && validateSyntax) {
                    // This throws only when validateSyntax is true, no tag matched, and an @ is
                    // still left after comments and quoted text were taken out.
                    if (script.Contains('@')) throw new InvalidTagSyntaxException(StringTable.TagScriptSyntaxError);
                }
                isValidating = true;
                string currentTagName = "";
                oldTagName = "";
                // Duplicate checks compare the exact match text, so "@a" and "@A" are each
                // validated once, even though both map to the same uppercase key.
                List<string> matchsOk = new List<string>();
                foreach (Match tagMatch in matchs) {
                    /// The second @ of a @@ is not a new tag
                    bool isAtAt = false;
                    if (atatMatchs.Count > 0) {
                        foreach (Capture atatMatch in atatMatchs) {
                            // For example, with an @@ match starting at index 4, a tag match at
                            // index 5 is the second @ of that pair and is skipped.
                            if (tagMatch.Index == atatMatch.Index + 1) isAtAt = true;
                        }
                        if (isAtAt) continue;
                    }
                    // The Index > 0 guard keeps script[Index - 1] in range; a match at the very
                    // start of the script is always treated as a tag.
                    if (tagMatch.Index > 0) {
                        Char current = script[tagMatch.Index];
                        if (current.Equals('@')) {
                            /// An @ preceded by a letter or a number is not a tag
                            Regex isLetter = new Regex(@"^\w+$");
                            Char previous = script[tagMatch.Index - 1];
                            // For example, in "a@b" the match at index 1 follows the word
                            // character 'a', so it is not validated as a tag.
                            if (isLetter.IsMatch(previous.ToString())) continue;
                        }
                    }
                    /// Don't validate twice the same tag in the same script
                    if (matchsOk.Contains(tagMatch.Value)) { continue; }
                    matchsOk.Add(tagMatch.Value);
                    // Takes the text after the first @; the index arithmetic further down assumes
                    // the match is '@' followed directly by this name.
                    currentTagName = tagMatch.Value.Split('@')[1];
                    string newTagName = currentTagName;
                    if (ValidateScriptTag && currentTagName == oldTagName) continue;
                    // A name that TagManager rejects shows a message box with the name in upper
                    // case, marks the script invalid and moves on to the next tag.
                    if (!TagManager.IsValidTagName(newTagName, true)) {
                        WPFHelpers.Dialogs.CustomMessageBox.Show(String.Format(StringTable.TagName_InvalidTagName_ReservedWord, currentTagName.ToUpper()));
                        res = false;
                        continue;
                    }
                    /// Search if there is some tag in the loaded list of tags that has the same name as this one
                    if (!TagManager.TagsMap.ContainsKey(currentTagName.ToUpper())) {
                        // prevRes keeps any failure of an earlier tag, so that a later successful
                        // creation cannot turn the script back to valid.
                        bool prevRes = res;
                        res = false;
                        // While the whole application is being validated, missing tags make the
                        // script invalid without any prompt.
                        if (Kernel.Logic.LogicalCompiler.ValidatingApplication) continue;
                        /// We don't want to show the Notification when we copy or open an editor, only when we 
                        // write and create a tag manually
                        if (!showMessageBox) continue;
                        /// Show NotificationWindow
                        MessageBoxResult dr = WPFHelpers.MockHelper.Mock.notification.Show(Application.Current.MainWindow, string.Format(StringTable.NewTag_Question, newTagName), StringTable.Notification, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (dr == MessageBoxResult.Yes) {
                            // The NewTag dialog is modal and centred on the main window, so
                            // validation waits until the user closes it.
                            bool? created = new NewTag(newTagName) {
                                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                Owner = Application.Current.MainWindow
                            }.ShowDialog();
                            // A closed or cancelled dialog gives null, which still counts as
                            // created; only an explicit false marks the script invalid. A failure
                            // of an earlier tag is kept.
                            res = prevRes && created != false;
                        } else if (dr == MessageBoxResult.No) {
                            WPFHelpers.MockHelper.Mock.notification.Show(Application.Current.MainWindow, string.Format(StringTable.InvalidTagName, newTagName), StringTable.Notification);
                            // Declining sets the shared static flag, so it affects later
                            // ValidateScript calls on any instance.
                            ValidateScriptTag = true;
                            res = false;
                        }
                        // Any answer other than Yes or No leaves res false from the assignment
                        // above.
                        continue;
                    }
                    object obj = TagManager.TagsMap[currentTagName.ToUpper()];
                    // Only fixed-size vectors are bound-checked; scalar tags and DynamicVector
                    // tags are accepted as soon as they are found.
                    if (!(obj is AbstractVector)) continue;
                    if (obj is DynamicVector) continue;
                    // This end-of-script guard applies only when acceptsOnlyITag is false.
                    if (!acceptsOnlyITag && script.Length <= tagMatch.Index + currentTagName.Length + 1) continue;
                    /// Only the tags accessed by index are checked against their sizes
                    if (script[tagMatch.Index + currentTagName.Length + 1] != '[') continue;
                    // IndexOf returns -1 when no ']' follows the tag start; the first ']' after
                    // the tag is used, which need not belong to this tag.
                    if (script.IndexOf("]", tagMatch.Index) <= 0) continue;
                    // Any exception in the bound checks, such as a 3-dim tag written with only one
                    // comma, is swallowed here and leaves res false.
                    try {
                        // res is reset before the index check and set back to its earlier value
                        // only when no bound is exceeded, so a failure of any tag is kept.
                        bool prevRes = res;
                        res = false;
                        int tagIndex = -1;
                        /// Now we take the substring from '[' + 1 to ']' - 1 which holds the indexes
                        string indexes = script.Substring(tagMatch.Index + currentTagName.Length + 2, script.IndexOf("]", tagMatch.Index) - (tagMatch.Index + currentTagName.Length + 2));
                        // Example: with "@V[5]" at index 0 and name "V", the substring starts at 0
                        // + 1 + 2 = 3 and has length 4 - 3 = 1, giving "5"; if Size1 is 5, then 5
                        // >= 5 is logged. Only literal integers are checked, and only against the
                        // upper bound.
                        if (obj is Vector1Dim && int.TryParse(indexes, out tagIndex) && tagIndex >= ((Vector1Dim)obj).Size1.ValueInt) {
                            // The reported line is the count of '\r'-separated pieces before the
                            // match in the cleaned script, where lines left empty after comment
                            // removal have been dropped.
                            Logger.Log(MessageSeverity.ERROR, new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.TagException_InvalidVectorIndex, currentTagName, ((Vector1Dim)obj).Size1.ValueInt), WPFHelpers.WPFHelper.GetActiveView(), ((script.Substring(0, tagMatch.Index)).Split('\r').Length).ToString(), WPFHelpers.WPFHelper.GetActiveViewPath()));
                        } else if (obj is Vector2Dim && indexes.Contains(",") && int.TryParse(indexes.Split(',')[0].Trim(), out tagIndex) && tagIndex >= ((Vector2Dim)obj).Size1.ValueInt) {
                            Logger.Log(MessageSeverity.ERROR, new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.TagException_InvalidMatrixIndex, currentTagName, ((Vector2Dim)obj).Size1.ValueInt, "X"), WPFHelpers.WPFHelper.GetActiveView(), ((script.Substring(0, tagMatch.Index)).Split('\r').Length).ToString(), WPFHelpers.WPFHelper.GetActiveViewPath()));
                        } else if (obj is Vector2Dim && indexes.Contains(",") && int.TryParse(indexes.Split(',')[1].Trim(), out tagIndex) && tagIndex >= ((Vector2Dim)obj).Size2.ValueInt) {
                            Logger.Log(MessageSeverity.ERROR, new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.TagException_InvalidMatrixIndex, currentTagName, ((Vector2Dim)obj).Size2.ValueInt, "Y"), WPFHelpers.WPFHelper.GetActiveView(), ((script.Substring(0, tagMatch.Index)).Split('\r').Length).ToString(), WPFHelpers.WPFHelper.GetActiveViewPath()));
                        } else if (obj is Vector3Dim && indexes.Contains(",") && int.TryParse(indexes.Split(',')[0].Trim(), out tagIndex) && tagIndex >= ((Vector3Dim)obj).Size1.ValueInt) {
                            Logger.Log(MessageSeverity.ERROR, new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.TagException_InvalidMatrixIndex, currentTagName, ((Vector3Dim)obj).Size1.ValueInt, "X"), WPFHelpers.WPFHelper.GetActiveView(), ((script.Substring(0, tagMatch.Index)).Split('\r').Length).ToString(), WPFHelpers.WPFHelper.GetActiveViewPath()));
                        } else if (obj is Vector3Dim && indexes.Contains(",") && int.TryParse(indexes.Split(',')[1].Trim(), out tagIndex) && tagIndex >= ((Vector3Dim)obj).Size2.ValueInt) {
                            Logger.Log(MessageSeverity.ERROR, new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.TagException_InvalidMatrixIndex, currentTagName, ((Vector3Dim)obj).Size2.ValueInt, "Y"), WPFHelpers.WPFHelper.GetActiveView(), ((script.Substring(0, tagMatch.Index)).Split('\r').Length).ToString(), WPFHelpers.WPFHelper.GetActiveViewPath()));
                        } else if (obj is Vector3Dim && indexes.Contains(",") && int.TryParse(indexes.Split(',')[2].Trim(), out tagIndex) && tagIndex >= ((Vector3Dim)obj).Size3.ValueInt) {
                            Logger.Log(MessageSeverity.ERROR, new MessageData(String.Format(ConfigSuite.Internationalization.StringTable.TagException_InvalidMatrixIndex, currentTagName, ((Vector3Dim)obj).Size3.ValueInt, "Z"), WPFHelpers.WPFHelper.GetActiveView(), ((script.Substring(0, tagMatch.Index)).Split('\r').Length).ToString(), WPFHelpers.WPFHelper.GetActiveViewPath()));
                        } else {
                            // No bound was exceeded (or the indexes were not literal numbers), so
                            // the earlier result is restored.
                            res = prevRes;
                        }
                    } catch {
                    }
                }
                // These resets and the copy into result run only when the loop finishes without an
                // exception.
                oldTagName = currentTagName;
                isValidating = false;
                result = res;
            } catch (Exception) { result = false; }
            return result;
        }
        /// <summary>
        /// Removes every @ and upper-cases the rest, then looks up the runtime tag. When
        /// addressITag is true, the result must also be an ITag. Missing tags and dummy tags return
        /// false.
        /// </summary>
        public static bool ValidateTag(string sText, bool addressITag = true) {
            var res = true;
            var str = sText.Replace('@'.ToString(), "").ToUpper();
            isValidating = true;
            ITypeString tag = null;
            if (addressITag) tag = TagManager.GetRuntimeTagFromTagName(str) as ITag;
            else tag = TagManager.GetRuntimeTagFromTagName(str);
            if (tag == null || TagManager.IsDummyTag(tag)) res = false;
            isValidating = false;
            return res;
        }
        /// <summary>
        /// Finds each @-name with up to three comma-separated integer indexes and dotted members,
        /// and offers to create its base tag unless any segment is a reserved word. Repeated names
        /// are not deduplicated, so a declined name can be asked about again.
        /// </summary>
        public static void ProcessValidSyntaxTagsFromExpression(string expression) {
            // We process  the tags that does not exist

            // we must take all the tag names with the offsets if there are
            if (string.IsNullOrWhiteSpace(expression)) return;
            // Example: in "@Motor[2].Speed + 1" the match is "@Motor[2].Speed", and the lookahead
            // ends it at the space; "@a1x" is one match, never a shorter "@a1".
            MatchCollection matchesList = System.Text.RegularExpressions.Regex.Matches(expression, @"@[_A-Za-z][_A-Za-z0-9]*(\[[0-9]+(,\s?[0-9]+){0,2}\])?(?:\.[_A-Za-z][_A-Za-z0-9]*(\[[0-9]+(,\s?[0-9]+){0,2}\])?)*(?=\s|$|[^A-Za-z0-9_\[.])");

            string actualName;
            if (matchesList != null) {
                if (matchesList.Count > 0) {
                    foreach (Match matchString in matchesList) {
                        actualName = matchString.Value;
                        if (!ContainsReservedWord(actualName)) AskToCreateTag(actualName);
                    }
                }
            }
        }

        /// <summary>
        /// The full name is first checked against TagListExternSintax, then goes through the same
        /// reserved-word check and prompt as expression matches.
        /// </summary>
        public static void ProcessTagIfValidSyntax(string fullTagName) {
            if (string.IsNullOrWhiteSpace(fullTagName))
                return;
            if (Kernel.Helpers.RegularExpressions.TagListExternSintax.IsMatch(fullTagName)) {
                if (!ContainsReservedWord(fullTagName)) AskToCreateTag(fullTagName);
            }
        }
        /// <summary>
        /// Returns true when any dot-separated segment, with the leading @ and any "[...]" suffix
        /// removed, is rejected by ReservedWords. Blank input returns false.
        /// </summary>
        private static Boolean ContainsReservedWord(Object a) {
            string str1 = (string)a;
            if (string.IsNullOrWhiteSpace(str1))
                return false;
            if (str1.StartsWith('@'))
                str1 = str1.Substring(1, str1.Length - 1);
            string[] strArray = str1.Split('.');
            ReservedWords reservedWords = new ReservedWords();
            for (int index = 0; index < strArray.Length; ++index) {
                string str2;
                string str3 = strArray[index];
                // For example, "@Pump.Start[1]" is checked as "Pump" and "Start".
                str2 = !str3.Contains('[') ? str3 : str3.Substring(0, str3.IndexOf('['));
                if (!reservedWords.IsValid(str2, false))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Reduces the name to its base tag and prompts only when no tag with that uppercase key
        /// exists; the NewTag dialog's result is not used.
        /// </summary>
        private static void AskToCreateTag(Object a) {
            string str1 = (string)a;
            if (str1.StartsWith("@"))
                str1 = str1.Substring(1, str1.Length - 1);
            // Cutting at '.' before '[' turns "@Motor[2].Speed" into "Motor[2]" and then into
            // "Motor".
            if (str1.Contains("."))
                str1 = str1.Substring(0, str1.IndexOf('.'));
            if (str1.Contains("["))
                str1 = str1.Substring(0, str1.IndexOf('['));
            if (!TagManager.TagsMap.ContainsKey(str1.ToUpper())) {
                Window mainWindow = Application.Current.MainWindow;
                if (CustomMessageBox.Show(mainWindow, string.Format(StringTable.NewTag_Question, str1), StringTable.NewTag, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                    string str2 = str1;
                    Window owner = mainWindow;
                    new NewTag(str2) {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = owner
                    }.ShowDialog();
                }
            }
        }
        /// <summary>
        /// Takes all comments out of the text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string TakeCommentsOut(string text) {
            string[] array = text.Split('\n');

            List<string> res = new List<string>();
            bool isInBlockComment = false;
            foreach (string line in array) {
                string a = TakeLineCommentsOut(line, ref isInBlockComment);
                if (!string.IsNullOrEmpty(a))
                    res.Add(a);
            }
            string[] results = res.ToArray();
            return string.Join("\n", results);
        }
        private static string TakeLineCommentsOut(object a, ref bool isInBlockComment) {
            int endBlockCommentPosition, beginBlockCommentPosition, lineCommentPosition;
            // All three positions are taken once, from the unchanged line.
            beginBlockCommentPosition = ((string)a).IndexOf("/*");
            endBlockCommentPosition = ((string)a).IndexOf("*/");
            lineCommentPosition = ((string)a).IndexOf("//");
            if (isInBlockComment) {
                if (endBlockCommentPosition >= 0) {
                    isInBlockComment = false;
                    return ((string)a).Substring(endBlockCommentPosition + 2);
                }
                return "";
            }
            if (lineCommentPosition >= 0) {
                if (beginBlockCommentPosition >= 0 && beginBlockCommentPosition < lineCommentPosition) {
                    return RemoveBlockCommentFrom(a, beginBlockCommentPosition, ref isInBlockComment);
                }
                // Everything from "//" to the end of the line is dropped.
                return RemoveLineCommentFrom(a, lineCommentPosition);
            }
            if (beginBlockCommentPosition >= 0) {
                return RemoveBlockCommentFrom(a, beginBlockCommentPosition, ref isInBlockComment);
            }
            return (string)a;
        }
        private static string RemoveLineCommentFrom(object a, int indexOf) {
            return ((string)a).Substring(0, indexOf);
        }
        private static string RemoveBlockCommentFrom(object a, int indexOf, ref bool isInBlockComment) {
            int endBlockCommentPosition = ((string)a).IndexOf("*/", indexOf + 2);
            // The flag is cleared first and set again only when the block stays open past this
            // line.
            isInBlockComment = false;
            if (endBlockCommentPosition < 0) {
                isInBlockComment = true;
                return ((string)a).Substring(0, indexOf);
            }
            return ((string)a).Remove(indexOf, endBlockCommentPosition - indexOf + 2);
        }
    }
}
