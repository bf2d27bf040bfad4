/*
 * Checks a tag string against the TagsValidationRules script rules and returns the result as a
 * bool.
 */
using Editors.Controls.Validation;

namespace Graphics.Objects
{
    public abstract class ValidationHelper
    {
        public static bool ValidateTag(string _tag)
        {
            return new TagsValidationRules().ValidateScript(_tag, false, true, true);
        }
    }
}
