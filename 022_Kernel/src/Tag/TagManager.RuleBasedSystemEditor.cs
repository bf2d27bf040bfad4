using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Kernel.Tag
{
    public partial class TagManager
    {
        private static readonly Regex RbsFactReference = new Regex(@"#([A-Za-z_][A-Za-z0-9_]*)((?:\.[A-Za-z_][A-Za-z0-9_]*)*)");

        /// <summary>
        /// A rule's text (an action's event message, e-mail subject and body, a query; 045) with
        /// each fact reference ("#Fact", "#Fact.Member.Member") replaced by the value it names in
        /// the facts the rule fired with: one fact object or a list of them, each an object of the
        /// class the rule set's code generates for the fact, named after it. "#Fact" alone gives the
        /// fact's own text. A reference that names no fact or member stays as it is.
        /// </summary>
        public static string ThreatRbsFact(object facts, string text)
        {
            if (string.IsNullOrEmpty(text) || facts == null || !text.Contains('#'))
                return text;

            IEnumerable<object> list = facts is IEnumerable<object> many ? many : new[] { facts };
            return RbsFactReference.Replace(text, match =>
            {
                object value = list.FirstOrDefault(fact => fact != null && fact.GetType().Name == match.Groups[1].Value);
                if (value == null)
                    return match.Value;

                foreach (string member in match.Groups[2].Value.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var property = value?.GetType().GetProperty(member);
                    if (property == null)
                        return match.Value;
                    value = property.GetValue(value);
                }
                return value?.ToString() ?? "";
            });
        }
    }
}
