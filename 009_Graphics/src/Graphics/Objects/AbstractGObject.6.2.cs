/*
 * Works out the value type of a tag reference and rewrites script text so that
 * parseFloat(ScriptTagValues...) calls go through tag-number helpers. GetTagType treats names
 * starting with '#' as screen tags and resolves any other name through a vector tag enumerator;
 * both paths read the parent document's screen tag dictionary when there is one.
 * ReplaceScriptFloatCalls works only on the text it is given and keeps no state between calls.
 */
using Editors;
using Editors.ConfigHosting.TagHosting;
using Editors.ConfigHosting.TagHosting.Interfaces;
using Editors.ObjectModel.ADVOPCCallbacks;
using Editors.ObjectModel.PID;
using Editors.Resources;
using Graphics.ObjectModel;
using Graphics.ObjectModel.ActionStates;
using Graphics.ObjectModel.Animations;
using Graphics.ObjectModel.Behaviors;
using Graphics.ObjectModel.Behaviors.Abstracts;
using Graphics.ObjectModel.Behaviors.Actions;
using Graphics.ObjectModel.Behaviors.Actions.Audios;
using Graphics.ObjectModel.Behaviors.Actions.Controls;
using Graphics.ObjectModel.Behaviors.Actions.DynamicData;
using Graphics.ObjectModel.Behaviors.Actions.Tools;
using Graphics.ObjectModel.Behaviors.Triggers;
using Graphics.ObjectModel.Behaviors.Triggers.Controls;
using Graphics.ObjectModel.Behaviors.Triggers.DynamicData;
using Graphics.ObjectModel.Behaviors.Triggers.MouseDeviceTags;
using Graphics.ObjectModel.Blocks;
using Graphics.ObjectModel.Blocks.SymbolFactory;
using Graphics.ObjectModel.BoolAnimations;
using Graphics.ObjectModel.Geometries;
using Graphics.ObjectModel.Layers;
using Graphics.ObjectModel.PropertyGridDynamicGridProperties;
using Graphics.ObjectModel.Simulation;
using Graphics.ORM.TagDocuments.MathLogicData;
using Graphics.ORM.TagDocuments.MathLogicData.DnamicGridData.Layers;
using Kernel.Helpers;
using Kernel.Tag;
using Kernel.Tag.Abstracts.References;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using static Graphics.ObjectModel.GeometryObject;
using Polygon = System.Windows.Shapes.Polygon;

