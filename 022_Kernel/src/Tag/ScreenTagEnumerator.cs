/*
 * Finds each '#'-prefixed tag reference in a code string and yields it as a ScreenTagItem, along
 * with the member and index text that follows it. MoveNext finds the next '#' and reads the name.
 * It then feeds the following characters one at a time to ParseChar, a state machine that records
 * members and indexes on the current item until it meets a character it does not accept. When a
 * type other than "Generic" is given, the item is also split against a type template cached in
 * static fields shared by every instance. The static GetMember and FindMember resolve a dotted
 * variable path to its tag through a name-to-type dictionary.
 */
using System; 
using System.Collections; 
using System.Collections.Generic ; 

namespace Kernel.Tag
{
  public class ScreenTagEnumerator : IEnumerator<ScreenTagItem>, IDisposable, IEnumerator
  {
    public ScreenTagEnumerator(string code): this(code, "", false) 
    {
       
    }
    public ScreenTagEnumerator(string code, string type = "", bool isRbsFact = false)
    {
       
      // A null or empty code is stored as "", so MoveNext can search it without a null check.
      if (code == null || code == string.Empty)
        _code  = ""; 
      else 
        _code  = code;
      
      _type = type;
      _isRbsFact = isRbsFact;
    }

    public ScreenTagItem Current => _current;

    public virtual void Dispose()
    {
      Dispose(true); 
      GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
      // Only the first call with disposing set does any work; it disposes the current item and
      // clears the fields.
      if (!_disposed)
      {
        if (disposing)
        {
          if (_current != null) 
            _current.Dispose();
          _code  = null;
          _current = null;
          _type = null;
          _disposed = true;
        }
      }
    }

    object IEnumerator.Current => _current;

