/*
 * Checks a tag string against the tag validation rules with three fixed option flags and returns
 * whether it passes.
 */
using System;

namespace Graphics.Objects
{
    public abstract class ValidationHelper
    {
        public static bool ValidateTag(String _tag)
        {
            Editors.Controls.Validation.TagsValidationRules rule = new Editors.Controls.Validation.TagsValidationRules();
            return (rule.ValidateScript(_tag, false, true, true));
        }
    }
}
