/*
 * A logical unit that parses its code line by line, passing each line through the base class's
 * ParseInvalidsCharacter and then through an optional ParseLineEvent handler. The parsed text is
 * built on first read of ParsedCode and cached.
 */
using Kernel.Logic;
using System.Runtime.Serialization;
using System.Text;

namespace FunctionLibrary;

[DataContract(Name = "LogicalLibraryUnit", Namespace = "FunctionLibrary")]
public class LogicalLibraryUnit : LogicalUnit
{
  public event ParseLineHandler? ParseLineEvent;

  public LogicalLibraryUnit(string name)
    : base(name, true)
  {
  }

  public LogicalLibraryUnit()
  {
  }

  protected override string Parse(string code)
  {
    // Splitting on '\n' and then removing '\r' handles both LF and CRLF text, so "a\r\nb" gives
    // "a" and "b"; AppendLine adds the line ending back.
    string[] strArray = code.Split('\n');
    int length = strArray.Length;
    StringBuilder stringBuilder = new StringBuilder();
    for (int index = 0; index < length; ++index)
      stringBuilder.AppendLine(this.ParseLine(strArray[index].Replace("\r", "").Replace("\n", ""), index));
    return stringBuilder.ToString();
  }

  protected override string ParseLine(
    string expr,
    int line,
    int neasting = 0,
    bool isIndexTag = false)
  {
    expr = base.ParseInvalidsCharacter(expr);
    // The handler is copied to a local before the null check, so an unsubscribe between the check
    // and the call cannot cause a null invocation.
    ParseLineHandler? parseLineEvent = this.ParseLineEvent;
    if (parseLineEvent != null)
      expr = parseLineEvent(expr);
    return expr;
  }

  public override string ParsedCode
  {
    get
    {
      string str = this._parsedCode;
      // Parse runs only while _parsedCode is null; after that, reads reuse the stored text.
      if (str == null)
        this._parsedCode = this.Parse(this._code);
      return this._parsedCode;
    }
  }
}