namespace Graphics.Objects
{
    public abstract partial class AbstractGObject : AbstractPropertyContainer, IGraphicObject
    {
        /// <summary>
        /// Returns the type string of a tag reference, or an empty string when the name does not
        /// resolve to a typed tag or property.
        /// </summary>
        public string GetTagType(string tagName)
        {
            string result = "";
            if (tagName.StartsWith('#'))
            {
                string defaultValue = tagName;
                string fullName = defaultValue;
                if (!fullName.StartsWith('#'))
                    fullName = "#" + defaultValue;
                using (ScreenTagEnumerator enumerator = new ScreenTagEnumerator(fullName))
                {
                    if (enumerator.MoveNext())
                    {
                        // Without a parent document, tags are checked against an empty dictionary.
                        Dictionary<string, string> tmpScriptTags = (ParentDocument != null) ? (ParentDocument.ScreenTags.Dic) : new Dictionary<string, string>();
                        // Only the first item the enumerator yields is validated and resolved.
                        if (enumerator.Current.IsValid(tmpScriptTags))
                        {
                            if (defaultValue.StartsWith('#'))
                                defaultValue = defaultValue.Substring(1);
                            // Everything from the first terminator character onward is dropped, so
                            // the member lookup and the dot split see only the bare tag path.
                            int terminator = defaultValue.IndexOfAny(Kernel.Helpers.Constants.TagTerminators);
                            if (terminator >= 0)
                                defaultValue = defaultValue.Substring(0, terminator);
                            ITypeString tag = ScreenTagEnumerator.GetMember(defaultValue, tmpScriptTags);
                            string[] parts = defaultValue.Split(".");
                            if (tag != null && parts.Length != 0)
                            {
                                string last = parts.Last();
                                // A bare tag name, its own atomic name, or a MaxValue, MinValue or
                                // InitialValue suffix all report the tag's own type; "T.MaxValue",
                                // for example, gives T's type, not a separate property type.
                                if (parts.Length == 1 || tag.AtomicName == last || last == "MaxValue" || last == "MinValue" || last == "InitialValue")
                                    result = tag.StringType;
                                else if (TagManager.PropertiesType.ContainsKey(last))
                                    result = TagManager.PropertiesType[last];
                                else
                                    result = "";
                            }
                        }
                    }
                }
            }
            else
            {
                VectorTagEnumerator vectorTags = new VectorTagEnumerator(tagName, (ParentDocument != null) ? (ParentDocument.ScreenTags.Dic) : new Dictionary<string, string>());
                vectorTags.AllowTagInIndex = true;
                while (vectorTags.MoveNext())
                {
                    ITagItem member = vectorTags.Current;
                    // Walks down the member chain to the first item that carries a property.
                    while (member.Prop == null && member.Member != null)
                        member = member.Member;
                    // The loop runs over every enumerated item, so the type of the last resolved
                    // property wins.
                    if (member.Prop != null)
                        result = member.Prop.Type.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps each parseFloat(ScriptTagValues...) expression as
        /// ParseTagFloat(GetTagNumber(expr), n); a script without such a call comes back unchanged.
        /// </summary>
        private string ReplaceScriptFloatCalls(string script, int n)
        {

            string s = script;
            List<Tuple<int, int>> partIndex = new List<Tuple<int, int>>();
            int start = script.IndexOf("parseFloat(ScriptTagValues");
            if (start < 0)
                return script;
            int from = start;
            while (from >= 0)
            {
                // Counters track opened and closed brackets and parentheses from the call start,
                // so the span ends where the call's nesting closes.
                int brackets = 0, parens = 0, closedBrackets = 0, closedParens = 0;
                int next = -1;
                for (int i = from; i < script.Length; i++)
                {
                    char c = script[i];
                    if (c == '[')
                        brackets++;
                    else if (c == ']')
                        closedBrackets++;
                    else if (c == '(')
                        parens++;
                    else if (c == ')')
                        closedParens++;

                    // Requiring more than one opener skips the start, where both counts are zero.
                    // For parseFloat(ScriptTagValues["A"]) the openers are '(' and '[', and the
                    // counts first match at the final ')'.
                    if (brackets + parens > 1 && brackets + parens == closedBrackets + closedParens)
                    {
                        int end = i + 1;
                        int nextStart = script.IndexOf("parseFloat(ScriptTagValues", end);
                        int quote = script.IndexOf("\"", end);
                        // When another call begins before the next double quote, the counters
                        // reset and scanning goes on, so the recorded span runs from the first
                        // call through the later one.
                        if (nextStart != -1 && quote != -1 && nextStart < quote)
                        {
                            brackets = 0;
                            parens = 0;
                            closedBrackets = 0;
                            closedParens = 0;
                            continue;
                        }
                        partIndex.Add(Tuple.Create(start, end));
                        // Collection stops when no further call or no later double quote exists,
                        // which leaves any remaining calls unwrapped.
                        if (nextStart != -1 && quote != -1)
                        {
                            start = nextStart;
                            next = nextStart;
                        }
                        break;
                    }
                }
                from = next;
            }
            // Each distinct span text is replaced only once. Replace already changes every
            // occurrence, and a second pass would wrap text that is already wrapped.
            HashSet<string> wrapped = new HashSet<string>();
            foreach (Tuple<int, int> tuple in partIndex)
            {
                int x = tuple.Item1;
                int y = tuple.Item2;
                if (y > x && wrapped.Add(script.Substring(x, y - x)))
                    s = s.Replace(script.Substring(x, y - x), "ParseTagFloat(GetTagNumber(" + script.Substring(x, y - x) + "), " + n.ToString() + ") ");
            }
            return s;
        }
    }
}
