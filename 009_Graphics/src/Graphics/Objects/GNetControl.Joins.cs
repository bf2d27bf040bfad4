using System.Collections.Generic;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using Graphics.Objects.Properties;
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace Graphics.Objects
{
    /// <summary>
    /// What GNetControl's pieces name and no piece declares: the second version's names of its fields
    /// (refs over the fields GNetControl.cs declares; the saved screen holds the configuration under one
    /// data member name), and the helpers of its background polling loops (RunBackgroundLoop,
    /// WaitForConfiguration): each 100 ms, on the control's thread, a property of the control bound to a
    /// tag that the user changed on the control is written to its tag (the tag's changes come the other
    /// way through ProcessEvent). The loop ends when there is no control left to poll.
    /// </summary>
    public partial class GNetControl
    {
        private ref GControlGAC ControlContent => ref content;
        private ref string ControlAssemblyName2 => ref controlAssemblyName;

        private sealed class ControlPropertyPoller
        {
            public GNetControl Owner;
            public bool Changed;

            public void InitializePolling()
            {
                Changed = Owner.PollControlProperties();
            }
        }

        private sealed class ConfigurationWaiter
        {
            public GNetControl Owner;
            public bool Completed;

            public void PollPropertyValues()
            {
                Completed = Owner.PollControlProperties();
            }
        }

        /// <summary>
        /// Writes to their tags the bound properties whose value changed on the control since the last
        /// poll (the first poll only records the values). True when there is no control to poll.
        /// </summary>
        private bool PollControlProperties()
        {
            object target = Config != null && Config.IsWPF ? controlInstance : (_component as NetControlWrapper)?.FormsControl ?? controlInstance;
            if (target == null || Config == null)
                return true;

            foreach (PropertiesConfiguration property in Config.ControlProperties)
            {
                if (property == null || property.IsConstant || string.IsNullOrEmpty(property.PropertyTag)
                    || property.PropertyInfo == null || !property.PropertyInfo.CanRead)
                    continue;

                object value;
                try
                {
                    value = property.PropertyInfo.GetValue(target);
                }
                catch (System.Exception)
                {
                    continue;
                }

                bool known = propertyValues.TryGetValue(property.PropertyName, out object last);
                if (known && Equals(last, value))
                    continue;
                propertyValues[property.PropertyName] = value;
                if (!known)
                    continue;

                string tagName = TagKey.FormatTagName(property.PropertyTag.TrimStart('@'));
                ITagProperty tag = ViewerTagManager.GetTagProperty(tagName, 0, false);
                if (tag != null && !Equals(tag.Value, value))
                    tag.Value = value;
            }
            return false;
        }
    }
}
