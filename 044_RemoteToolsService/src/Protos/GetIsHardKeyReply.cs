using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Grpc.Core;
using System;
namespace RemoteToolsService.Protos
{
    [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public sealed class GetIsHardKeyReply : Google.Protobuf.IMessage<GetIsHardKeyReply>, Google.Protobuf.IMessage, System.IEquatable<GetIsHardKeyReply>, Google.Protobuf.IDeepCloneable<GetIsHardKeyReply>, Google.Protobuf.IBufferMessage
    {
        private static readonly Google.Protobuf.MessageParser<RemoteToolsService.Protos.GetIsHardKeyReply> _parser;
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageParser<RemoteToolsService.Protos.GetIsHardKeyReply> Parser { get { return _parser; } }
        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor
        {
            get { return LicenseReflection.Descriptor.MessageTypes[9]; }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        MessageDescriptor Google.Protobuf.IMessage.Descriptor
        {
            get { return Descriptor; }
        }
        private Google.Protobuf.UnknownFieldSet _unknownFields;
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public GetIsHardKeyReply()
        {
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public GetIsHardKeyReply(GetIsHardKeyReply other) : this()
        {
            _unknownFields = Google.Protobuf.UnknownFieldSet.Clone(other._unknownFields);
            isHardKey_ = other.isHardKey_;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public GetIsHardKeyReply Clone()
        {
            return new GetIsHardKeyReply(this);
        }
        public const int IsHardKeyFieldNumber = 1;
        private bool isHardKey_;
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool IsHardKey
        {
            get { return isHardKey_; }
            set
            {
                isHardKey_ = value;
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other)
        {
            return Equals(other as GetIsHardKeyReply);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(GetIsHardKeyReply other)
        {
            if ((object)other == null)
            {
                return false;
            }
            if ((object)other == (object)this)
            {
                return true;
            }
            if (IsHardKey != other.IsHardKey) return false;
            return object.Equals(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode()
        {
            int hash = 1;
            if (IsHardKey != false) hash ^= IsHardKey.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString()
        {
            return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(Google.Protobuf.CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalWriteTo(ref Google.Protobuf.WriteContext output)
        {
            if (IsHardKey != false)
            {
                output.WriteRawTag(8);
                output.WriteBool(IsHardKey);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(ref output);
            }
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize()
        {
            int size = 0;
            if (IsHardKey != false)
            {
                size += 1 + 1;
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(GetIsHardKeyReply other)
        {
            if (other == null)
            {
                return;
            }
            if (other.IsHardKey != false)
            {
                IsHardKey = other.IsHardKey;
            }
            _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(Google.Protobuf.CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void Google.Protobuf.IBufferMessage.InternalMergeFrom(ref Google.Protobuf.ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if (tag == 8)
                {
                    IsHardKey = input.ReadBool();
                    continue;
                }
                _unknownFields = Google.Protobuf.UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                continue;
            }
        }

        static GetIsHardKeyReply()
        {
            _parser = new Google.Protobuf.MessageParser<RemoteToolsService.Protos.GetIsHardKeyReply>(() => new RemoteToolsService.Protos.GetIsHardKeyReply());
        }
    }
}
