// Stand-in for LibUA's address-space nodes (Node, NodeObject, NodeVariable, NodeMethod, ReferenceNode): what
// a server's Application holds and answers Read, Write and Browse from.
using System.Collections.Generic;

namespace LibUA.Core
{
    /// <summary>
    /// Plain holders for address-space nodes. Each node keeps a fixed id, settable names and
    /// description, and a list of references, each giving its reference type, target and direction.
    /// A null description becomes a LocalizedText whose text is null. Each node reports its kind
    /// through GetNodeClass. Variables add a settable Value, a data type that defaults to
    /// NodeId.Zero when null, an access-level byte built from the AccessLevel bits, and a value
    /// rank that defaults to -1.
    /// </summary>
    public static class AccessLevel
    {
        public const byte CurrentRead = 1;
        public const byte CurrentWrite = 2;
    }

    /// <summary>Well-known node ids of namespace 0.</summary>
    public static class UAConst
    {
        public const uint RootFolder = 84;
        public const uint ObjectsFolder = 85;
        public const uint TypesFolder = 86;
        public const uint ViewsFolder = 87;
        public const uint Server = 2253;
        public const uint Organizes = 35;
        public const uint HasTypeDefinition = 40;
        public const uint HasProperty = 46;
        public const uint HasComponent = 47;
        public const uint FolderType = 61;
        public const uint BaseDataVariableType = 63;
        public const uint ServerType = 2004;
    }

    public class ReferenceNode
    {
        public ReferenceNode(NodeId referenceType, NodeId target, bool isInverse)
        {
            ReferenceType = referenceType;
            Target = target;
            IsInverse = isInverse;
        }

        public NodeId ReferenceType { get; }

        public NodeId Target { get; }

        public bool IsInverse { get; }
    }

    public abstract class Node
    {
        protected Node(NodeId id, QualifiedName browseName, LocalizedText displayName, LocalizedText description)
        {
            Id = id;
            BrowseName = browseName;
            DisplayName = displayName;
            Description = description ?? new LocalizedText(null);
        }

        public NodeId Id { get; }

        public QualifiedName BrowseName { get; set; }

        public LocalizedText DisplayName { get; set; }

        public LocalizedText Description { get; set; }

        public List<ReferenceNode> References { get; } = new List<ReferenceNode>();

        public abstract NodeClass GetNodeClass();
    }

    public class NodeObject : Node
    {
        public NodeObject(NodeId id, QualifiedName browseName, LocalizedText displayName, LocalizedText description = null)
            : base(id, browseName, displayName, description)
        {
        }

        public override NodeClass GetNodeClass() => NodeClass.Object;
    }

    public class NodeVariable : Node
    {
        public NodeVariable(NodeId id, QualifiedName browseName, LocalizedText displayName, LocalizedText description,
            NodeId dataType, byte accessLevel, int valueRank = -1)
            : base(id, browseName, displayName, description)
        {
            DataType = dataType ?? NodeId.Zero;
            AccessLevel = accessLevel;
            ValueRank = valueRank;
        }

        /// <summary>The value, read and written by the Application's default Read and Write.</summary>
        public object Value { get; set; }

        public NodeId DataType { get; set; }

        public byte AccessLevel { get; set; }

        public int ValueRank { get; set; }

        public override NodeClass GetNodeClass() => NodeClass.Variable;
    }

    public class NodeMethod : Node
    {
        public NodeMethod(NodeId id, QualifiedName browseName, LocalizedText displayName, LocalizedText description = null)
            : base(id, browseName, displayName, description)
        {
        }

        public override NodeClass GetNodeClass() => NodeClass.Method;
    }
}
