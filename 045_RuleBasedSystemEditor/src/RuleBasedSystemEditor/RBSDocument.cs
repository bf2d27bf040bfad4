/*
 * Holds the serialized state of one rule-based-system document: a numeric type, a status,
 * advanced-rule-set settings, an optional size and four configuration objects, one for each
 * document type. Changing Type replaces the configuration object that belongs to the new type with
 * a fresh one. Changing Status coerces the value according to Type, copies higher values into the
 * rules configuration, and then raises a static event carrying the document path. Both of those
 * setters call SetChanged only when the stored value actually differs.
 */
using System;
using System.Collections.Generic;
using Editors;
using System.Runtime.Serialization;
using RuleBasedSystemEditor.Properties;
using System.Windows;
using RuleBasedSystemEditor.Objects;
using Kernel.Collections;

namespace RuleBasedSystemEditor
{
    [DataContract(Name = "RBSDocument", Namespace = "RuleBasedSystemEditor")]
    public partial class RBSDocument : AbstractDocument, Kernel.Tag.IReferencedObject
    {
        /// <summary>
        /// DataContractSerializer matches these fields by their Name values, so renaming a Name
        /// stops previously saved data from loading into that field.
        /// </summary>
        [DataMember(Name = "Type")]                            // 결과 파일 구조신 타입         0 : Rule Set     1 : Rule     2 : FACT   3 : Assertions
        private int documentType = 0;
        [DataMember(Name = "Status")]                        // 룰 세트의 상태를 가리킨다.
        private int documentStatus = (int)RuleStatus.Normal;        // 기본값을 가진다.
        [DataMember(Name = "RuleSetsConfig")]
        private RuleSetsConfig ruleSetsConfig = new RuleSetsConfig();
        [DataMember(Name = "FactsConfig")]
        private FactsConfig factsConfig = new FactsConfig();
        [DataMember(Name = "RulesConfig")]
        private RulesConfig rulesConfig = new RulesConfig();
        [DataMember(Name = "AssertionsConfig")]
        private AssertionsConfig assertionsConfig = new AssertionsConfig();

        [DataMember(Name = "IsAdvancedRuleSet")]
        private bool isAdvancedRuleSet = false;
        [DataMember(Name = "RuleSetDataType")]
        private int ruleSetDataType = (int)RBSDocumentAdvancedType.FlatRuleSet;
        [DataMember(Name = "Size")]
        private Size? documentSize;
        /// <summary>
        /// Fields without DataMember are not written out with the document.
        /// </summary>
        private bool isInitialized = false;
        private bool isReplacing = false;
        private bool needReloadView = false;

        private List<IDiagramItem> _clipItems = new List<IDiagramItem>();
        private Dictionary<Guid, PHIObservableCollection<SvConnectorInfo>> connectorsById = new Dictionary<Guid, PHIObservableCollection<SvConnectorInfo>>();
        private Dictionary<int, List<IDiagramItem>> _clipFacts = new Dictionary<int, List<IDiagramItem>>();
        private bool isDirty = false;
        private bool isDiscarded = false;
        /// <summary>
        /// Static, so a single slot is shared by every RBSDocument.
        /// </summary>
        private static RBSDocument? cachedInstance;

        /// <summary>
        /// Static event: subscribers hear status changes from every document, and the event keeps
        /// them referenced until they unsubscribe.
        /// </summary>
        public static event RbsUpdateStatusHandler? RbsUpdateStatusEvent;
        #region Properties
        public bool IgnoreFactDocument
        {
            // True only for a Type 2 document whose Name is not "Fact"; for example, Type 2 with
            // Name "Fact" gives false, and Type 1 with any name gives false.
            get
            {
                if (this.Type != 2)
                {
                    return false;
                }
                if (this.Name == "Fact")
                {
                    return false;
                }
                return true;
            }
        }


        public int Type
        {

            get { return documentType; }
            // Only the configuration matching the new type is recreated, and its previous contents
            // are lost. For example, going from 1 to 2 resets factsConfig while rulesConfig keeps
            // its data. A value outside 0–3 changes Type without resetting any configuration.
            set
            {
                if (documentType != value)
                {
                    documentType = value;
                    if (documentType == 0)
                    {
                        ruleSetsConfig = new RuleSetsConfig();
                    }
                    if (documentType == 1)
                    {
                        rulesConfig = new RulesConfig();
                    }
                    if (documentType == 2)
                    {
                        factsConfig = new FactsConfig();
                    }
                    if (documentType == 3)
                    {
                        assertionsConfig = new AssertionsConfig();
                    }
                    SetChanged("Type");
                }
            }
        }

        public int Status
        {
            get
            {
                return documentStatus;
            }
            set
            {
                // The caller's value is ignored for types 0 and 2: with Type 0, setting Status to
                // 3 stores 0. Because of this, the same assignment can behave differently
                // depending on whether Type was set first.
                if (Type == 0)
                    value = 0;
                else if (Type == 2)
                    value = 1;

                if (documentStatus != value)
                {
                    documentStatus = value;
                    // Only statuses above 1 are copied into rulesConfig, so 0 and 1 leave its
                    // RuleStatus as it was.
                    if (documentStatus > 1)
                    {
                        if (rulesConfig != null)
                        {
                            rulesConfig.RuleStatus = documentStatus;
                        }
                    }

                    SetChanged("Status");
                    // Copying the handler to a local first means an unsubscribe between the null
                    // check and the call cannot cause a null invocation.
                    var handler = RbsUpdateStatusEvent;
                    // Subscribers receive the coerced value, not the value the caller passed.
                    handler?.Invoke(this.Path, value);
                }
            }
        }

        public bool IsAdvancedRuleSet
        {
            get { return isAdvancedRuleSet; }
            // Unlike Type and Status, this setter and the RuleSetDataType setter call SetChanged.
            set
            {
                isAdvancedRuleSet = value;
            }
        }

        public int RuleSetDataType
        {
            get { return ruleSetDataType; }

            set
            {
                ruleSetDataType = value;
            }
        }

        // 초기화 되지 않았을 때 에는 null 이다.
        public Size? Size
        {
            get { return documentSize; }
            set { documentSize = value; }
        }

        public RuleSetsConfig RuleSetsConfig
        {
            get { return ruleSetsConfig; }
            // The configuration setters here store any value, including null, and raise no change
            // notification.
            set { ruleSetsConfig = value; }
        }

        public FactsConfig FactsConfig
        {
            get { return factsConfig; }
            set { factsConfig = value; }
        }

        public RulesConfig RulesConfig
        {
            get { return rulesConfig; }
            set { rulesConfig = value; }
        }

        public AssertionsConfig AssertionsConfig
        {
            get { return assertionsConfig; }
            set { assertionsConfig = value; }
        }


        /// <summary>
        /// Read-only from outside; it can change only through the isReplacing field.
        /// </summary>
        public bool IsReplacing { get { return isReplacing; } }

        public bool CanSaveAs
        {
            get
            {
                // Only Type 1 documents can be saved under a new name.
                if (Type != 1)
                {
                    return false;
                }
                else
                    return true;
            }
        }

        public bool NeedReloadView
        {
            get
            {
                return needReloadView;
            }
            set
            {
                needReloadView = value;
            }
        }
        #endregion

    }
}
