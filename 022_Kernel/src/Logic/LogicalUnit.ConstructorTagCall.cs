/*
 * Builds a logical unit's identity and tag lists, and renders a tag reference as a C# expression
 * string, cast by the tag's index count.
 */
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Text;

namespace Kernel.Logic
{

    public partial class LogicalUnit : ILogicalUnit, IDisposable
    {
        public LogicalUnit(string serviceName, bool isGuid = true)
        {
            // A fresh Guid with dashes turned into underscores gives a unique Id; otherwise the
            // service name doubles as Id.
            if (isGuid)
            {
                Guid uid = System.Guid.NewGuid();
                Id = uid.ToString().Replace("-", "_").TrimStart('{').TrimEnd('}');
                FunctionName = serviceName;
            }
            else
            {
                Id = serviceName;
                // Writes the backing field directly, unlike the Guid branch, which goes through
                // the FunctionName property.
                _functionName = serviceName;
            }

            _eventTags = new List<string>();
            _screenTags = new List<string>();
            _screenTagsPropCall = new List<string>();
        }

        protected virtual void GetTagCall(ITagItem tagStr, StringBuilder sb)
        {
            // Only an empty builder gets the folder lookup, with Parent's backslashes turned into
            // forward slashes; existing text is kept as the receiver.
            if (sb.Length == 0)
                sb.Append(string.Format("TagManager.GetFolder(\"{0}\")", tagStr.Parent.Replace('\\', '/'), tagStr.MainTag));
            if (tagStr.Member == null)
            {
                string strType = "((ITag";
                // Index counts above three add no cast prefix.
                switch (tagStr.Indexes.Length)
                {
                    case (0):
                        {
                            sb.Insert(0, $"{strType})(");
                            break;
                        }
                    case (1):
                        {
                            sb.Insert(0, $"{strType})((Vector1Dim)(");
                            break;
                        }
                    case (2):
                        {
                            sb.Insert(0, $"{strType})((Vector2Dim)(");
                            break;
                        }
                    case (3):
                        {
                            sb.Insert(0, $"{strType})((Vector3Dim)(");
                            break;
                        }
                }
            }
            // For Parent "A\B", MainTag "T", one index, TagIndex 2 and version 5, the builder ends
            // as ((ITag)((Vector1Dim)(TagManager.GetFolder("A/B").Get("T",2,5))).
            sb.Append($".Get(\"{tagStr.MainTag}\",{tagStr.TagIndex},{tagStr.DictionaryVersion})))");
        }

    }
}