    public bool MoveNext()
    {
      // The search resumes from where the previous tag and its trailing text ended.
      _position = _code.IndexOf('#', _position);
      if (_position < 0) 
        return false; 
      // A run of '#' characters is skipped up to its last one, so "##abc" yields the name "#abc".
      while (_position + 1 < _code.Length && _code[_position + 1] == '#')
        _position++;

      int c = _position + 1;
      _expectStart = true;
      while (c < _code.Length && IsNameChar(_code[c]))
      {
        _expectStart = false;
        c++;
      }
      // No name character follows the '#', so the search continues at the next '#'.
      if (_expectStart)
      {
        // The search restarts just past the bare '#', so text such as "# 1 #x" still yields "#x".
        _position = c;
        return MoveNext();
      }

      string d;
      // The name keeps its leading '#', running from the '#' to the last name character.
      d = _code.Substring(_position, c - _position);
      _position = c; 
      _current = new ScreenTagItem(d, _type, _isRbsFact); 
      // Parsing of the trailing text always starts in Separator state at depth zero, whatever the
      // previous tag left behind.
      _state = ParseState.Separator; 
      _depth = 0;

      while (c < _code.Length && ParseChar(_code[c]))
        c++;

      string call = "";
      if (c > _position)
      {
        // For "#Tag.Field[i].X", the name is "#Tag" and this call text is ".Field[i].X".
        call = _code.Substring(_position, c - _position);
        _position = c;
      }

      if (!string.IsNullOrEmpty(_type) && _type != "Generic") 
      {
        // The template is rebuilt only when the type differs from the cached one, ignoring case.
        // The cache is static, so instances with different types replace each other's template.
        if (_typeTemplate == null || !_type.Equals(_templateType, StringComparison.InvariantCultureIgnoreCase))
        {
          _templateType = _type;
          _typeTemplate = TagFactory.CreateTag(_type) as ITypeString;
        }
        ITypeString d2;
        d2 = _typeTemplate;
        // Split receives the code from its start up to the end of this tag's parsed text.
        _current.Split(_code.Substring(0, c), d2); 
      }
      _current.MemberCall = call; 
      return true; 
    }
    /// <summary>
    /// A name must start with a letter or underscore; digits are allowed only after the first
    /// character, once _expectStart is false.
    /// </summary>
    private bool IsNameChar(char c)
    {
      if (_expectStart == false) 
        return c == '_' || char.IsLetterOrDigit(c); 
      else if (char.IsLetter(c))
        return true; 
      else 
        return c == '_'; 
    }
    private bool ParseChar(char c)
    {
      switch (_state)
      {
        // Separator follows a name or a closing bracket. Only '.' or '[' can continue the
        // reference; any other character ends it.
        case ParseState.Separator:
          if (c == '.')
          {
            _expectStart = true;
            _state = ParseState.Member;
            return true;
          }
          else if (c == '[')
          {
            _state = ParseState.Index;
            // A new index starts only at the outer level. A nested '[' is instead kept as part of
            // the enclosing index text.
            if (_depth == 0)
              _expectStart = true;
            _depth++;
            return true;
          }
          return false;

        case ParseState.Member:
          if (c == '.')
          {
            // An empty member, as in "a..b", ends the reference.
            if (_expectStart)
              return false;
            _expectStart = true;
            _state = ParseState.Member;
            return true;
          }
          else if (c == '[')
          {
            if (_depth == 0)
              _expectStart = true;
            _depth++;
            _state = ParseState.Index;
            return true;
          }
          else if (c == ']')
          {
            _depth--;
            if (_depth > 0)
              _current.AppendIndex(c);
            _state = ParseState.Separator;
            return true;
          }
          else if (!IsNameChar(c))
            return false;

          // The first character of a member opens a new member entry; later characters extend it.
          if (_expectStart)
            _current.AddMember(c);
          else
            _current.AppendMember(c);
          _expectStart = false;
          return true;

        // IndexTail follows a space, tab or '.' inside an index and lets the index continue as a
        // longer expression.
        case ParseState.IndexTail:
          if (c == '\t' || c == ' ')
            return true;
          else if (c == '(')
          {
            _state = ParseState.Arguments;
            _current.AppendIndex(c);
            return true;
          }
          else if (c == ',')
          {
            _state = ParseState.Index;
            _expectStart = true;
            return true;
          }
          else if (c == '.')
          {
            _current.AppendIndex(c);
            return true;
          }
          else if (c == '[')
          {
            _depth++;
            _current.AppendIndex(c);
            _state = ParseState.Index;
            return true;
          }
          else if (c == ']')
          {
            _depth--;
            // Only the bracket that brings depth back to zero closes the index. Inner brackets are
            // kept in the index text.
            if (_depth == 0)
              _state = ParseState.Separator;
            else
              _current.AppendIndex(c);
            return true;
          }
          else if (!IsNameChar(c))
            return false;

          _current.AppendIndex(c);
          return true;

        case ParseState.Index:
          // '@' and '#' are accepted only as the first character of an index.
          if (char.IsLetterOrDigit(c) || c == '_' || (_expectStart && (c == '@' || c == '#')))
          {
            if (_expectStart)
              _current.AddIndex(c);
            else
              _current.AppendIndex(c);
            _expectStart = false;
            return true;
          }
          else if (c == ' ' || c == '\t' || c == '.')
          {
            // Leading spaces and dots in an index are skipped; once the index has text, they are
            // appended and the state moves to IndexTail.
            if (!_expectStart)
            {
              _current.AppendIndex(c);
              _state = ParseState.IndexTail;
            }
            return true;
          }
          else if (c == ')')
          {
            _state = ParseState.Member;
            return true;
          }
          else if (c == ',')
          {
            // A ',' with no index text before it, as in "[,1]", ends the reference.
            if (_expectStart)
              return false;
            _state = ParseState.Index;
            _expectStart = true;
            return true;
          }
          else if (c == '[')
          {
            _depth++;
            _current.AppendIndex(c);
            return true;
          }
          else if (c == ']')
          {
            // Nested example "#A[b[1]]": the inner '[' and first ']' are appended to index "b",
            // and the second ']' returns to Separator.
            _depth--;
            if (_depth == 0)
              _state = ParseState.Separator;
            else
              _current.AppendIndex(c);
            return true;
          }
          return false;

        // Inside parentheses, spaces are dropped. Quotes, commas, semicolons and name characters
        // are appended, and ')' returns to IndexTail.
        case ParseState.Arguments:
          if (c == ' ')
            return true;
          else if (c == '"' || c == ',' || c == ';')
          {
            _current.AppendIndex(c);
            return true;
          }
          else if (c == ')')
          {
            _state = ParseState.IndexTail;
            _current.AppendIndex(c);
            return true;
          }
          else if (!IsNameChar(c))
            return false;

          _current.AppendIndex(c);
          return true;
      }
      return false;
    }
    public void Reset()
    {
       
      // Parse state and depth are not cleared here because MoveNext resets them for each tag.
      _position = 0;
      _current = null;
    }
      
