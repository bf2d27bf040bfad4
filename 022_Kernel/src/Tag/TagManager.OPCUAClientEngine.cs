using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Kernel.Engine;

namespace Kernel.Tag
{
    /// <summary>
    /// The tags of one engine by its listener rule, and the handlers the engines (042 OPC UA client,
    /// 061 VXL, 040 OPC HDA) register for the tags added to or removed from their rule at run time
    /// (kept here; the runtime's manager adds no tags after it is loaded, so none is raised yet).
    /// </summary>
    public partial class TagManager
    {
        private static readonly Dictionary<IListenerRule, NotifyCollectionChangedEventHandler> ruleHandlers =
            new Dictionary<IListenerRule, NotifyCollectionChangedEventHandler>();

        /// <summary>
        /// The engine's tags: those with a server that its rule accepts (all of them without a rule).
        /// </summary>
        public static IList<ITypeString> RetrieveEngineTags(IListenerRule rule)
        {
            IList<ITypeString> tags = RetrieveEngineTags(rule?.Name);
            if (rule == null)
                return tags;
            return tags.Where(t => t is ITag tag ? rule.IsValid(tag) : !(t is DynamicVector vector) || rule.IsValid(vector)).ToList();
        }

        public static void RegisterCollectionChanged(IListenerRule rule, NotifyCollectionChangedEventHandler handler)
        {
            lock (ruleHandlers)
            {
                ruleHandlers.TryGetValue(rule ?? AllTagsRule, out NotifyCollectionChangedEventHandler handlers);
                ruleHandlers[rule ?? AllTagsRule] = handlers + handler;
            }
        }

        public static void UnregisterCollectionChanged(IListenerRule rule, NotifyCollectionChangedEventHandler handler)
        {
            lock (ruleHandlers)
            {
                if (ruleHandlers.TryGetValue(rule ?? AllTagsRule, out NotifyCollectionChangedEventHandler handlers))
                    ruleHandlers[rule ?? AllTagsRule] = handlers - handler;
            }
        }

        private static readonly IListenerRule AllTagsRule = new AbstractListenerRule("", "");

        /// <summary>
        /// The element tags of the dynamic vector a tag names (its name without an index), grown to
        /// size elements; null when it names none.
        /// </summary>
        public static List<ITag> GetVectorTags(ITag tag, int size)
        {
            string name = tag?.AtomicName;
            if (string.IsNullOrEmpty(name))
                return null;
            int bracket = name.IndexOf('[');
            DynamicVector vector = GetDynamicVector(bracket >= 0 ? name.Substring(0, bracket) : name);
            if (vector == null)
                return null;
            while (vector.Count < size)
                vector.Add();
            return vector.GetTags().OfType<ITag>().ToList();
        }
    }
}
