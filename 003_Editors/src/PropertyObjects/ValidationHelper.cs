/*
 * Checks a tag string by calling TagsValidationRules.ValidateScript with fixed flags and returning
 * its result.
 */
namespace Editors.PropertyObjects
{
    public abstract class ValidationHelper
    {
        public static bool ValidateTag(string _tag)
        {
            Controls.Validation.TagsValidationRules validationTag = new Controls.Validation.TagsValidationRules();
            return validationTag.ValidateScript(_tag,false,true, false);
        }
    }
}
