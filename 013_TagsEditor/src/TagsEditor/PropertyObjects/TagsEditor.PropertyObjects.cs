/*
 * Validation callbacks for tag property editors. Each one receives the editor and a candidate
 * value, writes a message into the ref error (empty on success) and returns whether the value is
 * accepted. Blank connection paths always pass; the remote connection name is required only while
 * the tag is marked remote.
 */
using ConfigSuite.ProjectSettings.Classes;
using Editors.PropertyObjects;
using Kernel.DataExchange;
using ServiceCommonTypes.DataExchange;

namespace TagsEditor.PropertyObjects
{
    public partial class TPropertyTag : TProperty, ITagsSettings
    {
        private bool ValidateConnectionPath(PropEdit property, string value, ref string error)
        {
            error = "";
            if (string.IsNullOrWhiteSpace(value))
            {
                return true;
            }

            // Blank input has already passed above, so only non-blank paths reach the namespace
            // path validator, and its error message is passed through unchanged.
            var validationResult = ServiceCommonTypes.DataExchange.NamespacePathValidator.Validate(value, false);
            if (validationResult.IsValid)
            {
                return true;
            }

            error = validationResult.ErrorMessage;
            return false;
        }

        private bool ValidateRemoteConnectionRequired(PropEdit property, string value, ref string error)
        {
            // While the tag is not remote, any value is accepted, even a blank one.
            if (!m_bIsRemoteTag.Value)
            {
                error = "";
                return true;
            }

            if (string.IsNullOrWhiteSpace(value))
            {
                error = "RemoteConnectionName cannot be empty when the tag is configured as remote.";
                return false;
            }

            error = "";
            return true;
        }

        private bool ValidateTimeoutMs(ValidatedPropEditInt property, int value, ref string error)
        {
            if (value <= 0)
            {
                // One validator serves two integer editors, and the message is picked by reference
                // identity. For example, 0 entered in m_iPublishIntervalMs reports the
                // PublishIntervalMs message, while any other editor gets the RemoteTimeoutMs text.
                error = ReferenceEquals(property, m_iPublishIntervalMs)
                    ? "PublishIntervalMs must be greater than 0."
                    : "RemoteTimeoutMs must be greater than 0.";
                return false;
            }

            error = "";
            return true;
        }

        private bool ValidatePublishDeadband(ValidatedPropEditDouble property, double? value, ref string error)
        {
            // A null value means no deadband is set and is accepted, as is 0. A value of -0.5 is
            // rejected.
            if (value == null || value.Value >= 0)
            {
                error = "";
                return true;
            }

            error = "PublishDeadband must be greater than or equal to 0.";
            return false;
        }
    }
}
