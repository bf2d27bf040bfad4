// The program's OPC UA server application, written from SVOpcUAServer's calls: the LibUA Application its Master
// serves. Below Objects it holds a folder a tag document (TagManager) and a variable a tag (node id
// ns=2;s=<document>/<tag>), readable and writable as the tag's OPC access says (0 read, 1 write, 2 read and write,
// 3 none: not served, AppPlugin's rule). PlayRow, called every second, adds the tags created since and copies the
// tags' values into their variables; a value a client writes goes to its tag. Sessions open as the project's OPC UA
// settings allow: anonymous (OpcUaAnonymous), user name and password (OpcUaUsernamePassword, a project user's login).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using Kernel.Security;
using Kernel.Tag;
using LibUA.Core;
using LibUA.Server;

namespace QuaveTo
{
    public class SVServerUa : Application
    {
        private const ushort TagsNamespace = 2;
        private const int OpcAccessWrite = 1;
        private const int OpcAccessReadWrite = 2;
        private const int OpcAccessNone = 3;

        private readonly Dictionary<NodeId, ITag> tags = new Dictionary<NodeId, ITag>();

        public SVServerUa()
        {
            PlayRow();
        }

        /// <summary>Adds the documents and tags not served yet and refreshes the values of those served.</summary>
        public void PlayRow()
        {
            lock (tags)
            {
                Node objects = AddressSpaceTable[new NodeId(UAConst.ObjectsFolder)];
                foreach (TagManager manager in TagManager.Managers.Values.ToList())
                    AddFolder(objects, manager, manager.Name);
                foreach (KeyValuePair<NodeId, ITag> pair in tags)
                    ((NodeVariable)AddressSpaceTable[pair.Key]).Value = ValueOf(pair.Value);
            }
        }

        private void AddFolder(Node parent, TagManager manager, string path)
        {
            NodeId id = new NodeId(TagsNamespace, path);
            if (!AddressSpaceTable.TryGetValue(id, out Node folder))
            {
                folder = new NodeObject(id, new QualifiedName(TagsNamespace, manager.Name), new LocalizedText(manager.Name));
                AddChild(parent, folder, UAConst.Organizes);
            }
            foreach (object child in manager.Tags.ToList())
            {
                if (child is TagManager nested)
                    AddFolder(folder, nested, path + "/" + nested.Name);
                else if (child is ITag tag)
                    AddVariable(folder, tag, path + "/" + tag.AtomicName);
            }
        }

        private void AddVariable(Node folder, ITag tag, string path)
        {
            NodeId id = new NodeId(TagsNamespace, path);
            if (tags.ContainsKey(id))
                return;
            int opcAccess = tag.OPCAccess.ValueInt;
            if (opcAccess == OpcAccessNone)
                return;
            byte access = opcAccess == OpcAccessWrite ? AccessLevel.CurrentWrite
                : opcAccess == OpcAccessReadWrite ? (byte)(AccessLevel.CurrentRead | AccessLevel.CurrentWrite) : AccessLevel.CurrentRead;
            NodeVariable variable = new NodeVariable(id, new QualifiedName(TagsNamespace, tag.AtomicName), new LocalizedText(tag.AtomicName),
                new LocalizedText(tag.Description.ValueString), new NodeId(DataTypeOf(tag.Type)), access);
            AddChild(folder, variable, UAConst.HasComponent);
            tags[id] = tag;
        }

        /// <summary>The OPC UA built-in type of a tag type.</summary>
        private static uint DataTypeOf(EnumTagType type)
        {
            switch (type)
            {
                case EnumTagType.Boolean: return 1;
                case EnumTagType.Integer: return 6;
                case EnumTagType.Float: return 11;
                case EnumTagType.DateTime: return 13;
                default: return 12;
            }
        }

        private static object ValueOf(ITag tag)
        {
            switch (tag.Type)
            {
                case EnumTagType.Boolean: return tag.Value.ValueBool;
                case EnumTagType.Integer: return tag.Value.ValueInt;
                case EnumTagType.Float: return tag.Value.ValueReal;
                case EnumTagType.DateTime: return tag.Value.ValueDateTime;
                default: return tag.Value.ValueString;
            }
        }

        public override uint[] HandleWriteRequest(object session, WriteValue[] writeValues)
        {
            uint[] results = base.HandleWriteRequest(session, writeValues);
            for (int i = 0; i < writeValues.Length; i++)
            {
                ITag tag;
                lock (tags)
                    tags.TryGetValue(writeValues[i].NodeId, out tag);
                if (results[i] == (uint)StatusCode.Good && tag != null)
                    tag.Value.Value = writeValues[i].Value?.Value;
            }
            return results;
        }

        public override StatusCode HandleBrowseRequest(object session, BrowseDescription browseDesc, List<ReferenceDescription> results)
        {
            lock (tags)
                return base.HandleBrowseRequest(session, browseDesc, results);
        }

        public override bool SessionValidateClientUser(object session, object userIdentityToken)
        {
            if (userIdentityToken is AnonymousIdentityToken)
                return ProjectSettingsHandler.OpcUaAnonymous;
            if (userIdentityToken is UserIdentityToken user && ProjectSettingsHandler.OpcUaUsernamePassword)
                return SecurityHandler.Login(user.Username, Encoding.UTF8.GetString(user.PasswordHash ?? new byte[0]), null, null, false) == LoginError.SUCCESS;
            return false;
        }
    }
}
