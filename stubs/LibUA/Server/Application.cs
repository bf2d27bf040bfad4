// Stand-in for LibUA's Server.Application: the address space a Master serves and the service handlers it
// calls. The defaults answer Read, Write and Browse from the nodes in AddressSpaceTable; a server program
// derives from it to add its nodes and to check users.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using LibUA.Core;

namespace LibUA.Server
{
    public class Application
    {
        protected ConcurrentDictionary<NodeId, Node> AddressSpaceTable { get; } = new ConcurrentDictionary<NodeId, Node>();

        public Application()
        {
            // Only Root, Objects, Types, Views and Server are seeded here, whereas LibUA's own
            // Application builds the much larger standard namespace-0 address space, so a browse
            // or read of any other standard node gives BadNodeIdUnknown in this stub.
            NodeObject root = new NodeObject(new NodeId(UAConst.RootFolder), new QualifiedName("Root"), new LocalizedText("Root"));
            AddNode(root);
            AddChild(root, new NodeObject(new NodeId(UAConst.ObjectsFolder), new QualifiedName("Objects"), new LocalizedText("Objects")), UAConst.Organizes);
            AddChild(root, new NodeObject(new NodeId(UAConst.TypesFolder), new QualifiedName("Types"), new LocalizedText("Types")), UAConst.Organizes);
            AddChild(root, new NodeObject(new NodeId(UAConst.ViewsFolder), new QualifiedName("Views"), new LocalizedText("Views")), UAConst.Organizes);
            AddChild(AddressSpaceTable[new NodeId(UAConst.ObjectsFolder)],
                new NodeObject(new NodeId(UAConst.Server), new QualifiedName("Server"), new LocalizedText("Server")), UAConst.Organizes);
        }

        /// <summary>Puts a node into the address space (replacing one with the same id).</summary>
        public void AddNode(Node node)
        {
            AddressSpaceTable[node.Id] = node;
        }

        /// <summary>Puts a node into the address space below its parent, with the forward and inverse references.</summary>
        public void AddChild(Node parent, Node child, uint referenceType)
        {
            AddNode(child);
            parent.References.Add(new ReferenceNode(new NodeId(referenceType), child.Id, false));
            child.References.Add(new ReferenceNode(new NodeId(referenceType), parent.Id, true));
        }

        public virtual ApplicationDescription GetApplicationDescription(string endpointUrl)
        {
            return new ApplicationDescription("urn:LibUA:Server", "urn:LibUA", new LocalizedText("en-US", "OPC UA Server"), 0,
                null, null, new[] { endpointUrl });
        }

        /// <summary>Whether a session may open with this identity token (AnonymousIdentityToken or
        /// UserIdentityToken). By default anonymous sessions are let in and user names are refused.</summary>
        public virtual bool SessionValidateClientUser(object session, object userIdentityToken)
        {
            return userIdentityToken is AnonymousIdentityToken;
        }

        public virtual DataValue[] HandleReadRequest(object session, ReadValueId[] readValueIds)
        {
            return readValueIds.Select(r => ReadAttribute(r.NodeId, r.AttributeId)).ToArray();
        }

        public virtual uint[] HandleWriteRequest(object session, WriteValue[] writeValues)
        {
            uint[] results = new uint[writeValues.Length];
            for (int i = 0; i < writeValues.Length; i++)
            {
                WriteValue w = writeValues[i];
                if (!AddressSpaceTable.TryGetValue(w.NodeId, out Node node))
                    results[i] = (uint)StatusCode.BadNodeIdUnknown;
                else if (w.AttributeId != NodeAttribute.Value || !(node is NodeVariable variable))
                    results[i] = (uint)StatusCode.BadNotWritable;
                else if ((variable.AccessLevel & AccessLevel.CurrentWrite) == 0)
                    results[i] = (uint)StatusCode.BadNotWritable;
                else
                {
                    variable.Value = w.Value?.Value;
                    results[i] = (uint)StatusCode.Good;
                }
            }
            return results;
        }

