/*
 * Exposes an RBSDocument's rule configuration and size as property-grid items, each held in a Prop
 * wrapper seeded from doc.RulesConfig (or from defaults when there is none) and from doc.Size. The
 * constructor builds the wrappers, then hooks validators and changing/changed handlers. The size
 * wrapper is hooked in every case; the others only when a RulesConfig exists. OntPropertyChanging
 * forwards a changing notice. OntPropertyChanged writes the wrapper's new value back into
 * RulesConfig or doc.Size and then calls SetChanged. ShowPG hides Script-only rows, and getIndex
 * picks a help page from the document's type and status.
 */
using AvalonDock;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Editors;
using Editors.Controls.Validation;
using Editors.PropertyObjects;
using Kernel.Helpers;
using Microsoft.Windows.Controls.PropertyGrid;
using Microsoft.Windows.Controls.PropertyGrid.Attributes;
using RuleBasedSystemEditor.Objects;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace RuleBasedSystemEditor.Objects.Properties
{
    [AttributeDisplayName("DisplayName_RuleBasedSystem")]
    public class RbsDocProperty : GenericDocProperty, IRbsPG
    {
        /// <summary>
        /// Backs the Priority property; it is paired with RulesConfig.Priority both when seeded and
        /// when written back.
        /// </summary>
        private PropEditInt m_Order;
        private PropEdit m_Description;
        private PropEditInt m_Frequency;
        private PropEdit m_Trigger;
        private PropEdit m_DatabasePrefix;
        private PropBool m_IsEnabled;
        /// <summary>
        /// Width and height wrapper, copied to doc.Size rather than to RulesConfig, so it is used
        /// even without a rule configuration.
        /// </summary>
        private RbsSize m_Size;

        #region Constructor
        public RbsDocProperty(RBSDocument doc) : base(doc)
        {
            // IsEnabled defaults to true when there is no configuration to read from.
            if (doc != null && doc.RulesConfig != null)
            {
                m_IsEnabled = new PropBool() { Value = doc.RulesConfig.IsEnabled };
            }
            else
            {
                m_IsEnabled = new PropBool() { Value = true };
            }

            
            // Without a RulesConfig the defaults are priority 0, frequency 1000 and empty
            // description, trigger and prefix texts.
            m_Order = new PropEditInt() { Value = doc != null && doc.RulesConfig != null ? doc.RulesConfig.Priority : 0 };
            m_Description = new PropEdit()
            {
                Text = doc != null && doc.RulesConfig != null ? doc.RulesConfig.Description : "",
            };


            m_Frequency = new PropEditInt() { Value = doc != null && doc.RulesConfig != null ? doc.RulesConfig.Frequency : 1000 };
            m_Trigger = new PropEdit() { Text = doc != null && doc.RulesConfig != null ? doc.RulesConfig.Trigger : "" };
            m_DatabasePrefix = new PropEdit() { Text = doc != null && doc.RulesConfig != null ? doc.RulesConfig.DatabasePrefix : "" };


            // Validators are attached only when a configuration exists to receive the accepted
            // values.
            if (doc != null && doc.RulesConfig != null)
            {
                this.DatabasePrefix.RegisteAcceptValueEvent(Editors_DatabasePrefix_Accept);
                this.Trigger.RegisteAcceptValueEvent(Editors_Script_Valid);
            }


            // A missing doc.Size becomes -1 for both dimensions; OntPropertyChanged writes a size
            // back only when both values are non-negative, so this -1 pair is never copied into
            // doc.Size.
            m_Size = new RbsSize(doc.Size != null ? doc.Size.Value.Width : -1 , doc.Size != null ? doc.Size.Value.Height : -1);
            m_Size.SetNotificationChange(true);

            // Size handlers are registered regardless of RulesConfig because size edits go to the
            // document itself.
            m_Size.RegisterOnPropertyChanging(OntPropertyChanging);
            m_Size.RegisterOnPropertyChanged(OntPropertyChanged);

            // Without a RulesConfig these wrappers get no handlers, so edits to them raise no
            // SetChanging/SetChanged from this class.
            if (doc != null && doc.RulesConfig != null)
            {
                this.IsEnabled.RegisterOnPropertyChanged(OntPropertyChanged);
                this.Priority.RegisterOnPropertyChanged(OntPropertyChanged);
                this.Description.RegisterOnPropertyChanged(OntPropertyChanged);
                this.Frequency.RegisterOnPropertyChanged(OntPropertyChanged);
                this.DatabasePrefix.RegisterOnPropertyChanged(OntPropertyChanged);
                this.Trigger.RegisterOnPropertyChanged(OntPropertyChanged);

                this.IsEnabled.RegisterOnPropertyChanging(OntPropertyChanging);
                this.Priority.RegisterOnPropertyChanging(OntPropertyChanging);
                this.Description.RegisterOnPropertyChanging(OntPropertyChanging);
                this.Frequency.RegisterOnPropertyChanging(OntPropertyChanging);
                this.Trigger.RegisterOnPropertyChanging(OntPropertyChanging);
                this.DatabasePrefix.RegisterOnPropertyChanging(OntPropertyChanging);
            }

        }

        /// <summary>
        /// Accepts an empty or null prefix outright; otherwise it limits the length so the prefix
        /// plus the longest suffix and one extra character fit within 63. invalidMessage is left
        /// untouched.
        /// </summary>
        private bool Editors_DatabasePrefix_Accept(PropEdit sender, string value, ref string invalidMessage)
        {
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }
            // Longest of the three names is "GoalHistory" (11), plus 1 gives 12, so prefixes up to
            // 51 characters pass and 52 are rejected.
            var maxlength = Math.Max(Math.Max("Goals".Length, "GoalHistory".Length), "GoalPath".Length) + 1;
            if(value.Length > 63 - maxlength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ValScript runs only when the proposed text differs from the current one; its result is
        /// not used and the method returns true in every case.
        /// </summary>
        private bool Editors_Script_Valid(PropEdit sender, string value, ref string invalidMessage)
        {
            if(sender.Text != value)
            {
                TagsValidationRules.ValScript(value, true, true, true);
            }
            return true;
        }

        #endregion

        //Public Methods
        #region Public Methods
        public override string getIndex()
        {
            // Type checks run before the Status check, so a document with Type Rules gets the
            // rule-set page even when its status is Script. The cast throws if Document is not an
            // RBSDocument.
            if (((RBSDocument)this.Document).Type == RuleBasedSystemLib.RbsType.Rules)
                return "RuleBasedSystem_RuleSet_Configuration.html";
            if (((RBSDocument)this.Document).Type == RuleBasedSystemLib.RbsType.Facts)
                return "RuleBasedSystem_Facts_Configuration.html";
            if (((RBSDocument)this.Document).Type == RuleBasedSystemLib.RbsType.Assertions)
                return "RuleBasedSystem_Assertions_Configuration.html";
            // Reached only for types other than Rules, Facts and Assertions; a Script status picks
            // the flowchart page, anything else the generic page.
            if (((RBSDocument)this.Document).Status == RuleBasedSystemLib.RbsStatus.Script)
                return "RuleBasedSystem_Flowchart_Configuration.html";

            return "RuleBasedSystem.html";
        }
        #endregion


        //Public Properties
        #region Public Properies
        [AttributeHelper.OrderCategory(2)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Rbs_IsEnabled")]
        [AttributeHelper.AttributeDescription("Description_Rbs_IsEnabled")]
        [AttributeHelper.AttributeDisplayName("DisplayName_IsEnabled")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        public PropBool IsEnabled
        {
            get
            {
                return m_IsEnabled;
            }
            // Replacing the wrapper reports the change by name; the handlers registered in the
            // constructor stay attached to the previous instance.
            set
            {
                m_IsEnabled = value;
                this.SetChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// OrderCategory values place IsEnabled (2), Size (3), the four entries marked 4, then
        /// Priority (5) within the Configuration category.
        /// </summary>
        [AttributeHelper.OrderCategory(5)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Rbs_Priority")]
        [AttributeHelper.AttributeDescription("Description_Rbs_Priority")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Rbs_Priority")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        public PropEditInt Priority
        {
            get
            {
                return m_Order;
            }
            set
            {
                m_Order = value;
                this.SetChanged(nameof(Priority));
            }
        }

        [AttributeHelper.OrderCategory(4)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Rbs_Description")]
        [AttributeHelper.AttributeDescription("Description_Rbs_Description")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Description")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        public PropEdit Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
                this.SetChanged(nameof(Description));
            }
        }


        [AttributeHelper.OrderCategory(4)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Rbs_Frequency")]
        [AttributeHelper.AttributeDescription("Description_Rbs_Frequency")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Frequency")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        public PropEditInt Frequency
        {
            get
            {
                return m_Frequency;
            }
            set
            {
                m_Frequency = value;
                this.SetChanged(nameof(Frequency));
            }
        }

        [AttributeHelper.OrderCategory(4)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Rbs_Trigger")]
        [AttributeHelper.AttributeDescription("Description_Rbs_Trigger")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Rbs_Trigger")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        public PropEdit Trigger
        {
            get
            {
                return m_Trigger;
            }
            set
            {
                m_Trigger = value;
                this.SetChanged(nameof(Trigger));
            }
        }

        /// <summary>
        /// Accepted values pass Editors_DatabasePrefix_Accept first, when a RulesConfig exists.
        /// </summary>
        [AttributeHelper.OrderCategory(4)]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Config_Rbs_DatabasePrefix")]
        [AttributeHelper.AttributeDescription("Description_Rbs_DatabasePrefix")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Rbs_DatabasePrefix")]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        public PropEdit DatabasePrefix
        {
            get
            {
                return m_DatabasePrefix;
            }
            set
            {
                m_DatabasePrefix = value;
                this.SetChanged(nameof(DatabasePrefix));
            }
        }

        /// <summary>
        /// Shown as an expandable child object whose own width and height rows are not split into
        /// categories.
        /// </summary>
        [AttributeHelper.OrderCategory(3)]
        [AttributeHelper.OrderAttribute(2)]
        [ExpandableObject]
        [AttributeHelper.IsChildCategorized(false)]
        [AttributeHelper.AttributeCategory("Category_Configuration")]
        [AttributeHelper.AttributeTooltip("PropertyGrid_Info_Size")]
        [AttributeHelper.AttributeDescription("Description_SizeValue")]
        [AttributeHelper.AttributeDisplayName("DisplayName_Size")]
        public RbsSize Size
        {
            get
            {
                return m_Size;
            }
            set
            {
                m_Size = value;
                this.SetChanged(nameof(Size));
            }
        }
        #endregion



        /// <summary>
        /// Decides row visibility by comparing the display name with localized StringTable entries.
        /// With no RBSDocument or no RulesConfig every row is hidden. Trigger, database prefix and
        /// frequency rows show only for Script status; all other rows show.
        /// </summary>
        public bool ShowPG(string displayName)
        {
            var rbsDoc = m_doc as RBSDocument;
            if (rbsDoc == null || rbsDoc.RulesConfig == null)
                return false;

            if (displayName == StringTable.DisplayName_Rbs_Trigger)
                return rbsDoc.Status == RuleBasedSystemLib.RbsStatus.Script;

            if (displayName == StringTable.DisplayName_Rbs_DatabasePrefix)
                return rbsDoc.Status == RuleBasedSystemLib.RbsStatus.Script;

            if (displayName == StringTable.DisplayName_Frequency)
                return rbsDoc.Status == RuleBasedSystemLib.RbsStatus.Script;

            return true;
        }

        //Private Methods
        #region Private Methods
        private void OntPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // Maps the sending wrapper to a changing notice. Description, frequency, trigger and
            // prefix are announced under "Rule…" names, while OntPropertyChanged reports them
            // under their property names.
            if(sender == m_IsEnabled)
            {
                this.SetChanging(nameof(IsEnabled));
            }
            else if(sender == m_Order)
            {
                this.SetChanging(nameof(Priority));
            }
            else if(sender == m_Description)
            {
                this.SetChanging("RuleDescription");
            }
            else if(sender == m_Frequency)
            {
                this.SetChanging("RuleFrequency");
            }
            else if(sender == m_Trigger)
            {
                this.SetChanging("RuleTrigger");
            }
            else if(sender == m_DatabasePrefix)
            {
                this.SetChanging("RuleDatabasePrefix");
            }
            else if (sender == m_Size)
            {
                this.SetChanging(nameof(Size));
            }
            
        }

        /// <summary>
        /// Notifications named "IsCommonPropertyEqual" are ignored before any sender is examined.
        /// </summary>
        private void OntPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCommonPropertyEqual")
                return;
            // Write-back happens only when the owning document is an RBSDocument; for any other
            // document the event is dropped with no SetChanged.
            RBSDocument rDoc = m_doc as RBSDocument;
            if (rDoc != null)
            {
                if (sender == m_IsEnabled)
                {
                    // Each branch guards RulesConfig again because size handlers are registered
                    // even when there is no configuration.
                    if(rDoc.RulesConfig != null)
                        rDoc.RulesConfig.IsEnabled = m_IsEnabled.Value;
                    this.SetChanged(nameof(IsEnabled));
                    return;
                }
                else if (sender == m_Order)
                {
                    if(rDoc.RulesConfig != null)
                        rDoc.RulesConfig.Priority = m_Order.Value;
                    this.SetChanged(nameof(Priority));
                    return;
                }
                else if(sender == m_Description)
                {
                    if (rDoc.RulesConfig != null)
                        rDoc.RulesConfig.Description = m_Description.Text;
                    this.SetChanged(nameof(Description));
                    return;
                }
                else if (sender == m_Frequency)
                {
                    if (rDoc.RulesConfig != null)
                        rDoc.RulesConfig.Frequency = m_Frequency.Value;
                    this.SetChanged(nameof(Frequency));
                    return;
                }
                else if (sender == m_Trigger)
                {
                    if (rDoc.RulesConfig != null)
                        rDoc.RulesConfig.Trigger = m_Trigger.Text;
                    this.SetChanged(nameof(Trigger));
                    return;
                }
                else if (sender == m_DatabasePrefix)
                {
                    if (rDoc.RulesConfig != null)
                        rDoc.RulesConfig.DatabasePrefix = m_DatabasePrefix.Text;
                    this.SetChanged(nameof(DatabasePrefix));
                    return;
                }
                else if(sender == m_Size)
                {
                    // Width and Height hold nullable values; a cleared field gives null.
                    var width = m_Size.Width.Value;
                    var height = m_Size.Height.Value;
                    // Example: width 200 and height -1 leaves doc.Size unchanged, but
                    // SetChanged(Size) is still raised below.
                    if (width.HasValue && height.HasValue && width.Value >= 0 && height.Value >= 0)
                    {
                        // Builds a System.Windows.Size, which takes doubles; the non-negative
                        // check keeps the values in the range that type allows.
                        rDoc.Size = new Size(width.Value, height.Value);
                    }
                    this.SetChanged(nameof(Size));
                    return;
                }
            }
        }
        #endregion
    }
}