    private enum ParseState
    {
       
      Separator = 0, 
      Member = 1, 
      IndexTail = 2, 
      Index = 3,
      Arguments = 4
    }

    public static ITypeString GetMember(string varName, Dictionary<string, string> dic)
    {
      // The first path segment, stripped of any index, is the key looked up in the dictionary. An
      // unknown name yields null.
      string[] members = varName.Split('.'); 

      varName = members[0]; 
      if (varName.Contains('['.ToString()))
        varName = varName.Split('[')[0];

      string type;
      object tag = null; 
      
      if (dic.TryGetValue(varName, out type))
      {
        // Only types in the UDT list are walked member by member; any other type gets a freshly
        // created tag of that type.
        if (TagManager.UDTList.Contains(type))
        {
          tag = TagManager.GetManager(type, true);
          if (members.Length > 1 && tag is TagManager)
            tag = FindMember(tag as ITypeString, members, 1);
        }
        else
          tag = TagFactory.CreateTag(type);
      }
      return tag as ITypeString; 
    }
    public static ITypeString FindMember(ITypeString oTag, string[] members, int index)
    {
      // A vector is replaced by its sample element, and the walk continues only if that sample is
      // itself a TagManager. Any other tag ends the walk as it is.
      if (!(oTag is TagManager)) 
      {
        if (!(oTag is AbstractVector))
          return oTag;
        oTag = ((AbstractVector)oTag).getSample();
        if (!(oTag is TagManager))
          return oTag;
        return FindMember(oTag, members, index);
      }

      bool found = false;
      foreach ( ITypeString tag in ((TagManager)oTag).Tags )
      {
        // Member names are compared case-insensitively. A vector member written with an index,
        // such as "Arr[2]", matches on the part before '[' and gives the vector's sample.
        if (tag.AtomicName.ToUpper() == members[index].ToUpper())
        {
          oTag = tag;
          found = true;
          break;
        }
        if (tag is AbstractVector)
        {
          if (members[index].Contains("["))
          {
            if (tag.AtomicName.ToUpper() == members[index].Substring(0, members[index].IndexOf("[")).ToUpper())
            {
              oTag = ((AbstractVector)tag).getSample();
              found = true;
              break;
            }
          }
        }
      }
      if (!found)
        return null;

      index = index + 1;
      if (index > members.Length - 1)
      {
        // A dynamic vector at the end of the path whose Size1 is zero is replaced by its sample
        // element.
        if (oTag is DynamicVector)
        {
          if (((DynamicVector)oTag).Size1.ValueInt == 0)
            oTag = ((AbstractVector)oTag).getSample();
        }
        return oTag;
      }
      
      return FindMember(oTag, members, index); 

    }

    public string Code => _code ;
    
    /// <summary>
    /// Each name constant is paired with an upper-case twin holding the same text in capitals.
    /// </summary>
    public const string MemberName = "_Name",
      UpperMemberName = "_NAME",
      MemberNameWithoutIndexes = "_NameWithoutIndexes",
      UpperMemberNameWithoutIndexes = "_NAMEWITHOUTINDEXES",
      MemberParentName = "_ParentName",
      UpperMemberParentName = "_PARENTNAME",
      MemberValue = "Value",
      UpperMemberValue = "VALUE",
      GetMemberFunctionName = "GetMember",
      GetIndexFunctionName = "GetIndex",
      MemberSubscribedProperty = "GetSubscribedProperty";

    private ScreenTagItem _current;
    /// <summary>
    /// The index in _code from which the next '#' search starts.
    /// </summary>
    private int _position;
    private string _code;
    private string _type;
    /// <summary>
    /// True while the next accepted character begins a new name, member or index rather than
    /// extending one.
    /// </summary>
    private bool _expectStart;
    private bool _isRbsFact;
    private ParseState _state;
    /// <summary>
    /// Shared by all instances, together with _templateType, as the cached template for the last
    /// non-Generic type.
    /// </summary>
    static ITypeString _typeTemplate;
    static string _templateType = "";
    protected bool _disposed;
    /// <summary>
    /// The current bracket nesting level; it is zero outside any index.
    /// </summary>
    private int _depth;
     
  }
}
