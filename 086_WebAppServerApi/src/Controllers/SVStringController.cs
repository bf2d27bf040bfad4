/*
 * Exposes the static SVString library over HTTP, with one POST action per overload, so a client
 * can call each string operation by sending a JSON body. Each action reads its body into one of
 * several model types (SVStringModel, ArgsModel, JoinModel, CopyToModel, IndexModel, SourceModel),
 * picks the fields that overload needs and returns SVString's result unchanged. Loosely typed JSON
 * arguments for Concat, Format, Join and ToString first pass through JsonHelper.GetValue. Array
 * results from CopyTo, Split and ToCharArray go back as text built by
 * JsonHelper.ConvertToJsonString. The controller has no fields, so actions share no state and may
 * be called in any order.
 */
using Microsoft.AspNetCore.Mvc;
using WebAppServerApi.Helpers;
using WebAppServerApi.Models;
using ZentaDex.Libs;

namespace WebAppServerApi.Controllers;

/// <summary>
/// The [controller] token becomes the class name without its Controller suffix, so every action
/// lives at SVString/&lt;template&gt;, for example POST SVString/Compare1. [ApiController] answers
/// 400 before an action runs when the body fails model binding or validation.
/// </summary>
[ApiController]
[Route("[controller]")]
public class SVStringController : ControllerBase
{
    /// <summary>
    /// Numbered actions pick the SVString overload by the fields they pass: Compare1 sends only the
    /// two strings, and Compare2 adds the IgnoreCase flag.
    /// </summary>
    [HttpPost("Compare1")]
    public int Compare1([FromBody] SVStringModel model)
    {
        return SVString.Compare(model.StrA, model.StrB);
    }

    [HttpPost("Compare2")]
    public int Compare2([FromBody] SVStringModel model)
    {
        return SVString.Compare(model.StrA, model.StrB, model.IgnoreCase);
    }

    [HttpPost("Compare3")]
    public int Compare3([FromBody] SVStringModel model)
    {
        // Compares a slice of each string: IndexA and IndexB are the start positions in StrA and
        // StrB, and Length applies to both.
        return SVString.Compare(model.StrA,model.IndexA, model.StrB, model.IndexB, model.Length);
    }

    [HttpPost("Compare4")]
    public int Compare4([FromBody] SVStringModel model)
    {
        // Same slice comparison as Compare3, with IgnoreCase passed as the last argument.
        return SVString.Compare(model.StrA,model.IndexA, model.StrB, model.IndexB, model.Length, model.IgnoreCase);
    }

    [HttpPost("CompareOrdinal1")]
    public int CompareOrdinal1([FromBody] SVStringModel model)
    {
        return SVString.CompareOrdinal(model.StrA, model.StrB);
    }

    [HttpPost("CompareOrdinal2")]
    public int CompareOrdinal2([FromBody] SVStringModel model)
    {
        // Ordinal counterpart of Compare3, taking the same IndexA, IndexB and Length fields.
        return SVString.CompareOrdinal(model.StrA,model.IndexA, model.StrB, model.IndexB, model.Length);
    }

    [HttpPost("Concat1")]
    public string Concat1([FromBody] ArgsModel model)
    {
        // Turns the raw JSON value into a CLR object so that the type tests below can choose an
        // overload.
        var arg0 = JsonHelper.GetValue(model.Arg0);
        // The array test must come first: every object[] is also an IEnumerable<object>, so with
        // the order reversed arrays would take the enumerable overload.
        if (arg0 is object[]) 
            return SVString.Concat((object[])arg0);
        if (arg0 is IEnumerable<object>) 
            return SVString.Concat((IEnumerable<object>)arg0);
        // Scalars, null and any other value land on the single-object overload.
        return SVString.Concat(arg0);
    }

    [HttpPost("Concat2")]
    public string Concat2([FromBody] ArgsModel model)
    {
        // Each argument is converted on its own, so one call may mix JSON numbers, strings and
        // nulls.
        return SVString.Concat(JsonHelper.GetValue(model.Arg0), JsonHelper.GetValue(model.Arg1));
    }