        /// <summary>Runs a method of an object; by default no node is a method that can run.</summary>
        public virtual CallMethodResult HandleCallRequest(object session, CallMethodRequest request)
        {
            return new CallMethodResult(StatusCode.BadMethodInvalid, null);
        }

        /// <summary>The references of a node in the asked direction and of the asked node classes.</summary>
        public virtual StatusCode HandleBrowseRequest(object session, BrowseDescription browseDesc, List<ReferenceDescription> results)
        {
            if (!AddressSpaceTable.TryGetValue(browseDesc.Id, out Node node))
                return StatusCode.BadNodeIdUnknown;
            foreach (ReferenceNode reference in node.References)
            {
                if (browseDesc.Direction == BrowseDirection.Forward && reference.IsInverse)
                    continue;
                if (browseDesc.Direction == BrowseDirection.Inverse && !reference.IsInverse)
                    continue;
                if (!browseDesc.ReferenceType.IsNull && !browseDesc.IncludeSubtypes && reference.ReferenceType != browseDesc.ReferenceType)
                    continue;
                if (!AddressSpaceTable.TryGetValue(reference.Target, out Node target))
                    continue;
                if (browseDesc.NodeClassMask != 0 && (browseDesc.NodeClassMask & (uint)target.GetNodeClass()) == 0)
                    continue;
                NodeId typeDefinition = target.References.FirstOrDefault(r => !r.IsInverse && r.ReferenceType.NumericIdentifier == UAConst.HasTypeDefinition
                                                                               && r.ReferenceType.NamespaceIndex == 0)?.Target ?? NodeId.Zero;
                results.Add(new ReferenceDescription(reference.ReferenceType, !reference.IsInverse, target.Id, target.BrowseName,
                    target.DisplayName, target.GetNodeClass(), typeDefinition));
            }
            return StatusCode.Good;
        }

        /// <summary>One attribute of a node, as Read returns it.</summary>
        protected DataValue ReadAttribute(NodeId id, NodeAttribute attribute)
        {
            if (id == null || !AddressSpaceTable.TryGetValue(id, out Node node))
                return new DataValue(null, StatusCode.BadNodeIdUnknown);
            switch (attribute)
            {
                case NodeAttribute.NodeId:
                    return new DataValue(node.Id, StatusCode.Good);
                case NodeAttribute.NodeClass:
                    return new DataValue((int)node.GetNodeClass(), StatusCode.Good);
                case NodeAttribute.BrowseName:
                    return new DataValue(node.BrowseName, StatusCode.Good);
                case NodeAttribute.DisplayName:
                    return new DataValue(node.DisplayName, StatusCode.Good);
                case NodeAttribute.Description:
                    return new DataValue(node.Description, StatusCode.Good);
            }
            if (node is NodeVariable variable)
            {
                switch (attribute)
                {
                    case NodeAttribute.Value:
                        if ((variable.AccessLevel & AccessLevel.CurrentRead) == 0)
                            return new DataValue(null, StatusCode.BadNotReadable);
                        return new DataValue(variable.Value, StatusCode.Good, DateTime.UtcNow, DateTime.UtcNow);
                    case NodeAttribute.DataType:
                        return new DataValue(variable.DataType, StatusCode.Good);
                    case NodeAttribute.ValueRank:
                        return new DataValue(variable.ValueRank, StatusCode.Good);
                    case NodeAttribute.AccessLevel:
                    case NodeAttribute.UserAccessLevel:
                        return new DataValue(variable.AccessLevel, StatusCode.Good);
                }
            }
            if (node is NodeMethod && (attribute == NodeAttribute.Executable || attribute == NodeAttribute.UserExecutable))
                return new DataValue(true, StatusCode.Good);
            return new DataValue(null, StatusCode.BadAttributeIdInvalid);
        }
    }
}
