/*
 * Checks a remote write against a list of ACL rules for one connection and one namespace path.
 * EvaluateWrite normalizes the path once and filters the rules through MatchesConnection and
 * MatchesNamespace. It then looks first for a deny and then for any allow, and Describe names the
 * deciding rule in the result message. Nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// Decides whether a remote write is allowed. Only enabled rules whose connection and namespace
    /// pattern both match take part: a matching deny rule always wins, otherwise a matching allow
    /// rule allows, and a write that no rule matches is denied.
    /// </summary>
    public static class DataExchangeAclEvaluator
    {
        public static DataExchangeAclEvaluationResult EvaluateWrite(IEnumerable<DataExchangeWriteAclRule> rules, string connectionName, string namespacePath)
        {
            string path = NamespacePathValidator.NormalizePath(namespacePath);
            // A null rule list and null entries are skipped, so an empty list denies every write.
            List<DataExchangeWriteAclRule> matches = (rules ?? Enumerable.Empty<DataExchangeWriteAclRule>())
                .Where(rule => rule != null && rule.Enabled && MatchesConnection(rule.ConnectionName, connectionName) && MatchesNamespace(rule.NamespacePattern, path))
                .ToList();

            // Rule order only decides which matching rule the message names, never the outcome.
            DataExchangeWriteAclRule deny = matches.FirstOrDefault(rule => !rule.AllowWrite);
            if (deny != null)
            {
                return new DataExchangeAclEvaluationResult { Allowed = false, Message = "Write to '" + path + "' denied by rule " + Describe(deny) + "." };
            }

            DataExchangeWriteAclRule allow = matches.FirstOrDefault();
            if (allow != null)
            {
                return new DataExchangeAclEvaluationResult { Allowed = true, Message = "Write to '" + path + "' allowed by rule " + Describe(allow) + "." };
            }

            return new DataExchangeAclEvaluationResult { Allowed = false, Message = "No enabled write rule matches connection '" + (connectionName ?? "") + "' and namespace '" + path + "'." };
        }

        private static bool MatchesConnection(string ruleConnection, string connectionName)
        {
            // Example: a rule naming " PLC1 " matches the connection "plc1". An empty or "*" rule
            // matches every connection, including a null one.
            string pattern = (ruleConnection ?? "").Trim();
            return pattern.Length == 0 || pattern == "*" || string.Equals(pattern, (connectionName ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static bool MatchesNamespace(string namespacePattern, string path)
        {
            // Backslashes become slashes, so either separator works in a pattern.
            string pattern = (namespacePattern ?? "").Trim().Replace('\\', '/');
            if (pattern.Length == 0 || pattern == "*")
            {
                return true;
            }

            if (pattern.EndsWith("/*", StringComparison.Ordinal))
            {
                string prefix = NamespacePathValidator.NormalizePath(pattern.Substring(0, pattern.Length - 2));
                // A prefix that still contains '*' falls through to the regex below.
                if (prefix.IndexOf('*') < 0)
                {
                    return string.Equals(path, prefix, StringComparison.OrdinalIgnoreCase)
                        || path.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase);
                }
            }

            string regex = "^" + Regex.Escape(NamespacePathValidator.NormalizePath(pattern)).Replace("\\*", ".*") + "$";
            return Regex.IsMatch(path, regex, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        private static string Describe(DataExchangeWriteAclRule rule)
        {
            // A null connection or pattern shows as '*', the wildcard it behaves like.
            string text = "'" + (rule.ConnectionName ?? "*") + "' / '" + (rule.NamespacePattern ?? "*") + "'";
            return string.IsNullOrWhiteSpace(rule.Description) ? text : text + " (" + rule.Description + ")";
        }
    }
}