    [HttpPost("Concat3")]
    public string Concat3([FromBody] ArgsModel model)
    {
        return SVString.Concat(JsonHelper.GetValue(model.Arg0),JsonHelper.GetValue(model.Arg1),JsonHelper.GetValue(model.Arg2));
    }
    [HttpPost("Concat4")]
    public string Concat4([FromBody] ArgsModel model)
    {
        return SVString.Concat(JsonHelper.GetValue(model.Arg0),JsonHelper.GetValue(model.Arg1),JsonHelper.GetValue(model.Arg2),JsonHelper.GetValue(model.Arg3));
    }

    [HttpPost("Copy")]
    public string Copy([FromBody] SVStringModel model)
    {
        return SVString.Copy(model.StrA);
    }
    
    [HttpPost("Equals")]
    public bool Equals([FromBody] SVStringModel model)
    {
        return SVString.Equals(model.StrA,model.StrB);
    }

    [HttpPost("Format1")]
    public string Format1([FromBody] ArgsModel model)
    {
        // A non-null Arg0 wins, and Args is then ignored even when it is also set.
        if (model.Arg0 != null)
            return SVString.Format(model.Format, JsonHelper.GetValue(model.Arg0));
        
        // With neither Arg0 nor Args present, an empty string is passed as the one format
        // argument, so a placeholder such as {0} in Format has a value to take.
        if (model.Args == null)
            return SVString.Format(model.Format, "");

        // Converts every JSON element into its own slot of a new array, keeping the order and
        // count of Args.
        var args = new object[model.Args.Length];
        for (int i = 0; i < model.Args.Length; i++)
            args[i] = JsonHelper.GetValue(model.Args[i]);
        
        return SVString.Format(model.Format, args);
    }

    [HttpPost("Format2")]
    public string Format2([FromBody] ArgsModel model)
    {
        return SVString.Format(model.Format, JsonHelper.GetValue(model.Arg0), JsonHelper.GetValue(model.Arg1));
    }

    [HttpPost("Format3")]
    public string Format3([FromBody] ArgsModel model)
    {
        return SVString.Format(model.Format,JsonHelper.GetValue(model.Arg0), JsonHelper.GetValue(model.Arg1), JsonHelper.GetValue(model.Arg2));
    }

    [HttpPost("Intern")]
    public string Intern([FromBody] SVStringModel model)
    {
        return SVString.Intern(model.StrA);
    }
    
    [HttpPost("IsInterned")]
    public string IsInterned([FromBody] SVStringModel model)
    {
        return SVString.IsInterned(model.StrA);
    }

    [HttpPost("IsNullOrEmpty")]
    public bool IsNullOrEmpty([FromBody] SVStringModel model)
    {
        return SVString.IsNullOrEmpty(model.StrA);
    }
    
    [HttpPost("IsNullOrWhiteSpace")]
    public bool IsNullOrWhiteSpace([FromBody] SVStringModel model)
    {
        return SVString.IsNullOrWhiteSpace(model.StrA);
    }

    [HttpPost("Join1")]
    public string Join1([FromBody] JoinModel model)
    {
        // Values may arrive as any JSON shape, and the conversion decides which Join overload
        // applies.
        var value = JsonHelper.GetValue(model.Values);
        if (value is IEnumerable<object>) return SVString.Join(model.Separator, (IEnumerable<object>)value);
        // Every object[] already matched the enumerable test above, so this cast is reached only
        // by null or by values of other types.
        return SVString.Join(model.Separator, (object[])value);
    }

