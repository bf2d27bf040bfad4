/*
 * Holds a connect reply made of one bool (Status) and three strings (Error, PlatformInfo,
 * RemoteVertsion), and converts it to and from the protobuf wire format through the
 * Google.Protobuf runtime. The stream-based WriteTo and MergeFrom(CodedInputStream) hand off to
 * InternalWriteTo and InternalMergeFrom, which encode and decode each field by its tag.
 * CalculateSize must count exactly the bytes InternalWriteTo writes. Fields at their default
 * (false or empty string) are left out of writing, sizing, hashing and merging. Tags the class
 * does not recognise are kept in _unknownFields so they are written back out unchanged.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace RemoteToolsService.Protos;

public sealed class ConnectReply : pb::IMessage<ConnectReply>
    , pb::IBufferMessage
{
  /// <summary>
  /// The factory gives the parser a fresh empty instance to fill for each message it parses.
  /// </summary>
  private static readonly pb::MessageParser<ConnectReply> _parser = new pb::MessageParser<ConnectReply>(() => new ConnectReply());
  /// <summary>
  /// Stays null until an unrecognised tag is read or merged in, which is why hashing, writing and
  /// sizing check it for null first.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<ConnectReply> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Takes the message type at index 4 in TargetReflection's file descriptor, so this index must
    // stay aligned with where the message sits in that descriptor.
    get { return global::RemoteToolsService.Protos.TargetReflection.Descriptor.MessageTypes[4]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ConnectReply() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ConnectReply(ConnectReply other) : this() {
    // Strings are immutable, so copying their references is enough, but the unknown-field set is
    // cloned so later changes to the copy do not reach the original.
    status_ = other.status_;
    error_ = other.error_;
    platformInfo_ = other.platformInfo_;
    remoteVertsion_ = other.remoteVertsion_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public ConnectReply Clone() {
    return new ConnectReply(this);
  }

  /// <summary>Field number for the "status" field.</summary>
  public const int StatusFieldNumber = 1;
  private bool status_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Status {
    get { return status_; }
    set {
      status_ = value;
    }
  }

  /// <summary>Field number for the "error" field.</summary>
  public const int ErrorFieldNumber = 2;
  private string error_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string Error {
    get { return error_; }
    set {
      // A null value throws ArgumentNullException here, which keeps every string field non-null so
      // the Length checks in the other methods cannot fail.
      error_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "platformInfo" field.</summary>
  public const int PlatformInfoFieldNumber = 3;
  private string platformInfo_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string PlatformInfo {
    get { return platformInfo_; }
    set {
      platformInfo_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "remoteVertsion" field.</summary>
  public const int RemoteVertsionFieldNumber = 4;
  private string remoteVertsion_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public string RemoteVertsion {
    get { return remoteVertsion_; }
    set {
      remoteVertsion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as ConnectReply);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(ConnectReply other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Compares each field by value (string != is an ordinal content comparison), then the unknown
    // fields, so two replies decoded from identical bytes are equal.
    if (Status != other.Status) return false;
    if (Error != other.Error) return false;
    if (PlatformInfo != other.PlatformInfo) return false;
    if (RemoteVertsion != other.RemoteVertsion) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    int hash = 1;
    // The hash starts at 1 and XORs in only non-default fields, so a default reply and one whose
    // fields were reset to default hash the same, matching Equals.
    if (Status != false) hash ^= Status.GetHashCode();
    if (Error.Length != 0) hash ^= Error.GetHashCode();
    if (PlatformInfo.Length != 0) hash ^= PlatformInfo.GetHashCode();
    if (RemoteVertsion.Length != 0) hash ^= RemoteVertsion.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    // Renders the message as JSON for logging and debugging.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (Status != false) {
      // A tag is (field number << 3) | wire type: field 1 as a varint gives 1 << 3 | 0 = 8, and
      // fields 2 to 4 as length-delimited give 18, 26 and 34.
      output.WriteRawTag(8);
      output.WriteBool(Status);
    }
    if (Error.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(Error);
    }
    if (PlatformInfo.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(PlatformInfo);
    }
    if (RemoteVertsion.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(RemoteVertsion);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    int size = 0;
    if (Status != false) {
      // One byte for tag 8 and one byte for the varint holding true.
      size += 1 + 1;
    }
    if (Error.Length != 0) {
      // The tag takes one byte because field numbers below 16 encode in a single byte, and
      // ComputeStringSize adds the length prefix to the UTF-8 byte count, so "abc" costs 1 + (1 +
      // 3) = 5 bytes.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Error);
    }
    if (PlatformInfo.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(PlatformInfo);
    }
    if (RemoteVertsion.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(RemoteVertsion);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(ConnectReply other) {
    // Merging from null is a no-op rather than an error.
    if (other == null) {
      return;
    }
    // Only non-default values overwrite, so a merge can never set Status back to false or a string
    // back to empty.
    if (other.Status != false) {
      Status = other.Status;
    }
    if (other.Error.Length != 0) {
      Error = other.Error;
    }
    if (other.PlatformInfo.Length != 0) {
      PlatformInfo = other.PlatformInfo;
    }
    if (other.RemoteVertsion.Length != 0) {
      RemoteVertsion = other.RemoteVertsion;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // ReadRawMessage ends up in InternalMergeFrom, which overwrites matching fields as it reads
    // them.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
      // Splitting at 18 halves the comparisons, and a tag that matches no branch, such as field 1
      // sent with a different wire type, falls through to the unknown-field handling.
      if (tag <= 18) {
        if (tag == 8) {
          Status = input.ReadBool();
          continue;
        }
        if (tag == 18) {
          Error = input.ReadString();
          continue;
        }
      } else {
        if (tag == 26) {
          PlatformInfo = input.ReadString();
          continue;
        }
        if (tag == 34) {
          RemoteVertsion = input.ReadString();
          continue;
        }
      }
      // The whole unrecognised field is read and stored rather than dropped, so it is re-emitted
      // by InternalWriteTo and counted by CalculateSize.
      _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
    }
  }

}
