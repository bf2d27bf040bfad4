using System;

namespace RemoteToolsService.Protos
{
  public sealed class IsRunningRemoteReply : Google.Protobuf.IMessage<IsRunningRemoteReply>, Google.Protobuf.IMessage, IEquatable<IsRunningRemoteReply>, Google.Protobuf.IDeepCloneable<IsRunningRemoteReply>, Google.Protobuf.IBufferMessage
  {
    private static readonly Google.Protobuf.MessageParser<IsRunningRemoteReply> _parser = new Google.Protobuf.MessageParser<IsRunningRemoteReply>(() => new IsRunningRemoteReply());
    private Google.Protobuf.UnknownFieldSet _unknownFields;

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.MessageParser<IsRunningRemoteReply> Parser { get { return _parser; } }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static Google.Protobuf.Reflection.MessageDescriptor Descriptor {
      get { return global::RemoteToolsService.Protos.ProjectReflection.Descriptor.MessageTypes[23]; }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    [System.Diagnostics.DebuggerNonUserCode]
    Google.Protobuf.Reflection.MessageDescriptor Google.Protobuf.IMessage.Descriptor {
      get { return Descriptor; }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public IsRunningRemoteReply() {
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public IsRunningRemoteReply(IsRunningRemoteReply other) : this() {
      isRunning_ = other.isRunning_;
      _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public IsRunningRemoteReply Clone() {
      return new IsRunningRemoteReply(this);
    }

    /// <summary>Field number for the "is_running" field.</summary>
    public const int IsRunningFieldNumber = 1;
    private bool isRunning_;
    /// <summary>
    /// * whether or not the current tool is running
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool IsRunning {
      get { return isRunning_; }
      set {
        isRunning_ = value;
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as IsRunningRemoteReply);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(IsRunningRemoteReply other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (IsRunning != other.IsRunning) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      if (IsRunning != false) hash ^= IsRunning.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(Google.Protobuf.CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output) {
      if (IsRunning != false) {
        output.WriteRawTag(8);
        output.WriteBool(IsRunning);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (IsRunning != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(IsRunningRemoteReply other) {
      if (other == null) {
        return;
      }
      if (other.IsRunning != false) {
        IsRunning = other.IsRunning;
      }
      _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(Google.Protobuf.CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [System.Diagnostics.DebuggerNonUserCode]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCode", "CS0612", Justification = "Generated code")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("GeneratedCodeAttributeEmitter", "PB003", Justification = "Generated code")]
    [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            IsRunning = input.ReadBool();
            break;
          }
        }
      }
    }
  }
}