    [HttpPost("Join2")]
    public string Join2([FromBody] JoinModel model)
    {
        // The ! only silences the nullable warning; a null Value still throws
        // NullReferenceException when Length is read.
        string[] values = new string[model.Value!.Length];
        // The counter is advanced inside the body instead of the header, which gives the same
        // single pass as an ordinary for loop.
        for (int i = 0; i < model.Value.Length;) 
        {
            values[i] = model.Value[i];
            i++;
        }
        // StartIndex and Count select the run of entries in the new array that Separator joins.
        return SVString.Join(model.Separator, values, model.StartIndex, model.Count);
    }

    [HttpPost("Clone")]
    public object Clone([FromBody] SVStringModel model)
    {
        // Declared as object, so the response carries whatever type SVString.Clone returns.
        return SVString.Clone(model.StrA);
    }

    [HttpPost("Contains")]
    public bool Contains([FromBody] SVStringModel model)
    {
        return SVString.Contains(model.StrA, model.StrB);
    }

    [HttpPost("CopyTo")]
    public string CopyTo([FromBody] CopyToModel model)
    {
        // The destination has one char slot per entry of the JSON array, so its length is fixed by
        // the request.
        char[] destination = new char[model.Destination.Length];
        for (int i = 0; i < model.Destination.Length; i++)
        {
            // Null entries become a space; for example ["a", null, "bc"] becomes the chars 'a', '
            // ', 'b'.
            if (model.Destination[i] == null)
            {
                destination[i] = ' ';
                continue;
            }
            
            // Only the first character of each entry is kept, and an empty entry throws
            // IndexOutOfRangeException.
            destination[i] = model.Destination[i][0];
        }

        // Source, SourceIndex, DestinationIndex and Count are passed as sent, and whatever
        // SVString.CopyTo returns is serialized to JSON text.
        var result = SVString.CopyTo(model.Source, model.SourceIndex, destination, model.DestinationIndex, model.Count);
        return JsonHelper.ConvertToJsonString(result);
    }

    [HttpPost("EndsWith")]
    public bool EndsWith([FromBody] SVStringModel model)
    {
        return SVString.EndsWith(model.StrA, model.StrB);
    }

    [HttpPost("GetHashCode")]
    public int GetHashCode([FromBody] SVStringModel model)
    {
        // Returns the hash that SVString computes for StrA, not the hash of this controller.
        return SVString.GetHashCode(model.StrA);
    }
    
    [HttpPost("IndexOf1")]
    public int IndexOf1([FromBody] IndexModel model)
    {
        // The IndexOf and IndexOfAny actions read IndexModel, and each higher number adds
        // StartIndex and then Count to the call.
        return SVString.IndexOf(model.Source, model.Value);
    }

    [HttpPost("IndexOf2")]
    public int IndexOf2([FromBody] IndexModel model)
    {
        return SVString.IndexOf(model.Source, model.Value, model.StartIndex);
    }

    [HttpPost("IndexOf3")]
    public int IndexOf3([FromBody] IndexModel model)
    {
        return SVString.IndexOf(model.Source, model.Value, model.StartIndex, model.Count);
    }

    [HttpPost("IndexOfAny1")]
    public int IndexOfAny1([FromBody] IndexModel model)
    {
        return SVString.IndexOfAny(model.Source, model.AnyOf);
    }

    [HttpPost("IndexOfAny2")]
    public int IndexOfAny2([FromBody] IndexModel model)
    {
        return SVString.IndexOfAny(model.Source, model.AnyOf, model.StartIndex);
    }
    
    [HttpPost("IndexOfAny3")]
    public int IndexOfAny3([FromBody] IndexModel model)
    {
        return SVString.IndexOfAny(model.Source, model.AnyOf, model.StartIndex, model.Count);
    }

    [HttpPost("Insert")]
    public string InsertString([FromBody] SourceModel model)
    {
        // Routed as Insert although the method is named InsertString.
        return SVString.Insert(model.Source, model.StartIndex, model.Value);
    }

    [HttpPost("IsNormalized")]
    public bool IsNormalized([FromBody] SourceModel model)
    {
        return SVString.IsNormalized(model.Source);
    }

