using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kernel.Tag;
using ServiceCommonTypes.DataExchange;

namespace Kernel.DataExchange
{
    /// <summary>
    /// How a tag takes part in data exchange: not at all, published to the broker, or a proxy of
    /// a remote value. A tag is never both: the remote flag wins where old settings hold both.
    /// </summary>
    public enum TagDataExchangeMode
    {
        None,
        PublishLocal,
        RemoteProxy
    }

    /// <summary>
    /// Which namespace path a suggestion is for: the published one or the remote one.
    /// </summary>
    public enum TagDataExchangeNamespaceTarget
    {
        None,
        Publish,
        Remote
    }

    /// <summary>
    /// The outcome of TagDataExchangeSettingsModel.Validate: the error of the mode's namespace
    /// path, and the path it suggests in its place.
    /// </summary>
    public class TagDataExchangeSettingsValidationResult
    {
        public bool IsValid { get; set; } = true;

        public string ErrorMessage { get; set; } = "";

        public TagDataExchangeNamespaceTarget SuggestedTarget { get; set; }

        public string SuggestedPath { get; set; } = "";

        public bool HasSuggestion
        {
            get { return SuggestedTarget != TagDataExchangeNamespaceTarget.None && SuggestedPath.Length > 0; }
        }
    }

    /// <summary>
    /// The data exchange settings of one tag as the tags editor edits them (the tag's property
    /// page and its Data Exchange dialog): the mode and the namespace paths and connection that
    /// go with it. Edits stay in the model until ApplyToTag writes them to a tag.
    /// </summary>
    public class TagDataExchangeSettingsModel : INotifyPropertyChanged, ICloneable
    {
        private TagDataExchangeMode mode;
        private string namespacePath = "";
        private string remoteNamespacePath = "";
        private string remoteConnectionName = "";
        private string validationMessage = "";
        private List<string> connectionNames = new List<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public TagDataExchangeSettingsModel(ITag tag)
        {
            Tag = tag;
            RefreshFromTag();
        }

        public ITag Tag { get; private set; }

        public TagDataExchangeMode Mode
        {
            get { return mode; }
            set { if (mode != value) { mode = value; OnPropertyChanged("Mode"); } }
        }

        public string NamespacePath
        {
            get { return namespacePath; }
            set { namespacePath = value ?? ""; OnPropertyChanged("NamespacePath"); }
        }

        public string RemoteNamespacePath
        {
            get { return remoteNamespacePath; }
            set { remoteNamespacePath = value ?? ""; OnPropertyChanged("RemoteNamespacePath"); }
        }

        public string RemoteConnectionName
        {
            get { return remoteConnectionName; }
            set { remoteConnectionName = value ?? ""; OnPropertyChanged("RemoteConnectionName"); }
        }

        public string ValidationMessage
        {
            get { return validationMessage; }
        }

        public IReadOnlyList<string> ConnectionNames
        {
            get { return connectionNames; }
        }

        /// <summary>
        /// The publish deadband applies to float tags only.
        /// </summary>
        public bool IsFloatTag
        {
            get { return Tag != null && Tag.Type == EnumTagType.Float; }
        }

        /// <summary>
        /// A remote proxy shows its fallback value when the remote value is bad.
        /// </summary>
        public bool UsesRemoteFallbackValue
        {
            get { return Mode == TagDataExchangeMode.RemoteProxy && Tag != null && Tag.RemoteQualityBehavior == RemoteQualityBehavior.UseFallbackValue; }
        }

        /// <summary>
        /// Settings saved before the modes were exclusive can mark a tag both published and remote.
        /// </summary>
        public bool HasLegacyConflict
        {
            get { return Tag != null && Tag.PublishEnabled && Tag.IsRemoteTag; }
        }

        public void SetValidationMessage(string message)
        {
            validationMessage = message ?? "";
            OnPropertyChanged("ValidationMessage");
        }

        public void SetConnectionNames(List<string> names)
        {
            connectionNames = names ?? new List<string>();
            OnPropertyChanged("ConnectionNames");
        }

