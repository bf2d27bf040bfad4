/*
 * RbsSize is a property-grid container for a width and height, each held as a PropEditDouble. The
 * attributes give Width order 0 and Height order 1, so Width comes first. They also supply the
 * resource keys for display name, description and tooltip. SetNotificationChange(true) subscribes
 * to changes on both child values and reports any edit to either as a change to "Size".
 * SetNotificationChange(false) removes those subscriptions.
 */
namespace RuleBasedSystemEditor.Objects.Properties
{
    using ConfigSuite.AttributeHelper;
    using Editors;
    using Editors.PropertyObjects;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    public class RbsSize : AbstractPropertyContainer
    {
        public RbsSize()
        {
            this.Height = new PropEditDouble();
            this.Width = new PropEditDouble();
        }

        /// <summary>
        /// The arguments come in the order width, height, although the body assigns Height first.
        /// </summary>
        public RbsSize(double width, double height)
        {
            this.Height = new PropEditDouble { Value = height };
            this.Width = new PropEditDouble { Value = width };
        }

        [OrderAttribute(1)]
        [DataMember(Name = "Height")]
        [AttributeDescription("Description_Height")]
        [AttributeDisplayName("DisplayName_Height")]
        [AttributeTooltip("PropertyGrid_Info_Size_Height")]
        [AttributeCategory("Misc")]
        public PropEditDouble Height
        {
            get;
            set;
        }

        [OrderAttribute(0)]
        [DataMember(Name = "Width")]
        [AttributeDescription("Description_Width")]
        [AttributeDisplayName("DisplayName_Width")]
        [AttributeTooltip("PropertyGrid_Info_Size_Width")]
        [AttributeCategory("Misc")]
        public PropEditDouble Width
        {
            get;
            set;
        }

        #region Notifications

        /// <summary>
        /// Null children are skipped. If Height or Width is replaced after registering, the
        /// handlers stay on the old object unless this is called with false before the swap.
        /// </summary>
        public void SetNotificationChange(bool register)
        {
            if (register)
            {
                if (this.Height != null)
                {
                    this.Height.RegisterOnPropertyChanged(this.OnPropertyChanged);
                    this.Height.RegisterOnPropertyChanging(this.OnPropertyChanging);
                }

                if (this.Width != null)
                {
                    this.Width.RegisterOnPropertyChanged(this.OnPropertyChanged);
                    this.Width.RegisterOnPropertyChanging(this.OnPropertyChanging);
                }
            }
            else
            {
                if (this.Height != null)
                {
                    this.Height.UnregisterOnPropertyChanged(this.OnPropertyChanged);
                    this.Height.UnregisterOnPropertyChanging(this.OnPropertyChanging);
                }

                if (this.Width != null)
                {
                    this.Width.UnregisterOnPropertyChanged(this.OnPropertyChanged);
                    this.Width.UnregisterOnPropertyChanging(this.OnPropertyChanging);
                }
            }
        }

        /// <summary>
        /// Both children map to the single name "Size", so listeners cannot tell whether width or
        /// height changed.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetChanged("Size");
        }

        private void OnPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            this.SetChanging("Size");
        }

        #endregion
    }
}