    [HttpPost("LastIndexOf1")]
    public int LastIndexOf1([FromBody] SourceModel model)
    {
        // The LastIndexOf actions read SourceModel rather than IndexModel, which the IndexOf
        // actions use.
        return SVString.LastIndexOf(model.Source, model.Value);
    }
    
    [HttpPost("LastIndexOf2")]
    public int LastIndexOf2([FromBody] SourceModel model)
    {
        return SVString.LastIndexOf(model.Source, model.Value, model.StartIndex);
    }
    
    [HttpPost("LastIndexOf3")]
    public int LastIndexOf3([FromBody] SourceModel model)
    {
        return SVString.LastIndexOf(model.Source, model.Value, model.StartIndex, model.Count);
    }
    
    [HttpPost("LastIndexOfAny1")]
    public int LastIndexOfAny1([FromBody] SourceModel model)
    {
        return SVString.LastIndexOfAny(model.Source, model.AnyOf);
    }
    
    [HttpPost("LastIndexOfAny2")]
    public int LastIndexOfAny2([FromBody] SourceModel model)
    {
        return SVString.LastIndexOfAny(model.Source, model.AnyOf, model.StartIndex);
    }
    
    [HttpPost("LastIndexOfAny3")]
    public int LastIndexOfAny3([FromBody] SourceModel model)
    {
        return SVString.LastIndexOfAny(model.Source, model.AnyOf, model.StartIndex, model.Count);
    }

    [HttpPost("Normalize")]
    public string Normalize([FromBody] SourceModel model)
    {
        return SVString.Normalize(model.Source);
    }

    [HttpPost("PadLeft1")]
    public string PadLeft1([FromBody] SourceModel model)
    {
        // TotalWidth is the target length; PadLeft2 and PadRight2 also pass PaddingChar.
        return SVString.PadLeft(model.Source, model.TotalWidth);
    }
    [HttpPost("PadLeft2")]
    public string PadLeft2([FromBody] SourceModel model)
    {
        return SVString.PadLeft(model.Source, model.TotalWidth, model.PaddingChar);
    }
    [HttpPost("PadRight1")]
    public string PadRight1([FromBody] SourceModel model)
    {
        return SVString.PadRight(model.Source, model.TotalWidth);
    }
    [HttpPost("PadRight2")]
    public string PadRight2([FromBody] SourceModel model)
    {
        return SVString.PadRight(model.Source, model.TotalWidth, model.PaddingChar);
    }

    [HttpPost("Remove1")]
    public string Remove1([FromBody] SourceModel model)
    {
        return SVString.Remove(model.Source, model.StartIndex);
    }
    
    [HttpPost("Remove2")]
    public string Remove2([FromBody] SourceModel model)
    {
        return SVString.Remove(model.Source, model.StartIndex, model.Count);
    }

    [HttpPost("Replace")]
    public string Replace([FromBody] SourceModel model)
    {
        // OldValue and NewValue come from the same SourceModel that carries Source.
        return SVString.Replace(model.Source, model.OldValue, model.NewValue);
    }

    [HttpPost("Split1")]
    public string Split1([FromBody] SourceModel model)
    {
        // The split pieces go back as one JSON string, not as a bound array result.
        string[] values = SVString.Split(model.Source, model.Separator);
        return JsonHelper.ConvertToJsonString(values);
    }
    
    [HttpPost("Split2")]
    public string Split2([FromBody] SourceModel model)
    {
        // Count is passed as the third argument after Separator.
        string[] values = SVString.Split(model.Source, model.Separator, model.Count);
        return JsonHelper.ConvertToJsonString(values);
    }

    [HttpPost("StartsWith")]
    public bool StartsWith([FromBody] SourceModel model)
    {
        return SVString.StartsWith(model.Source, model.Value);
    }
    
    [HttpPost("Substring1")]
    public string Substring1([FromBody] SourceModel model)
    {
        return SVString.Substring(model.Source, model.StartIndex);
    }
    