        /// <summary>
        /// Reads the mode, the paths and the connection back from the tag.
        /// </summary>
        public void RefreshFromTag()
        {
            if (Tag == null)
                return;
            mode = Tag.IsRemoteTag ? TagDataExchangeMode.RemoteProxy : Tag.PublishEnabled ? TagDataExchangeMode.PublishLocal : TagDataExchangeMode.None;
            namespacePath = Tag.NamespacePath ?? "";
            remoteNamespacePath = Tag.RemoteNamespacePath ?? "";
            remoteConnectionName = Tag.RemoteConnectionName ?? "";
            OnPropertyChanged(null);
        }

        public void CopyFrom(TagDataExchangeSettingsModel other)
        {
            if (other == null)
                return;
            mode = other.mode;
            namespacePath = other.namespacePath;
            remoteNamespacePath = other.remoteNamespacePath;
            remoteConnectionName = other.remoteConnectionName;
            OnPropertyChanged(null);
        }

        public object Clone()
        {
            TagDataExchangeSettingsModel clone = new TagDataExchangeSettingsModel(Tag);
            clone.CopyFrom(this);
            clone.connectionNames = new List<string>(connectionNames);
            return clone;
        }

        /// <summary>
        /// Checks the namespace path of the mode (NamespacePathValidator); an empty or invalid one
        /// gets the tag's own name, as a path, as the suggestion.
        /// </summary>
        public TagDataExchangeSettingsValidationResult Validate()
        {
            TagDataExchangeSettingsValidationResult result = new TagDataExchangeSettingsValidationResult();
            if (Mode == TagDataExchangeMode.None)
                return result;

            bool publish = Mode == TagDataExchangeMode.PublishLocal;
            NamespacePathValidationResult path = NamespacePathValidator.Validate(publish ? NamespacePath : RemoteNamespacePath, false);
            if (path.IsValid)
                return result;

            result.IsValid = false;
            result.ErrorMessage = path.ErrorMessage;
            string suggested = NamespacePathValidator.NormalizePath(Tag == null ? "" : Tag.Name.ValueString);
            if (NamespacePathValidator.Validate(suggested, false).IsValid)
            {
                result.SuggestedTarget = publish ? TagDataExchangeNamespaceTarget.Publish : TagDataExchangeNamespaceTarget.Remote;
                result.SuggestedPath = suggested;
            }
            return result;
        }

        public bool ApplySuggestion(out string message)
        {
            TagDataExchangeSettingsValidationResult result = Validate();
            message = result.ErrorMessage;
            if (!result.HasSuggestion)
                return false;
            if (result.SuggestedTarget == TagDataExchangeNamespaceTarget.Publish)
                NamespacePath = result.SuggestedPath;
            else
                RemoteNamespacePath = result.SuggestedPath;
            message = "Namespace path set to " + result.SuggestedPath + ".";
            return true;
        }

        /// <summary>
        /// Writes the mode to the tag: the flag of the mode on and the other off, the paths
        /// normalized, the path and connection of the mode not taken cleared.
        /// </summary>
        public bool ApplyToTag(ITag tag, out string message)
        {
            message = "";
            if (tag == null)
            {
                message = "No tag.";
                return false;
            }
            TagDataExchangeSettingsValidationResult result = Validate();
            if (!result.IsValid)
            {
                message = result.ErrorMessage;
                return false;
            }
            bool publish = Mode == TagDataExchangeMode.PublishLocal;
            bool remote = Mode == TagDataExchangeMode.RemoteProxy;
            tag.PublishEnabled = publish;
            tag.NamespacePath = publish ? NamespacePathValidator.NormalizePath(NamespacePath) : "";
            tag.IsRemoteTag = remote;
            tag.RemoteNamespacePath = remote ? NamespacePathValidator.NormalizePath(RemoteNamespacePath) : "";
            tag.RemoteConnectionName = remote ? RemoteConnectionName.Trim() : "";
            return true;
        }

        public bool TryApplyToTag(out string message)
        {
            return ApplyToTag(Tag, out message);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
