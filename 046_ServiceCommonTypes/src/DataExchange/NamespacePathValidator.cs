using System;
using System.Linq;

namespace ServiceCommonTypes.DataExchange
{
    /// <summary>
    /// Namespace paths name a value in the broker's namespace: segments separated by "/", such as
    /// "Plant/Line1/Motor/Speed". Both sides of an exchange compare paths in normalized form,
    /// ignoring case.
    /// </summary>
    public static class NamespacePathValidator
    {
        // MQTT topic wildcards and the ACL pattern wildcard cannot stand in a path.
        private static readonly char[] InvalidCharacters = { '+', '#', '*' };

        /// <summary>
        /// Null becomes "". "\" counts as "/", segments are trimmed and empty ones dropped, so
        /// " /Plant\\Line1//Motor/ " gives "Plant/Line1/Motor".
        /// </summary>
        public static string NormalizePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return "";
            }

            return string.Join("/", path.Replace('\\', '/')
                .Split('/')
                .Select(segment => segment.Trim())
                .Where(segment => segment.Length > 0));
        }

        /// <summary>
        /// Normalizes the path and checks it. A blank path is valid only with allowEmpty; a segment
        /// may not be "." or "..", nor hold a wildcard or a control character.
        /// </summary>
        public static NamespacePathValidationResult Validate(string path, bool allowEmpty)
        {
            string normalizedPath = NormalizePath(path);
            if (normalizedPath.Length == 0)
            {
                return allowEmpty
                    ? Valid(normalizedPath)
                    : Invalid(normalizedPath, "Namespace path cannot be empty.");
            }

            foreach (string segment in normalizedPath.Split('/'))
            {
                if (segment == "." || segment == "..")
                {
                    return Invalid(normalizedPath, "Namespace path segment '" + segment + "' is not allowed.");
                }

                int index = segment.IndexOfAny(InvalidCharacters);
                if (index >= 0)
                {
                    return Invalid(normalizedPath, "Namespace path segment '" + segment + "' contains the invalid character '" + segment[index] + "'.");
                }

                if (segment.Any(char.IsControl))
                {
                    return Invalid(normalizedPath, "Namespace path segment '" + segment + "' contains a control character.");
                }
            }

            return Valid(normalizedPath);
        }

        private static NamespacePathValidationResult Valid(string normalizedPath)
        {
            return new NamespacePathValidationResult { IsValid = true, NormalizedPath = normalizedPath, ErrorMessage = "" };
        }

        private static NamespacePathValidationResult Invalid(string normalizedPath, string errorMessage)
        {
            return new NamespacePathValidationResult { IsValid = false, NormalizedPath = normalizedPath, ErrorMessage = errorMessage };
        }
    }
}
