/*
 * Offers completion for tag names, member paths, function libraries and screen tags typed into an
 * inner AutoCompleteBox (acTextBox), and colours the inner TextBox by whether the typed tag
 * resolves. Suggestions come from the configuration TagManager maps, from the running
 * ViewerTagManager, or from rule-based facts, depending on IsViewer and HasRbsFacts. They are then
 * sorted and can be filtered by tag type. FindEditingTag records where the edited tag starts in
 * _CaretIndexBeforUpdate, and acTextBox_SelectionChanged later replaces text at that index in
 * _TextBeforLostFocus, so both depend on that shared state. Text is a two-way dependency property
 * that is copied into acTextBox and raises tbTextChanged on every change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.RuleBasedSystem;
using ConfigSuite.Configuration;

namespace WPFHelpers.Controls
{
	/// <summary>
	/// Interaction logic for TagAutoCompleteBox.xaml
	/// </summary>
	public partial class TagAutoCompleteBox : UserControl, INotifyPropertyChanged
	{

		#region Regiões e Membros de Autocomplete

		private static readonly char[] AUTOCOMPLETE_DELIMITERS = { ' ', '+', '-', '*', '/', '(', ')', ';', '\r', '\n', '\t', '!', '[', ',' };
		/// <summary>
		/// Negated character class that matches any character that cannot belong to a tag name,
		/// meaning anything other than '@', letters, digits, '_', '.', '[', ',' and ']'.
		/// GetCompleteTag treats the first such match as the end of the tag.
		/// </summary>
		private static readonly string AUTOCOMPLETE_IGNORE_REGEX = @"[^@A-Za-z0-9_\.\[,\]]";
		/// <summary>
		/// Same class as the one above, but it allows '#' instead of '@'. GetCompleteTag uses it
		/// when the tag follows screen-tag rules.
		/// </summary>
		private static readonly string AUTOCOMPLETE_IGNORE_REGEXSCREENTAG = @"[^#A-Za-z0-9_\.\[,\]]";
		/// <summary>
		/// Suggestion text inserted by the previous selection. acTextBox_SelectionChanged escapes
		/// it into a regex to locate the text that the next selection replaces.
		/// </summary>
		private string _AcceptedTextSuggestion = string.Empty;
		/// <summary>
		/// Start index of the edited tag inside the text before the caret, or -1 when none was
		/// found. It is set by FindEditingTag and used as the replacement start and as the base for
		/// the new caret position.
		/// </summary>
		private int _CaretIndexBeforUpdate;
		private string _TextBeforLostFocus = ""; // Guarda o texto ao perder o foco para substituir a Tag no Documento.
		private string _TextBeforSelectionChanged = ""; // Guarda o texto antes da seleção na lista de sugestões.
		/// <summary>
		/// True only for the duration of Populate's direct call to acTextBox_Populating.
		/// </summary>
		private bool _PopulatingCalled = false;
		private bool _IsConfiguration;
		/// <summary>
		/// True only while acTextBox_SelectionChanged writes the chosen suggestion into Text and
		/// acTextBox.
		/// </summary>
		private bool _IsSelectingSuggestion;
		/// <summary>
		/// Set by acTextBox_PreviewKeyDown when Delete, or Backspace on non-empty text, is pressed
		/// while the text is longer than one character.
		/// </summary>
		private bool _KeyDeletePressed;
		/// <summary>
		/// Passed to TextEditorAutoCompleteHelper.FindTag when the edited tag is located. Defaults
		/// to true.
		/// </summary>
		private bool _UseTagInitiator = true;
		private bool _ShowHighlightError = true;
		/// <summary>
		/// When true (the default), a selected suggestion is inserted through GetFullName instead
		/// of its plain Name.
		/// </summary>
		private bool _AcceptsOnlyITag = true;
		private bool _IsTagGroup;
		private bool _IsAlarmNotification;
		private bool _HasRbsFacts;
		private bool _InsertBracketInVectors = true;
		/// <summary>
		/// Inner TextBox of acTextBox, captured on Loaded. Until then it is null, and
		/// FindEditingTag and FindLib return empty strings.
		/// </summary>
		private TextBox _TextBox;
		/// <summary>
		/// Backing delegate for the SelectionChanged event. It is raised by
		/// acAutoCompleteBox_SelectionChanged.
		/// </summary>
		private RoutedEventHandler TextBoxSelectionChanged;
		/// <summary>
		/// Backing delegate for the tbTextChanged event. It is raised by TextPropertyChanged with
		/// null arguments.
		/// </summary>
		private TextChangedEventHandler TextChanged;

		public TagAutoCompleteBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Metodo que retorna a Tag que está em edição.
		/// </summary>
		/// <returns></returns>
		private string FindEditingTag()
		{
			// Reset first, so a lookup that finds nothing leaves -1 instead of an index from an
			// earlier edit.
			_CaretIndexBeforUpdate = -1;

			// Pegando o texto até a posição do cursor.
			string text;
			// Only the text up to the caret is examined, so the tag found is the one being typed
			// at the cursor.
			if (TextBox != null)
				text = Text.Substring(0, TextBox.CaretIndex);
			else
				return String.Empty;

			if (string.IsNullOrEmpty(text))
				return String.Empty;

			string tag = TextEditorAutoCompleteHelper.FindTag(text, _UseTagInitiator, -1);

			if (string.IsNullOrEmpty(tag))
				return String.Empty;

			// When the tag is the trailing text, LastIndexOf picks that copy over an earlier one
			// with the same name. For example, "@A + @A" gives 5, not 0.
			_CaretIndexBeforUpdate = text.LastIndexOf(tag);

			return tag;
		}

		/// <summary>
		/// Retorna o nome da função ou biblioteca que está sendo digitada antes do cursor.
		/// </summary>
		/// <returns></returns>
		public string FindLib()
		{
			if (TextBox == null)
				return "";

			// The library name is the run of name characters that ends at the caret, taken from
			// the Text property.
			string text = Text.Substring(0, TextBox.CaretIndex);
			string libName = "";
			// Anchored single-character test for letters, digits, '_', '.' and '#'.
			Regex reValidChar = new Regex("^([A-Za-z0-9_.#])$");

			// Varrendo caracter a caracter até o inicio da string enquanto o caracter for válido.
			for (int i = text.Length - 1; i >= 0; i--)
			{
				if (!reValidChar.IsMatch(text[i].ToString()))
					break;

				libName = libName.Insert(0, text[i].ToString());
			}

			// The run is returned only when a library name starts with it (the name is still being
			// typed) or when it already contains "Library." (a member is being typed). An empty
			// run matches any key but still returns empty.
			foreach (string function in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
			{
				if (function.StartsWith(libName) || libName.Contains(function + "."))
					return libName;
			}

			// Same test as above, applied to user-defined function names.
			foreach (string function in ConfigHelper.AutoCompleteUserFunctions.Keys)
			{
				if (function.StartsWith(libName) || libName.Contains(function + "."))
					return libName;
			}

			return "";
		}


		/// <summary>
		/// Metodo que verifica se uma tag existe, e retorna
		/// a tag do tipo correto
		/// </summary>
		/// <param name="tag">Tag verificada</param>
		/// <param name="tm">Tag Manager da tag para ser retornada</param>
		/// <returns>Retorna se a tag existe</returns>
		private bool IsTagValid(string tag, int offsetStart, int offsetEnd, ref TagManager tm)
		{

			string sTag = null;

			// offsetEnd is exclusive, so the segment is tag[offsetStart, offsetEnd).
			sTag = tag.Substring(offsetStart, offsetEnd - offsetStart);

			// A leading '@' and any index suffix are stripped, so "@Pump[2]" is looked up as
			// "Pump".
			if (sTag.StartsWith('@'.ToString()))
				sTag = sTag.Substring(1);

			if (sTag.Contains('['))
				sTag = sTag.Substring(0, sTag.IndexOf('['));

			object obj = null;

			// With no parent, the segment is a top-level lookup in TagsMap by its upper-case name.
			// Otherwise the parent manager resolves it as a member.
			if (tm == null)
			{
				if (TagManager.TagsMap.ContainsKey(sTag.ToUpper()))
					obj = TagManager.TagsMap[sTag.ToUpper()] as ITypeString;
				else
					return false;
			}
			else
			{
				obj = tm.Get(sTag);
			}

			// Returns true only when the segment is a structure or a vector whose current element
			// is one. tm is then advanced, so the next call resolves the next member relative to
			// it. A leaf tag returns false.
			if (obj is TagManager)
			{
				tm = obj as TagManager;
				return true;
			}
			else if (obj is AbstractVector && ((AbstractVector)obj).Current is TagManager)
			{
				tm = ((AbstractVector)obj).Current as TagManager;
				return true;
			}
			else
			{
				return false;
			}

		}

		/// <summary>
		/// Método que recupera a tag completa a partir de uma posição do texto.
		/// </summary>
		/// <param name="start">Posição inicial da tag dentro do texto.</param>
		/// <param name="useTextBeforSelection">Indica se deve usar o texto guardado antes da seleção.</param>
		/// <param name="isScreenTag">Boolean que indica se deve seguir regras de ScreenTag</param>
		private string GetCompleteTag(int start, bool useTextBeforSelection, bool isScreenTag)
		{
			string result = "";
			// The end position is found in the chosen buffer, but the result is always cut from
			// _TextBeforLostFocus.
			string text = useTextBeforSelection ? _TextBeforSelectionChanged : _TextBeforLostFocus;
			int iLastCharacter = -1;

			string pattern;
			// Matches any bracket, or any character outside the tag-name set.
			if (isScreenTag)
				pattern = "[\\[\\]]|" + AUTOCOMPLETE_IGNORE_REGEXSCREENTAG;
			else
				pattern = "[\\[\\]]|" + AUTOCOMPLETE_IGNORE_REGEX;

			// The first match decides the case. With no match, the tag runs to the end. A '['
			// starts the bracket and member scan. Anything else, including ']', ends the tag just
			// before it. For "@Tank.Level + 1" with start 0, the space at index 11 gives
			// iLastCharacter 10 and the result "@Tank.Level".
			Match firstMatch = new Regex(pattern).Match(text.Substring(start));

			if (!firstMatch.Success)
			{
				iLastCharacter = text.Substring(start).Length - 1;
			}
			else if (firstMatch.Groups[0].Value == '['.ToString())
			{
				// Scan state: the depth of open brackets, whether the last bracket group has
				// closed, the start of the current member segment (relative to start), and the
				// structure reached so far.
				int nBracketsOpen = 0;
				bool isClosed = false;
				int memberStart = 0;
				TagManager tm = null;

				// This scan also matches '.', so member boundaries can be checked one at a time.
				foreach (Match match in new Regex("[\\[\\]\\.]|" + (isScreenTag ? AUTOCOMPLETE_IGNORE_REGEXSCREENTAG : AUTOCOMPLETE_IGNORE_REGEX)).Matches(text.Substring(start)))
				{
					if (match.Value == '['.ToString())
					{
						// A '[' after a group has closed ends the tag, and iLastCharacter is set
						// to that bracket's index, so the bracket is included in the result.
						if (isClosed)
						{
							iLastCharacter = match.Index;
							break;
						}

						nBracketsOpen++;
					}
					else if (match.Value == ']'.ToString())
					{
						// A ']' after a group has closed ends the tag just before it.
						if (isClosed)
						{
							iLastCharacter = match.Index - 1;
							break;
						}

						// The tag is marked closed only when the depth returns to zero, so nested
						// indexes such as "[a[1]]" close once.
						nBracketsOpen--;
						if (nBracketsOpen == 0)
							isClosed = true;
					}
					else if (match.Value == '.'.ToString())
					{
						// Dots inside an index expression belong to the index, not to the member
						// path.
						if (nBracketsOpen != 0)
							continue;

						// When the segment up to this dot is a structure, the scan continues into
						// the next member. isClosed is cleared so that member may carry its own
						// brackets.
						if (IsTagValid(text, start + memberStart, start + match.Index, ref tm))
						{
							isClosed = false;
							memberStart = match.Index + 1;
							continue;
						}

						// Otherwise the prefix, with non-numeric indexes removed, is checked as a
						// tag. If it does not exist the scan stops with iLastCharacter still -1,
						// so the rest of the text is taken.
						string prefix = RemoveBracket(text.Substring(start, match.Index));
						bool prefixExists;
						if (IsViewer)
							prefixExists = ViewerTagManager.GetTagProperty(prefix, false) != null;
						else
							prefixExists = TagManager.GetITag(prefix) != null;

						if (!prefixExists)
							break;
					}
					else
					{
						// Characters that are not valid in a name end the tag only outside
						// brackets. For texts of two characters or fewer, iLastCharacter stays -1
						// and the rest of the text is used.
						if (nBracketsOpen != 0)
							continue;

						if (text.Length > 2)
							iLastCharacter = match.Index - 1;

						break;
					}
				}

				// No terminator was found after the bracket, so the tag extends to the end of the
				// text.
				if (iLastCharacter == -1)
					iLastCharacter = text.Substring(start).Length - 1;
			}
			else
			{
				iLastCharacter = firstMatch.Index - 1;
			}

			// When the selection snapshot was used, the length is stretched by how much longer
			// _TextBeforLostFocus is. For example, snapshot length 10, lost-focus length 14 and
			// iLastCharacter 4 take 4 + 4 + 1 = 9 characters.
			if (text == _TextBeforLostFocus)
				result = _TextBeforLostFocus.Substring(start, iLastCharacter + 1);
			else
				result = _TextBeforLostFocus.Substring(start, iLastCharacter + (_TextBeforLostFocus.Length - text.Length) + 1);

			// An empty tag falls back to the library or function name before the caret in the live
			// text.
			if (string.IsNullOrEmpty(result))
				result = FindLib();

			return result ?? "";
		}

		/// <summary>
		/// Rewrites each bracket group so that only integer indexes remain. "Arr[i,2]" becomes
		/// "Arr[,2]" and "Arr[i]" becomes "Arr[]". An unclosed group cuts the name after its '[',
		/// so "Tank[1" becomes "Tank[".
		/// </summary>
		private string RemoveBracket(string TagName)
		{
			string tag = TagName;
			int position = 0;

			// position moves past each rewritten group. The loop ends when no '[' remains at or
			// after it.
			while (position < tag.Length)
			{
				if (!tag.Substring(position).Contains('['))
					return tag;

				// Procurando a posição do primeiro '[' e do ']' correspondente.
				int iFirstCharacter = position + tag.Substring(position).IndexOf('[');
				int iLastCharacter = -1;
				int nBracketsOpen = 0;

				// Finds the ']' that matches the first '[' by counting depth, so nested groups are
				// handled as one.
				foreach (Match match in new Regex("[\\[\\]]").Matches(tag.Substring(position)))
				{
					if (match.Value == '['.ToString())
					{
						nBracketsOpen++;
					}
					else if (match.Value == ']'.ToString())
					{
						nBracketsOpen--;
						if (nBracketsOpen == 0)
						{
							iLastCharacter = position + match.Index;
							break;
						}
					}
				}

				if (iLastCharacter == -1)
					return tag.Substring(0, iFirstCharacter + 1);

				// Mantendo apenas os índices numéricos do vetor.
				string indexes = tag.Substring(iFirstCharacter, iLastCharacter - iFirstCharacter + 1);
				// Each comma-separated token loses its brackets and is kept only if it parses as
				// an int. A comma is written before every token except the first, even when the
				// first token was dropped.
				var tokens = indexes.Split(',');

				indexes = "[";
				for (int i = 0; i < tokens.Length; ++i)
				{
					if (tokens[i].Contains("["))
						tokens[i] = tokens[i].Replace("[", "");

					if (tokens[i].Contains("]"))
						tokens[i] = tokens[i].Replace("]", "");

					if (int.TryParse(tokens[i], out int index))
						indexes += (i == 0 ? "" : ",") + index.ToString();
				}
				indexes += "]";

				// Only the first occurrence of the group's exact text is replaced. Regex.Escape
				// keeps the brackets literal.
				tag = new Regex(Regex.Escape(tag.Substring(iFirstCharacter, iLastCharacter - iFirstCharacter + 1)))
								.Replace(tag, indexes, 1);

				// Scanning resumes after the rewritten group, whose length may differ from the
				// original.
				position = iFirstCharacter + indexes.Length + 1;
			}

			return tag;
		}


		/// <summary>
		/// Método responsável em atualizar a cor do texto mostrado no TextBox conforme a validade da tag.
		/// </summary>
		/// <param name="Carret">Posição do carret, onde sera feita a formatação.</param>
		/// <param name="bScreenTag">Boolean que indica se deve contar os colchetes da tag</param>
		/// <param name="TagName">Tag a ser verificada.</param>
		private void UpdateFormat(int Carret, bool bScreenTag, string TagName, int i)
		{
			// i only gates the call. A value of -1 or an empty tag name leaves the colour
			// unchanged.
			if (TagName == "" || i == -1)
				return;

			int nBracketsOpen = 0;

			// For screen tags, the net number of open brackets is counted so that an index still
			// being typed is not flagged as an error.
			if (bScreenTag)
			{
				foreach (Match match in new Regex("[\\[\\]]").Matches(TagName))
				{
					if (match.Value == '['.ToString())
						nBracketsOpen++;
					else if (match.Value == ']'.ToString())
						nBracketsOpen--;
				}
			}

			bool isValid = false;
			// Non-numeric indexes are removed before the lookup, so "Arr[i]" is checked as
			// "Arr[]".
			TagName = RemoveBracket(TagName);

			if (TagManager.GetITag(TagName) != null)
				isValid = true;

			// Black when the tag exists, when Carret is positive, or for a screen tag with
			// unbalanced brackets or a trailing ']'. Red is applied only otherwise, and only while
			// ShouldHighlightError is true. A warning is logged unless the control is named
			// "pacGExpr", and focus returns to the box.
			if (isValid || Carret > 0 || (bScreenTag && (nBracketsOpen != 0 || TagName.EndsWith(']'.ToString()))))
			{
				TextBox.Foreground = new SolidColorBrush(Colors.Black);
			}
			else if (ShouldHighlightError)
			{
				TextBox.Foreground = new SolidColorBrush(Colors.Red);

				if (Name != "pacGExpr")
					Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, string.Format(ConfigSuite.Internationalization.StringTable.TagAutoCompleteBoxInvalidTag, TagName));

				this.TextBox.Focus();
			}
		}

		/// <summary>
		/// Dispara o preenchimento das sugestões do autocomplete.
		/// </summary>
		public void Populate()
		{
			// The handler is invoked directly with null event args. The flag is true only during
			// that call.
			_PopulatingCalled = true;
			acTextBox_Populating(this, null);
			_PopulatingCalled = false;
		}

		#region Get Suggestions

		/// <summary>
		/// Filter holds tag types to exclude. A null or empty set returns the candidate list
		/// itself, unfiltered.
		/// </summary>
		private List<AutoCompleteItem> GetSuggestions(string text, string def, bool isAtSignRequired, HashSet<string> Filter = null)
		{
			// Recuperando todos os candidatos
			List<AutoCompleteItem> candidates = GetCandidatesSuggestions(text, def, isAtSignRequired);

			List<AutoCompleteItem> others = new List<AutoCompleteItem>();

			if (Filter != null && Filter.Count > 0)
			{
				for (int i = 0; i < candidates.Count; i++)
				{
					if (!Filter.Contains(candidates[i].TagType))
					{
						others.Add(candidates[i]);
					}
				}
			}
			else
			{
				return candidates;
			}

			return others;
		}

		/// <summary>
		/// Retorna as sujestões de phrms de proprietes.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		private List<AutoCompleteItem> GetHash(string text)
		{
			// Case-insensitive prefix match against a fixed set of four '#' property names. For
			// example, "#n" gives "#name". Empty text gives no suggestions.
			var candidates = new List<AutoCompleteItem>();

			if (!string.IsNullOrEmpty(text))
			{
				if ("#message".ToUpper().StartsWith(text.ToUpper()))
					candidates.Add(new AutoCompleteItem("#message"));

				if ("#name".ToUpper().StartsWith(text.ToUpper()))
					candidates.Add(new AutoCompleteItem("#name"));

				if ("#type".ToUpper().StartsWith(text.ToUpper()))
					candidates.Add(new AutoCompleteItem("#type"));

				if ("#value".ToUpper().StartsWith(text.ToUpper()))
					candidates.Add(new AutoCompleteItem("#value"));
			}

			return candidates;
		}

		/// <summary>
		/// Retorna as candidatos do autocomplete baseado na forma como o TagManager foi utilizado no módulo de configuração.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="def"></param>
		/// <param name="isAtSignRequired"></param>
		/// <returns></returns>

		private List<AutoCompleteItem> GetCandidatesSuggestions(string text, string def, bool isAtSignRequired)
		{
			// The viewer overload takes (actualTag, fullTag, isScreenTag), so text, def and
			// isAtSignRequired map onto those parameters in that order.
			if (IsViewer)
				return GetCandidatesSuggestionsFromViewer(text, def, isAtSignRequired);
			else
				return GetCandidatesSuggestionsFromConfiguration(text, def, isAtSignRequired);
		}

		/// <summary>
		/// Retorna as sujestões das Tags da classe TagGroup.
		/// </summary>
		/// <param name="tagGroup"></param>
		/// <returns></returns>
		private List<AutoCompleteItem> GetSuggestionTagsGroup(string tagGroup)
		{
			// One item is created for each name returned by TagManager.GetTagsGroup, without
			// prefix filtering.
			var candidates = new List<AutoCompleteItem>();

			foreach (string tag in TagManager.GetTagsGroup(tagGroup))
			{
				AutoCompleteItem itemCandidate = new AutoCompleteItem(tag);
				candidates.Add(itemCandidate);
			}

			return candidates;
		}

		/// <summary>
		/// Unlike the overload above, a non-null empty Filter still runs the loop and returns a new
		/// list containing every candidate.
		/// </summary>
		private List<AutoCompleteItem> GetSuggestions(string actualTag,
													  string fullTag,
													  string linharaformulario,
													  string[] tokens,
													  string[] atomicTokens,
													  HashSet<string> Filter = null,
													  bool isScreenTag = false)
		{
			// Recuperando todos os candidatos
			List<AutoCompleteItem> candidates = GetAutoCompleteCandidates(actualTag, fullTag, linharaformulario, tokens, atomicTokens, isScreenTag);

			List<AutoCompleteItem> others = new List<AutoCompleteItem>();

			if (Filter != null)
			{
				for (int i = 0; i < candidates.Count; i++)
				{
					if (!Filter.Contains(candidates[i].TagType))
					{
						others.Add(candidates[i]);
					}
				}
			}
			else
			{
				return candidates;
			}

			return others;
		}


		private List<AutoCompleteItem> GetAutoCompleteCandidates(string actualTag, string fullTag, string linharaformulario, string[] tokens, string[] atomicTokens, bool isScreenTag)
		{
			// Precedence: the viewer first, then facts (only for screen tags when HasRbsFacts is
			// set), then TagManager. Every branch is sorted.
			if (IsViewer)
			{
				return Sort(RetrieveTagSuggestionFromReflectionInfo(actualTag, fullTag, linharaformulario, tokens, atomicTokens));
			}
			else if (isScreenTag && HasRbsFacts)
			{
				return Sort(RetrieveTagSuggestionFromFacts(actualTag, fullTag, linharaformulario, tokens, atomicTokens));
			}
			else
			{
				return Sort(RetrieveTagSuggestionFromTagManager(actualTag, fullTag, linharaformulario, tokens, atomicTokens, isScreenTag));
			}
		}

		/// <summary>
		/// Retorna as atuais sujestões possíveis para Tag.
		/// </summary>
		/// <param name="text">Texto digitado</param>
		/// <returns>List() de items do tipo AutoCompleteBox</returns>
		private List<AutoCompleteItem> GetCandidatesSuggestionsFromConfiguration(string text, string def, bool isAtSignRequired)
		{
			var candidates = new List<AutoCompleteItem>();
			var tagList = TagManager.TagsMap.Values.ToList();


			// Every top-level tag whose AtomicName starts with def, ignoring case, is kept. Empty
			// text keeps all tags. '@' is prefixed when isAtSignRequired is true.
			for (int i = 0; i < tagList.Count; i++)
			{
                var tag = tagList[i] as ITypeString;

                if (text.Length == 0 || tag.AtomicName.ToUpper().StartsWith(def.ToUpper()))
                {
                    if (isAtSignRequired)
                    {
                        candidates.Add(new AutoCompleteItem("@" + tag.AtomicName, tag.GetType(), tag.StringType));
                    }
                    else
                    {
                        candidates.Add(new AutoCompleteItem(tag.AtomicName, tag.GetType(), tag.StringType));
                    }
                }
			}

			return candidates;
		}

		private List<AutoCompleteItem> RetrieveTagSuggestionFromTagManager(string actualTag, string fullTag, string linharaformulario, string[] tokens, string[] atomicTokens, bool isScreenTag)
		{
			#region Busca todos os nomes de tags
			var candidates = new List<AutoCompleteItem>();


            #region Busca pelo nome atomico da Tag
            ITypeString tm = null;
            // _actualTag drops a leading '#' for the screen-tag lookup, while the TagsMap lookup
            // uses actualTag as typed.
            string _actualTag = actualTag;

            if(actualTag.StartsWith('#'.ToString()))
                _actualTag = _actualTag.Substring(1);

			// Ordinary tags resolve through TagsMap. Screen tags, and names not in TagsMap, go
			// through AutoCompleteScreenTags, which maps a name to a type name. A UDT type is used
			// directly (backslashes become slashes). A built-in type creates a fresh tag so its
			// members can be listed. Any other type leaves tm null.
			if (!isScreenTag && TagManager.TagsMap.ContainsKey(actualTag.ToUpper()))
			{
				tm = TagManager.TagsMap[actualTag.ToUpper()] as ITypeString;
			}

			else  if (ConfigHelper.AutoCompleteScreenTags.ContainsKey(_actualTag))
			{
				string VarTipo = ConfigHelper.AutoCompleteScreenTags[_actualTag].ToUpper();
				if (VarTipo.Contains('\\'))
				{
					VarTipo = VarTipo.Replace('\\', '/');
				}
				if (TagManager.UDTs.ContainsKey(VarTipo))
				{
					tm = TagManager.UDTs[VarTipo];
				}
				else
				{					
					switch (VarTipo)
					{
						case "STRING":
							tm = TagFactory.CreateTag(EnumTagType.String) as ITypeString;
							break;
						case "INTEGER":
							tm = TagFactory.CreateTag(EnumTagType.Integer) as ITypeString;
							break;
						case "BOOLEAN":
							tm = TagFactory.CreateTag(EnumTagType.Boolean) as ITypeString;
							break;
						case "FLOAT":
							tm = TagFactory.CreateTag(EnumTagType.Float) as ITypeString;
							break;

						case "DATETIME":
							tm = TagFactory.CreateTag(EnumTagType.DateTime) as ITypeString;
							break;
					}
				}
            }
            #endregion

            #region Caso o tokens for constituido por Tag.Fields

            // With more than two tokens, the second-to-last one is checked for brackets. Otherwise
            // the first is used. So {"A","B","C"} gives "B" and {"A","B"} gives "A".
            var index = (tokens.Length > 2) ? tokens.Length - 2 : 0;
			string longTag = tokens[index];

			// The member reached by atomicTokens from tm is the one whose members are suggested. A
			// null result yields no suggestions.
			var tmLastTag = TextEditorAutoCompleteHelper.FindLastMember(tm, atomicTokens);

			if (tmLastTag == null)
				return candidates;

			// The resolved member is indexable when it is a vector or a structure whose name
			// contains '['.
			bool hasBrackets = tmLastTag is AbstractVector || (tmLastTag is TagManager && ((TagManager)tmLastTag).AtomicName.Contains('['));

			var tknContainsBrackets = longTag.Contains('[');
			var hasClosingBracket = longTag.Contains(']');

			// Suggestions appear only when the typed brackets match the member. A non-indexable
			// member typed with '[' yields nothing. An indexable member yields nothing until its
			// index is closed, so "Arr[2" stays empty until "]" is typed.
			if (!hasBrackets && tknContainsBrackets)
				return candidates;
			else if (hasBrackets && (!tknContainsBrackets || !hasClosingBracket))
				return candidates;


			// Structures, and vectors of structures, offer their child tags.
			if (tmLastTag is TagManager || (tmLastTag is AbstractVector && ((AbstractVector)tmLastTag).Current is TagManager))
			{
				List<ITypeString> collection = null;

				if (tmLastTag is TagManager)
				{
					collection = ((TagManager)tmLastTag).Tags.Select(tag => tag as ITypeString).ToList();
				}
				else
				{
					var aux = tmLastTag as AbstractVector;
					if (aux != null)
					{
						collection = new List<ITypeString>();
						// For vectors, a structure element replaces the collection with its
						// children instead of adding to it. Leaf elements are appended to the
						// current collection.
						foreach (var t in aux.GetTags())
						{
							if (t is TagManager)
							{
								collection = ((TagManager)t).Tags.Select(tag => tag as ITypeString).ToList();
							}
							else
							{
								collection.Add(t);
							}
						}
					}
				}

				if (collection != null)
				{
					foreach (var tag in collection)
					{
						// A child is kept when its full path starts with the typed line, ignoring
						// case. Screen tags get '#' and other tags get '@'.
						if ((fullTag + "." + tag.AtomicName).ToUpper().StartsWith(linharaformulario.ToUpper()))
						{
							var name = "";
							if (isScreenTag)
							{
								name = "#" + fullTag + "." + tag.AtomicName;
							}
							else
							{
								name = "@" + fullTag + "." + tag.AtomicName;
							}
							candidates.Add(new AutoCompleteItem(name, tag.GetType(), tag.StringType));
						}
					}
				}
			}
            #endregion

            #region Caso o tokens for constituido por Tag
            else if (tmLastTag != null)
			{
				// A leaf member offers the ITag properties of its type, or of the vector element's
				// type when there is a current element. The last token filters them by prefix.
				var tmType = tmLastTag.GetType();
				if (tmLastTag is AbstractVector && ((AbstractVector)tmLastTag).Current != null)
				{
					tmType = ((AbstractVector)tmLastTag).Current.GetType();
				}

				var lastToken = tokens.Last();
				candidates = GetCandidatesByType(tmType, fullTag, lastToken, isScreenTag);
			}
            #endregion
            #endregion

            return candidates;
		}

		private List<AutoCompleteItem> GetCandidatesSuggestionsFromViewer(string actualTag, string fullTag, bool isScreenTag)
		{
			List<AutoCompleteItem> candidates = new List<AutoCompleteItem>();

			// Every manager is scanned, except those a PhiTextBox blocks. The names are compared
			// as upper-case paths with backslashes.
			foreach (string managerName in ViewerTagManager.RetrieveAllManagersNames().ToList())
			{
				if (this is PhiTextBox && ((PhiTextBox)this).BlockedTagDocuments.Contains(managerName.Replace("/", @"\").ToUpper()))
					continue;

				var didWeFoundTags = ViewerTagManager.RetrieveTagsNameTypeByManager(managerName, false);

				foreach (var tags in didWeFoundTags)
				{
					var tagName = tags.Key;

					// An empty actualTag keeps every tag. Otherwise the name must start with
					// fullTag, ignoring case. Despite its name, isScreenTag here adds the '@'
					// prefix.
					if (actualTag.Length == 0 || tagName.ToUpper().StartsWith(fullTag.ToUpper()))
					{
						var tagType = tags.Value;

						if (isScreenTag)
						{
							candidates.Add(new AutoCompleteItem("@" + tagName, tagType));
						}
						else
							candidates.Add(new AutoCompleteItem(tagName, tagType));
					}
				}
			}

			return candidates;
		}

		/// <summary>
		/// Método que procura as colunas dos Facts baseado no nome do Fact.
		/// </summary>
		/// <returns></returns>
		private List<AutoCompleteItem> RetrieveTagSuggestionFromFacts(string actualTag,
			   string fullTag,
			   string linharaformulario,
			   string[] tokens,
			   string[] atomicTokens)
		{
			List<AutoCompleteItem> candidates = new List<AutoCompleteItem>();

			#region Busca pelo nome atomico do Fact
			IFact fact;
			// The fact is looked up by the exact actualTag, and each column path is matched
			// case-sensitively against the typed line.
			if (AutoCompleteHelper.AutoCompleteFacts.TryGetValue(actualTag, out fact))
			{
				foreach (ColumnInfo ci in fact.ColumnInfos)
				{
					string candidateName = actualTag + "." + ci.Name;
					if (candidateName.StartsWith(linharaformulario))
					{
						// Fact.Column a partir do nome completo
						int index = candidateName.IndexOf(".", linharaformulario.Length);
						if (index >= 0)
						{
							candidateName = candidateName.Substring(0, index);
						}

						// remove duplicatas
						var item = candidates.FirstOrDefault(c => c.Name == "#" + candidateName);
						if (item == null)
						{
							candidates.Add(new AutoCompleteItem("#" + candidateName, ci.Type));
						}
					}
				}
			}
			#endregion
			return candidates;
		}


		/// <summary>
		/// Método que procura as tags baseado no phrm do Tag().Fields
		/// </summary>
		/// <returns></returns>
		private List<AutoCompleteItem> RetrieveTagSuggestionFromReflectionInfo(string actualTag,
			   string fullTag,
			   string linharaformulario,
			   string[] tokens,
			   string[] atomicTokens)
		{
			List<AutoCompleteItem> candidates = new List<AutoCompleteItem>();

			// Without tokens there is no last token to filter by, so nothing is returned.
			if (tokens.Length == 0)
			{
				return candidates;
			}

			// A tag belonging to a manager that the PhiTextBox blocks yields no suggestions.
			string objManagerName = ViewerTagManager.GetManagerNameFromTagName(fullTag);
			if (objManagerName != null && this is PhiTextBox)
			{
				if (((PhiTextBox)this).BlockedTagDocuments.Contains(objManagerName.Replace("/", @"\").ToUpper()))
				{
					return candidates;
				}
			}

			var type = "";
			var objMembers = ViewerTagManager.GetTagMembers(fullTag);
			var lastToken = tokens[tokens.Length - 1];
			// With no members, the tag is a plain variable. A vector (its type differs from the
			// element path) offers type properties while the typed line has at most three
			// dot-separated parts. A non-vector offers them unless the line is exactly fullTag +
			// "." and fullTag is actualTag plus its own last segment.
			if (objMembers.Length == 0) //é uma variável
			{
				var tagIsVector = ViewerTagManager.GetTagType(actualTag) != ViewerTagManager.GetTagType(fullTag);

				if ((tagIsVector && linharaformulario.Split('.').Count() <= 3) ||
					(!tagIsVector && (linharaformulario != fullTag + "." ||
					   fullTag != actualTag + "." + fullTag.Split('.').Last())))
				{
					type = ViewerTagManager.GetTagType(fullTag);
					Type retType = WPFHelper.GetTypeFromTagType(type);

					if (retType != null)
					{
						candidates = GetCandidatesByType(retType, fullTag, lastToken);
					}
				}
			}
			else
			{
				// With members, those whose space-free name starts with the space-free typed line
				// are kept, ignoring case. A member that is empty after removing spaces is always
				// kept.
				foreach (var member in objMembers)
				{
					var correctedMember = member.Replace(" ", "");
					var correctedFullTag = linharaformulario.Replace(" ", "");
					if (correctedMember.Length == 0 || correctedMember.ToUpper().StartsWith(correctedFullTag.ToUpper()))
					{
						type = ViewerTagManager.GetTagType(member);
						candidates.Add(new AutoCompleteItem(member, type));
					}
				}
			}

			return candidates;
		}

		/// <summary>
		/// Método que recupera todas as tags disponíveis
		/// </summary>
		/// <returns></returns>
		private List<object> RetrieveTagsReflection()
		{
			var tagsCollection = new List<object>();

			// On the configuration side, every TagsMap value is returned.
			if (!IsViewer)
			{
				tagsCollection = TagManager.TagsMap.Values.ToList();
				return tagsCollection;
			}
			else
			{
				// In the viewer, the Tag object of each tag in every manager that is not blocked
				// is collected, provided its property can be found.
				foreach (var managerName in ViewerTagManager.RetrieveAllManagersNames().ToList())
				{
					if (this is PhiTextBox && ((PhiTextBox)this).BlockedTagDocuments.Contains(managerName.Replace("/", @"\").ToUpper()))
						continue;

					var tagsFilteredByManager = ViewerTagManager.RetrieveTagsNameByManager(managerName, false);

					foreach (var tName in tagsFilteredByManager)
					{
						var nameWithoutPath = tName;
						if (nameWithoutPath.Contains('/'))
						{
							nameWithoutPath = nameWithoutPath.Split('/')[1];
						}
						var type = ViewerTagManager.GetTagType(tName);

						var objMembers = ViewerTagManager.GetTagMembers(tName);
						if (objMembers.Length > 0) //é um cara com vários campos, algo como signal ou AbstractVector
						{
							var property = ViewerTagManager.GetTagProperty(objMembers[0], false);
							var obj = property.Tag;
						}

						var tags = ViewerTagManager.RetrieveAllTagsName(true);
						tags = ViewerTagManager.RetrieveTagsNameByManager(managerName, true);
						tags = ViewerTagManager.RetrieveTagsNameByManager(managerName, false);

						var tag = ViewerTagManager.GetTagProperty(tName, false);

						if (tag != null)
						{
							tagsCollection.Add(tag.Tag);
						}

					}
				}
			}

			return tagsCollection;
		}


		/// <summary>
		/// Retorna os candidatos do autocomplete baseado no tipo dos membros da tag anterior.
		/// </summary>
		/// <param name="type">Tipo da tag anterior</param>
		/// <param name="currentTag">Tag completa, em caso em q exclui o ultimo membro, para nao ficar repetindo a tag</param>
		/// <param name="lastComponent">Texto falta ser sugerido</param>
		/// <param name="isScreenTag"></param>
		/// <returns></returns>
		public List<AutoCompleteItem> GetCandidatesByType(Type type, string currentTag, string lastComponent, bool isScreenTag = false)
		{
			var suggestions = new List<AutoCompleteItem>();

			#region Busca pelo phrms pelas propertys da Tag

			// Only public instance properties marked ShowOnTagViewer with Show set, whose name
			// starts with lastComponent (ignoring case) and whose declared type is exactly ITag,
			// are suggested. For an ITag property "Value", currentTag "Pump" and lastComponent
			// "v", the result is "@Pump.Value".
			var properties = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

			foreach (var prop in properties)
			{
				ConfigSuite.AttributeHelper.ShowOnTagViewerAttribute showOnTagViewerAttribute = AttibuteHelpers.GetCustomAttribute<ConfigSuite.AttributeHelper.ShowOnTagViewerAttribute>(type, prop, true);

				if (showOnTagViewerAttribute != null && showOnTagViewerAttribute.Show)
				{
					if (lastComponent.Length == 0 || prop.Name.ToUpper().StartsWith(lastComponent.ToUpper()))
					{
						if (prop.PropertyType == typeof(ITag))
						{
							if (isScreenTag)
								suggestions.Add(new AutoCompleteItem("#" + currentTag + "." + prop.Name, prop.PropertyType));
							else
								suggestions.Add(new AutoCompleteItem("@" + currentTag + "." + prop.Name, prop.PropertyType));
						}
					}
				}
			}

			#endregion

			return suggestions;
		}


		#region METODOS CARREGAR SUGESTOES NO AUTOCOMPLETE BOX (FUNCTIONS, SCREENTAGS, HASHS TAGS)
		/// <summary>
		/// Método que procura as funções e screen tags que começam com o texto digitado
		/// </summary>
		/// <returns></returns>
		private List<AutoCompleteItem> RetrieveFunctionsSuggestion(string actualTag)
		{
			var didWeFound = new List<AutoCompleteItem>();

			// A library name that starts with the typed text, but is not equal to it, is
			// suggested. Once the text contains "Library.", that library's members are matched by
			// prefix and the loop stops. All comparisons are case-sensitive.
			foreach (string function in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
			{
				if (function.StartsWith(actualTag) && function != actualTag)
				{
					didWeFound.Add(new AutoCompleteItem(function));
				}
				else if (actualTag.Contains(function + "."))
				{
					List<string> linhasFormulario = new List<string>();
					PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.TryGetValue(function, out linhasFormulario);

					foreach (var phrm in linhasFormulario)
					{
						string functionPhrmsJunction = function + "." + phrm;

						if (functionPhrmsJunction.StartsWith(actualTag))
							didWeFound.Add(new AutoCompleteItem(function + "." + phrm));
					}

					break;
				}
			}


			// User functions follow the same two rules as the libraries above.
			foreach (string function in ConfigHelper.AutoCompleteUserFunctions.Keys)
			{
				if (function.StartsWith(actualTag) && function != actualTag)
				{
					didWeFound.Add(new AutoCompleteItem(function));
				}
				else if (actualTag.Contains(function + "."))
				{
					List<string> linhasFormulario = new List<string>();
					ConfigHelper.AutoCompleteUserFunctions.TryGetValue(function, out linhasFormulario);

					foreach (var phrm in linhasFormulario)
					{
						string functionPhrmsJunction = function + "." + phrm;

						if (functionPhrmsJunction.StartsWith(actualTag))
							didWeFound.Add(new AutoCompleteItem(function + "." + phrm));
					}

					break;
				}
			}

			// Screen tag names are matched by prefix only; they have no member lists.
			foreach (string function in ConfigHelper.AutoCompleteScreenTags.Keys)
			{
				if (function.StartsWith(actualTag) && function != actualTag)
				{
					didWeFound.Add(new AutoCompleteItem(function));
				}
			}

			return Sort(didWeFound);
		}
		#endregion
		#endregion


		/// <summary>
		/// Ordenar os itens da lista
		/// </summary>
		/// <param name="collection"></param>
		/// <returns></returns>
		public List<AutoCompleteItem> Sort(List<AutoCompleteItem> collection)
		{
			try
			{
				// Sorted in descending order using the items' own comparison. If ordering throws,
				// for example because the items cannot be compared, the list is returned in its
				// original order.
				List<AutoCompleteItem> col = new List<AutoCompleteItem>(collection.OrderByDescending(i => i));

				return col;

			}
			catch (Exception)
			{
				return collection;
			}
		}

		/// <summary>
		/// Evento que insere no texto a sugestão escolhida no autocomplete
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void acTextBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Get the newly selected suggestion.
			if (e.AddedItems.Count <= 0)
				return;

			// Only the first newly added item is used. A non-AutoCompleteItem or an empty name
			// leaves the text unchanged.
			AutoCompleteItem item = e.AddedItems[0] as AutoCompleteItem;

			//se não selecionou nada sai fora
			if (item == null)
				return;
			// Se esse item estiver vazio, retira ele.
			if (item.Name == "")
				return;

			// Matches the previously accepted suggestion literally. Replace starts at
			// _CaretIndexBeforUpdate and replaces a single match.
			Regex reItem = new Regex(Regex.Escape(_AcceptedTextSuggestion));

			_IsSelectingSuggestion = true;

			string result = "";
			// With AcceptsOnlyITag, the full name is used, with vector brackets as
			// InsertBracketInVectors allows. Otherwise the plain Name is used.
			if (_AcceptsOnlyITag)
				result = item.GetFullName(InsertBracketInVectors);
			else
				result = item.Name;

			try
			{
				// The trailing space is one-shot: the flag is cleared after it is added.
				// Exceptions here are ignored.
				if (acTextBox.InsertSpaceOnComplete)
				{
					result += " ";
					acTextBox.InsertSpaceOnComplete = false;
				}
			}
			catch
			{
			}

			// Update the tag text in the document.
			if (IsViewer)
				Text = result;
			else
				Text = reItem.Replace(_TextBeforLostFocus, result, 1, _CaretIndexBeforUpdate);

			// The new text and suggestion become the baseline for the next selection's
			// replacement.
			_TextBeforLostFocus = Text;
			_AcceptedTextSuggestion = result;
			acTextBox.Text = Text;

			// Atualizar a posição do cursor e scroll da tag para mostrar o cursor.
			if (acTextBox.TextBox != null)
			{
				// The caret goes right after the inserted text. For example, start 4 plus
				// "@Tank.Level" (11 characters) gives 15.
				acTextBox.TextBox.SelectionStart = acTextBox.Text.Length;
				acTextBox.TextBox.CaretIndex = _CaretIndexBeforUpdate + result.Length;
			}

			_IsSelectingSuggestion = false;

			// A path ending in '.' immediately re-populates to list members, and UpdateValue is
			// skipped in that case.
			if (acTextBox.Text.EndsWith("."))
			{
				Populate();
				return;
			}

			// Only a PhiTextBox pushes the completed value on.
			PhiTextBox phiTextBox = this as PhiTextBox;
			if (phiTextBox != null)
				phiTextBox.UpdateValue();
		}

		/// <summary>
		/// Guarda a caixa de texto interna do autocomplete e atualiza seu tooltip.
		/// </summary>
		/// <param name="sender">a tela que foi carregada</param>
		/// <param name="e">evento</param>
		private void TagAutoCompleteBox_Loaded(object sender, RoutedEventArgs e)
		{
			// Captured even when null, so TextBox stays null until the inner box exists. The
			// tooltip mirrors non-empty text.
			_TextBox = acTextBox.TextBox;

			if (acTextBox.TextBox == null)
				return;

			if (!string.IsNullOrEmpty(acTextBox.TextBox.Text))
			{
				TextBox.ToolTip = acTextBox.TextBox.Text;
			}
			else
			{
				acTextBox.TextBox.ToolTip = null;
			}
		}

		/// <summary>
		/// Evento a ser chamado quando a seleção de texto 
		/// no atutocomplete (internamente) mudar.
		/// </summary>
		/// <param name="sender">Quem iniciou o evento?</param>
		/// <param name="e">Argumentos do evento</param>
		private void acAutoCompleteBox_SelectionChanged(object sender, RoutedEventArgs e)
		{
			// Re-raised with this control as the sender rather than the inner box.
			if (this.TextBoxSelectionChanged != null)
				this.TextBoxSelectionChanged(this, e);
		}

		/// <summary>
		/// Eventos que controla chave pressionada no autocomplete
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void acTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Delete always qualifies, but Backspace qualifies only on non-empty text. Removing
			// the only character resets the colour to black and returns before _KeyDeletePressed
			// is set.
			if (e.Key == Key.Delete || (e.Key == Key.Back && acTextBox.TextBox != null && acTextBox.TextBox.Text.Length > 0))
			{
				if (TextBox != null && TextBox.Text.Length == 1)
				{
					TextBox.Foreground = new SolidColorBrush(Colors.Black);
					return;
				}

				_KeyDeletePressed = true;
				return;
			}

			// Only Ctrl alone, with no other modifier, plus Space forces a refresh. The key is
			// marked handled so no space is typed.
			if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.Space)
			{
				Populate();
				e.Handled = true;
			}
		}
		#endregion


		#region Relacionado a propriedades

		/// <summary>
		/// Captura o texto do autocomplete
		/// </summary>
		public TextBox TextBox
		{
			get
			{
				return this._TextBox;
			}
			set
			{
				this._TextBox = value;
			}
		}

		/// <summary>
		/// Captura a propriedade que determina se o componente aceita ou não adições na sua lib
		/// </summary>
		public bool AcceptsLib
		{
			// Reads as true, and ignores writes, when there is no inner AutoCompleteBox.
			get { return this.ACBox != null ? this.ACBox.AcceptsLib : true; }
			set
			{
				if (this.ACBox != null)
					this.ACBox.AcceptsLib = value;
			}
		}

		/// <summary>
		/// Captura a propriedade que determina se o componente aceita textos em varias linhas ou não
		/// </summary>
		public bool AcceptsReturn
		{
			get
			{
				// Reads as false when there is no inner AutoCompleteBox.
				if (this.ACBox == null)
					return false;

				return this.ACBox.AcceptsReturn;
			}
			set
			{
				if (this.ACBox != null)
					this.ACBox.AcceptsReturn = value;
			}
		}

		/// <summary>
		/// Captura a propriedade que determina se as tags processadas pelo autocomplete precisam de initiators
		/// </summary>
		public bool UseTagInitiator
		{
			get { return this._UseTagInitiator; }
			set { this._UseTagInitiator = value; }
		}

		/// <summary>
		/// Captura a propriedade que determina se o componente ira realçar ou não a tag digitada
		/// </summary>
		public bool ShouldHighlightError
		{
			get { return this._ShowHighlightError; }
			set { this._ShowHighlightError = value; }
		}

		/// <summary>
		/// Captura o evento que controla a mudança de foco da caixa de texto
		/// </summary>
		public DependencyPropertyChangedEventHandler tbFocusableChanged
		{
			// The getter reads acTextBox and the setter writes ACBox, which is the same field.
			get
			{
				return this.acTextBox.tbFocusableChanged;
			}
			set
			{
				this.ACBox.tbFocusableChanged = value;
			}
		}

		/// <summary>
		/// Captura o evento que controla as alterções na caixa de texto.
		/// </summary>
		public event RoutedEventHandler SelectionChanged
		{
			// Lock-free subscribe: the combined delegate is stored with CompareExchange and
			// retried until no other thread changed the field in between.
			add
			{
				RoutedEventHandler handler2;
				RoutedEventHandler eventHandlerToCompare = this.TextBoxSelectionChanged;
				do
				{
					handler2 = eventHandlerToCompare;
					RoutedEventHandler handler3 = (RoutedEventHandler)Delegate.Combine(handler2, value);
					eventHandlerToCompare = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref TextBoxSelectionChanged, handler3, handler2);
				} while (eventHandlerToCompare != handler2);
			}
			// Same retry loop as above, using Delegate.Remove.
			remove
			{
				RoutedEventHandler handler2;
				RoutedEventHandler eventHandlerToCompare = this.TextBoxSelectionChanged;
				do
				{
					handler2 = eventHandlerToCompare;
					RoutedEventHandler handler3 = (RoutedEventHandler)Delegate.Remove(handler2, value);
					eventHandlerToCompare = System.Threading.Interlocked.CompareExchange<RoutedEventHandler>(ref TextBoxSelectionChanged, handler3, handler2);
				} while (eventHandlerToCompare != handler2);
			}
		}

		/// <summary>
		/// Evento para entrar em sincronia com os dados (controller)
		/// </summary>
		public event TextChangedEventHandler tbTextChanged
		{
			// Same lock-free pattern for the handler that TextPropertyChanged raises.
			add
			{
				TextChangedEventHandler handler2;
				TextChangedEventHandler eventHandlerToCompare = this.TextChanged;
				do
				{
					handler2 = eventHandlerToCompare;
					TextChangedEventHandler handler3 = (TextChangedEventHandler)Delegate.Combine(handler2, value);
					eventHandlerToCompare = System.Threading.Interlocked.CompareExchange<TextChangedEventHandler>(ref TextChanged, handler3, handler2);
				} while (eventHandlerToCompare != handler2);
			}
			remove
			{
				TextChangedEventHandler handler2;
				TextChangedEventHandler eventHandlerToCompare = this.TextChanged;
				do
				{
					handler2 = eventHandlerToCompare;
					TextChangedEventHandler handler3 = (TextChangedEventHandler)Delegate.Remove(handler2, value);
					eventHandlerToCompare = System.Threading.Interlocked.CompareExchange<TextChangedEventHandler>(ref TextChanged, handler3, handler2);
				} while (eventHandlerToCompare != handler2);
			}
		}

		/// <summary>
		/// Captura a propriedade que determina se o autocompletebox só aceita tags ou não
		/// </summary>
		public bool AcceptsOnlyITag
		{
			get { return this._AcceptsOnlyITag; }
			set { this._AcceptsOnlyITag = value; }
		}

		/// <summary>
		/// Captura a propriedade que determina se o componente esta no viewer de Tags ou não
		/// </summary>
		public bool IsViewer
		{
			// Reflects the global ViewerTagManager.IsRunning state, so every instance answers the
			// same.
			get { return ViewerTagManager.IsRunning; }
		}

		public bool IsTagGroup
		{
			get { return _IsTagGroup; }
			set { _IsTagGroup = value; }
		}

		/// <summary>
		/// Captura a propriedade que determina se oa autocomplete box mostra ou não o popup
		/// </summary>
		public bool ShowPopup
		{
			get { return this.ACBox != null ? this.ACBox.ShowPopup : false; }
			set
			{
				// Hiding the popup also turns off error highlighting, and showing it again does
				// not turn highlighting back on.
				if (!value)
					ShouldHighlightError = false;

				if (this.ACBox != null)
				{
					this.ACBox.ShowPopup = value;

					if (value == true)
						ACBox.OpenDropDown(true);
					else
						ACBox.CloseDropDown(true);
				}
			}
		}

		public bool IsAlarmNotification
		{
			get
			{
				return _IsAlarmNotification;
			}
			set
			{
				_IsAlarmNotification = value;
			}
		}

		public bool HasRbsFacts
		{
			get
			{
				return _HasRbsFacts;
			}
			set
			{
				_HasRbsFacts = value;
			}
		}

		public bool ShowViewerTags
		{
			get
			{
				// Reads as true when there is no inner AutoCompleteBox.
				if (ACBox == null)
                    return true;

				return ACBox.ShowViewerTags;
			}
			set
			{
				ACBox.ShowViewerTags = value;
			}
		}

		public bool InsertBracketInVectors
		{
			get
			{
				return _InsertBracketInVectors;
			}
			set
			{
				_InsertBracketInVectors = value;
			}
		}

		/// <summary>
		/// Captura o atual autocompletebox do component
		/// </summary>
		public AutoCompleteBox ACBox
		{
			get
			{
				return this.acTextBox;
			}
			set
			{
				this.acTextBox = value;
			}
		}

		/// <summary>
		/// Set of tag types to exclude from suggestions. GetSuggestions compares it against each
		/// item's TagType.
		/// </summary>
		public HashSet<string> Filter
		{
			get
			{
				return this.GetValue(FilterProperty) as HashSet<string>;
			}
			set
			{
				this.SetValue(FilterProperty, value);
			}
		}

		/// <summary>
		/// The default HashSet in the metadata is a single object shared by every instance that has
		/// not set Filter.
		/// </summary>
		public static readonly DependencyProperty FilterProperty =
			DependencyProperty.Register(
				"Filter",
				typeof(HashSet<string>),
				typeof(TagAutoCompleteBox),
				new FrameworkPropertyMetadata(new HashSet<string>(), FilterPropertyChanged));

		private static void FilterPropertyChanged(object d, DependencyPropertyChangedEventArgs e)
		{
		}

		public string Text
		{
			get
			{
				return (string)this.GetValue(TextProperty);
			}
			set
			{
				this.SetValue(TextProperty, value);
			}
		}

		/// <summary>
		/// Binds two-way by default with an Explicit trigger, so a binding source is updated only
		/// when UpdateSource is called.
		/// </summary>
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register(
				"Text",
				typeof(string),
				typeof(TagAutoCompleteBox),
				new FrameworkPropertyMetadata(null, TextPropertyChanged)
				{
					DefaultUpdateSourceTrigger = UpdateSourceTrigger.Explicit,
					BindsTwoWayByDefault = true
				});

		/// <summary>
		/// Every change marks Text as changed, copies the value into acTextBox and raises
		/// tbTextChanged. Handlers receive null event args, so they must not read them.
		/// </summary>
		private static void TextPropertyChanged(object d, DependencyPropertyChangedEventArgs e)
		{
			var tag = (TagAutoCompleteBox)d;

			tag.NotifyPropertyChanged("Text");

			tag.acTextBox.Text = tag.Text;

			if (tag.TextChanged!= null)
			{
				tag.TextChanged(d, null);
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return (bool)this.GetValue(IsReadOnlyProperty);
			}
			set
			{
				this.SetValue(IsReadOnlyProperty, value);
			}
		}

		/// <summary>
		/// Two-way by default with an Explicit trigger, like Text.
		/// </summary>
		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register(
				"IsReadOnly",
				typeof(bool),
				typeof(TagAutoCompleteBox),
				new FrameworkPropertyMetadata(false, IsReadOnlyPropertyChanged)
				{
					DefaultUpdateSourceTrigger = UpdateSourceTrigger.Explicit,
					BindsTwoWayByDefault = true
				});

		/// <summary>
		/// Changing this only raises PropertyChanged. The inner box is not touched here.
		/// </summary>
		private static void IsReadOnlyPropertyChanged(object d, DependencyPropertyChangedEventArgs e)
		{
			var tag = (TagAutoCompleteBox)d;

			tag.NotifyPropertyChanged("IsReadOnly");

		}

		#endregion Fim Relacionado a propriedades

		#region INotifyPropertyChanged classe
		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