    [HttpPost("Substring2")]
    public string Substring2([FromBody] SourceModel model)
    {
        // Substring2 and ToCharArray2 take their length from Len, while Remove2 and LastIndexOf3
        // use Count.
        return SVString.Substring(model.Source, model.StartIndex, model.Len);
    }

    [HttpPost("ToCharArray1")]
    public string ToCharArray1([FromBody] SourceModel model)
    {
        char[] values = SVString.ToCharArray(model.Source);
        // The char array is sent back as JSON text built by JsonHelper.
        return JsonHelper.ConvertToJsonString(values);
    }
    
    [HttpPost("ToCharArray2")]
    public string ToCharArray2([FromBody] SourceModel model)
    {
        char[] values = SVString.ToCharArray(model.Source, model.StartIndex, model.Len);
        return JsonHelper.ConvertToJsonString(values);
    }

    [HttpPost("ToLowerInvariant")]
    public string ToLowerInvariant([FromBody] SourceModel model)
    {
        return SVString.ToLowerInvariant(model.Source);
    }

    [HttpPost("ToLower")]
    public string ToLower([FromBody] SourceModel model)
    {
        return SVString.ToLower(model.Source);
    }
    
    [HttpPost("ToUpperInvariant")]
    public string ToUpperInvariant([FromBody] SourceModel model)
    {
        return SVString.ToUpperInvariant(model.Source);
    }
    
    [HttpPost("ToUpper")]
    public string ToUpper([FromBody] SourceModel model)
    {
        return SVString.ToUpper(model.Source);
    }

    [HttpPost("ToString")]
    public string ToString([FromBody] SourceModel model)
    {
        // Reads SourceObject rather than Source, so any JSON value, not only a string, can be
        // turned into text.
        var source = JsonHelper.GetValue(model.SourceObject);
        return SVString.ToString(source);
    }
    
    [HttpPost("Trim1")]
    public string Trim1([FromBody] SourceModel model)
    {
        return SVString.Trim(model.Source);
    }
    
    [HttpPost("Trim2")]
    public string Trim2([FromBody] SourceModel model)
    {
        // Keeps the first character of each TrimChars entry; an empty entry throws
        // IndexOutOfRangeException and a null entry throws NullReferenceException.
        char[] trimChars = new char[model.TrimChars.Length];
        for (int i = 0; i < model.TrimChars.Length; i++)
        {
            trimChars[i] = model.TrimChars[i][0];
        }
        return SVString.Trim(model.Source, trimChars);
    }
    
    [HttpPost("TrimEnd")]
    public string TrimEnd([FromBody] SourceModel model)
    {
        // Builds the trim set exactly as Trim2 does, one character per entry.
        char[] trimChars = new char[model.TrimChars.Length];
        for (int i = 0; i < model.TrimChars.Length; i++)
        {
            trimChars[i] = model.TrimChars[i][0];
        }
        return SVString.TrimEnd(model.Source, trimChars);
    }
    
    [HttpPost("TrimStart")]
    public string TrimStart([FromBody] SourceModel model)
    {
        // Builds the trim set exactly as Trim2 does, one character per entry.
        char[] trimChars = new char[model.TrimChars.Length];
        for (int i = 0; i < model.TrimChars.Length; i++)
        {
            trimChars[i] = model.TrimChars[i][0];
        }
        return SVString.TrimStart(model.Source, trimChars);
    }

    /// <summary>
    /// The action answers the full name of the System.Type ("System.String"), as the JSON serializer
    /// cannot write a System.Type. The name hides object.GetType for calls made with this signature.
    /// </summary>
    [HttpPost("GetType")]
    public string GetType([FromBody] SourceModel model)
    {
        return SVString.GetType(model.Source).FullName;
    }

    [HttpPost("GetTypeCode")]
    public TypeCode GetTypeCode([FromBody] SourceModel model)
    {
        // Returns the TypeCode value that SVString gives for Source.
        return SVString.GetTypeCode(model.Source);
    }
}
