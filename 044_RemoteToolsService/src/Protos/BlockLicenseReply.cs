using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace RemoteToolsService.Protos
{
    /// <summary>
    /// Reply of a block request, holding the outcome code.
    /// </summary>
    public sealed class BlockLicenseReply : IMessage<BlockLicenseReply>, IMessage, IEquatable<BlockLicenseReply>, IDeepCloneable<BlockLicenseReply>, IBufferMessage
    {
        private static readonly MessageParser<BlockLicenseReply> s_parser = new MessageParser<BlockLicenseReply>(() => new BlockLicenseReply());
        private UnknownFieldSet m_unknownFields;

        public const int CodeFieldNumber = 1;
        private string m_code = "";

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public static MessageParser<BlockLicenseReply> Parser
        {
            get { return s_parser; }
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public static MessageDescriptor Descriptor
        {
            get { return LicenseReflection.Descriptor.MessageTypes[17]; }
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        MessageDescriptor IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public BlockLicenseReply()
        {
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public BlockLicenseReply(BlockLicenseReply other) : this()
        {
            m_code = other.m_code;
            m_unknownFields = UnknownFieldSet.Clone(other.m_unknownFields);
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public BlockLicenseReply Clone()
        {
            return new BlockLicenseReply(this);
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public string Code
        {
            get { return m_code; }
            set { m_code = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public override bool Equals(object other)
        {
            return Equals(other as BlockLicenseReply);
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public bool Equals(BlockLicenseReply other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (Code != other.Code)
                return false;
            return Equals(m_unknownFields, other.m_unknownFields);
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Code.Length != 0)
                hash ^= Code.GetHashCode();
            if (m_unknownFields != null)
                hash ^= m_unknownFields.GetHashCode();
            return hash;
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public override string ToString()
        {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public void WriteTo(CodedOutputStream output)
        {
            output.WriteRawMessage(this);
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        void IBufferMessage.InternalWriteTo(ref WriteContext output)
        {
            if (Code.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Code);
            }
            if (m_unknownFields != null)
                m_unknownFields.WriteTo(ref output);
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public int CalculateSize()
        {
            int size = 0;
            if (Code.Length != 0)
                size += 1 + CodedOutputStream.ComputeStringSize(Code);
            if (m_unknownFields != null)
                size += m_unknownFields.CalculateSize();
            return size;
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public void MergeFrom(BlockLicenseReply other)
        {
            if (other == null)
                return;
            if (other.Code.Length != 0)
                Code = other.Code;
            m_unknownFields = UnknownFieldSet.MergeFrom(m_unknownFields, other.m_unknownFields);
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        public void MergeFrom(CodedInputStream input)
        {
            input.ReadRawMessage(this);
        }

        [GeneratedCode("protoc", null)]
        [DebuggerNonUserCode]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                if (tag == 10)
                    Code = input.ReadString();
                else
                    m_unknownFields = UnknownFieldSet.MergeFieldFrom(m_unknownFields, ref input);
            }
        }
    }
}
