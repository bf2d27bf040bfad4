/*
 * Holds a request made of three strings (a target path, a project name and a new value) and
 * converts it to and from the protobuf wire format. Callers set the properties. WriteTo then
 * passes through to InternalWriteTo, which writes the non-empty fields in field-number order, and
 * CalculateSize predicts the byte count for that same layout. Incoming bytes go through Parser or
 * MergeFrom into InternalMergeFrom, which fills the same backing fields. Unrecognised tags are
 * kept in _unknownFields, so they survive copying, equality checks, merging and re-serialisation.
 * Empty strings are the defaults and are never written, so an empty value and an absent one read
 * back the same.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace RemoteToolsService.Protos {
    public sealed class SetWebTargetPathRequest : pb::IMessage<SetWebTargetPathRequest>, pb::IBufferMessage {
        /// <summary>
        /// Shared parser whose factory builds a fresh empty instance for each parse, which
        /// InternalMergeFrom then fills from the input.
        /// </summary>
        private static readonly pb::MessageParser<SetWebTargetPathRequest> _parser = new pb::MessageParser<SetWebTargetPathRequest>(() => new SetWebTargetPathRequest());
        /// <summary>
        /// Stays null until an unrecognised tag is read or merged in, so each method that uses it
        /// checks for null first or goes through UnknownFieldSet helpers.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static pb::MessageParser<SetWebTargetPathRequest> Parser { get { return _parser; } }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static pbr::MessageDescriptor Descriptor {
            // Looks the message up by its position in the descriptor list held by
            // ProjectReflection, so this index must match where the message sits in that list.
            get { return ProjectReflection.Descriptor.MessageTypes[13]; }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
            get { return Descriptor; }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public SetWebTargetPathRequest() {
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public SetWebTargetPathRequest(SetWebTargetPathRequest other) : this() {
            // Strings are immutable, so sharing the references is enough; only the unknown-field
            // set is cloned, so the copy never shares it with the original.
            targetPath_ = other.targetPath_;
            projectName_ = other.projectName_;
            newValue_ = other.newValue_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public SetWebTargetPathRequest Clone() {
            return new SetWebTargetPathRequest(this);
        }

        /// <summary>
        /// Field number 1 combined with wire type 2 (length-delimited) gives the tag 1&lt;&lt;3|2 =
        /// 10 used when writing and parsing.
        /// </summary>
        public const int TargetPathFieldNumber = 1;
        private string targetPath_ = "";
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string TargetPath {
            get { return targetPath_; }
            set {
                // Null is rejected with an exception rather than stored, which keeps the Length
                // checks in the other methods from failing; assign an empty string to clear the
                // field instead.
                targetPath_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>
        /// Field number 2 gives the tag 2&lt;&lt;3|2 = 18.
        /// </summary>
        public const int ProjectNameFieldNumber = 2;
        private string projectName_ = "";
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string ProjectName {
            get { return projectName_; }
            set {
                projectName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        /// <summary>
        /// Field number 3 gives the tag 3&lt;&lt;3|2 = 26.
        /// </summary>
        public const int NewValueFieldNumber = 3;
        private string newValue_ = "";
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string NewValue {
            get { return newValue_; }
            set {
                newValue_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }

        #region Equals
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override bool Equals(object other) {
            return Equals(other as SetWebTargetPathRequest);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool Equals(SetWebTargetPathRequest other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // String comparison here is ordinal, so values that differ only in case are unequal;
            // the unknown fields must also match for the messages to be equal.
            if (TargetPath != other.TargetPath) return false;
            if (ProjectName != other.ProjectName) return false;
            if (NewValue != other.NewValue) return false;
            return Equals(_unknownFields, other._unknownFields);
        }
        #endregion

        #region Hash code
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override int GetHashCode() {
            // Starts at 1 and XORs in each non-empty field, so an empty field leaves the hash
            // unchanged, the same way an empty field equals a missing one.
            int hash = 1;
            if (TargetPath.Length != 0) hash ^= TargetPath.GetHashCode();
            if (ProjectName.Length != 0) hash ^= ProjectName.GetHashCode();
            if (NewValue.Length != 0) hash ^= NewValue.GetHashCode();
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }
        #endregion

        #region ToString
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public override string ToString() {
            // Renders the message as JSON for diagnostics, not as wire bytes.
            return pb::JsonFormatter.ToDiagnosticString(this);
        }
        #endregion

        #region Serialization
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void WriteTo(pb::CodedOutputStream output) {
            // Hands off to the buffer-based writer, which ends up calling InternalWriteTo below.
            output.WriteRawMessage(this);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            // Each field is written as its one-byte tag followed by a length-prefixed UTF-8
            // string, and it is skipped entirely when empty.
            if (TargetPath.Length != 0) {
                output.WriteRawTag(10);
                output.WriteString(TargetPath);
            }
            if (ProjectName.Length != 0) {
                output.WriteRawTag(18);
                output.WriteString(ProjectName);
            }
            if (NewValue.Length != 0) {
                output.WriteRawTag(26);
                output.WriteString(NewValue);
            }
            if (_unknownFields != null) {
                // Unknown fields read earlier are appended after the known ones, so they
                // round-trip unchanged.
                _unknownFields.WriteTo(ref output);
            }
        }
        #endregion

        #region Size
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public int CalculateSize() {
            int size = 0;
            if (TargetPath.Length != 0) {
                // Adds one byte for the tag plus the length prefix and the UTF-8 bytes; for "abc"
                // that is 1 + 1 + 3 = 5 bytes.
                size += 1 + pb::CodedOutputStream.ComputeStringSize(TargetPath);
            }
            if (ProjectName.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(ProjectName);
            }
            if (NewValue.Length != 0) {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(NewValue);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }
        #endregion

        #region Merge
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void MergeFrom(SetWebTargetPathRequest other) {
            // A null source is ignored rather than treated as an error.
            if (other == null) {
                return;
            }
            // Only non-empty values overwrite, so merging never clears a field that is already set
            // on this instance.
            if (other.TargetPath.Length != 0) {
                TargetPath = other.TargetPath;
            }
            if (other.ProjectName.Length != 0) {
                ProjectName = other.ProjectName;
            }
            if (other.NewValue.Length != 0) {
                NewValue = other.NewValue;
            }
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }
        #endregion

        #region Parsing
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void MergeFrom(pb::CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            uint tag;
            // ReadTag returns 0 at the end of the input, which ends the loop.
            while ((tag = input.ReadTag()) != 0) {
                switch(tag) {
                    default:
                        // Any tag not listed below is stored rather than dropped, including a
                        // known field number sent with a different wire type.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    case 10: {
                        // If the same field appears more than once in the input, the last value
                        // read wins.
                        TargetPath = input.ReadString();
                        break;
                    }
                    case 18: {
                        ProjectName = input.ReadString();
                        break;
                    }
                    case 26: {
                        NewValue = input.ReadString();
                        break;
                    }
                }
            }
        }
        #endregion
    }
}
