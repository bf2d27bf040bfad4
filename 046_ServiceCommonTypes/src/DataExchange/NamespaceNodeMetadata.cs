/*
 * Describes one node of a namespace tree as plain data. Children nests further nodes, and FullPath
 * and ParentNodeId give a node's place in the tree. The Source and Endpoint strings record where a
 * variable's value comes from. All strings start empty and Children starts as an empty list, so a
 * new leaf can be walked without null checks.
 */
using System;
using System.Collections.Generic;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// One node of a broker's namespace: a folder with children, or a variable with its type, access and the source it comes from.
    /// </summary>
    public class NamespaceNodeMetadata
    {
        public string Name { get; set; } = "";

        public string FullPath { get; set; } = "";

        public string ParentNodeId { get; set; } = "";

        public string OriginalNodeId { get; set; } = "";

        public NamespaceNodeType NodeType { get; set; }

        public string DataType { get; set; } = "";

        public string Description { get; set; } = "";

        public string EngineeringUnit { get; set; } = "";

        public PublishAccess AccessMode { get; set; }

        /// <summary>
        /// IsWritable is a flag separate from AccessMode; nothing here keeps the two in agreement.
        /// </summary>
        public bool IsWritable { get; set; }

        public bool IsOnline { get; set; }

        public bool IsRetained { get; set; }

        public string NamespaceProfile { get; set; } = "";

        public string SourceAddress { get; set; } = "";

        public string SourceTagName { get; set; } = "";

        public string SourceApplicationName { get; set; } = "";

        public string SourceMachineName { get; set; } = "";

        public string SourceGroupId { get; set; } = "";

        public string SourceGroupName { get; set; } = "";

        public string SourceNodeId { get; set; } = "";

        public string SourceDeviceId { get; set; } = "";

        public string SourceDeviceName { get; set; } = "";

        public string EndpointKey { get; set; } = "";

        public string EndpointUrl { get; set; } = "";

        public string EndpointChannel { get; set; } = "";

        public string EndpointDriverKey { get; set; } = "";

        /// <summary>
        /// The timestamps are nullable and stay null until set. The names mark them as UTC, but
        /// nothing here converts them or checks their kind.
        /// </summary>
        public DateTime? LastTimestampUtc { get; set; }

        public DateTime? LastBirthUtc { get; set; }

        public DateTime? LastDeathUtc { get; set; }

        public DateTime? LastDataUtc { get; set; }

        /// <summary>
        /// A folder's child nodes; a variable normally leaves this list empty, though nothing here
        /// enforces that.
        /// </summary>
        public List<NamespaceNodeMetadata> Children { get; set; } = new List<NamespaceNodeMetadata>();
    }
}
