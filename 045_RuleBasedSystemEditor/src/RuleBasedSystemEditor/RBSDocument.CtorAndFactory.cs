/*
 * Creates and releases RBSDocument instances. The factory gives the editor a new document per
 * request, and the constructor sets documentType to -1. A private helper classifies an object id
 * by which RulesConfig list holds it. Two save helpers wrap Save with the isReplacing flag.
 * Dispose disposes the three config objects and clears the flowchart collections.
 */
namespace RuleBasedSystemEditor
{
    using System;
    using System.Windows;
    using System.Linq;

    using Kernel;
    using Kernel.Collections;
    using Kernel.Helpers;
    using Kernel.Tag;

    using Editors;

    using RuleBasedSystemEditor.Objects;
    using RuleBasedSystemEditor.Properties;

    public partial class RBSDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// Sets isReplacing only for the duration of Save, so code that checks the flag during the
        /// save sees it set; if Save throws, the flag stays true.
        /// </summary>
        private void SaveSuppressed()
        {
            isReplacing = true;
            Save();
            isReplacing = false;
        }

        /// <summary>
        /// Brackets Save with the isReplacing flag in the same way as SaveSuppressed.
        /// </summary>
        private void SaveNow()
        {
            isReplacing = true;
            Save();
            isReplacing = false;
        }

        /// <summary>
        /// Checks the RulesConfig lists in this order: logical operators, actions, flowchart rules,
        /// goals; the first list containing the id decides. An id found in none of them, such as a
        /// fresh Guid, yields Rules, not Unknown; Unknown is returned only when RulesConfig is
        /// null.
        /// </summary>
        private DiagramTypesEnum GetDiagramType(Guid uniqueObject)
        {
            if (RulesConfig == null) return DiagramTypesEnum.Unknown;

            var isBl = RulesConfig.LogicalOperators.FirstOrDefault(lo => lo.Id == uniqueObject) != null;
            if (isBl) return DiagramTypesEnum.LogicalOperators;

            var isAc = RulesConfig.Actions.FirstOrDefault(action => action.Id == uniqueObject) != null;
            if (isAc) return DiagramTypesEnum.Actions;

            var isFl = RulesConfig.FlowchartRules.FirstOrDefault(lo => lo.Id == uniqueObject) != null;
            if (isFl) return DiagramTypesEnum.Flowchart;

            var isGl = RulesConfig.Goals.FirstOrDefault(lo => lo.Id == uniqueObject) != null;
            if (isGl) return DiagramTypesEnum.Goals;
            return DiagramTypesEnum.Rules;
        }


        #region Tag members

        /// <summary>
        /// Returns without releasing anything while isDirty or isDiscarded is set. Because the last
        /// steps set isDirty to true, any later call stops at the first check.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (this.isDirty)
            {
                return;
            }

            if (this.isDiscarded)
            {
                return;
            }

            // The configs are disposed and the collections cleared, with each field then set to
            // null, only on explicit disposal.
            if (disposing)
            {
                if (this.RuleSetsConfig != null)
                {
                    this.RuleSetsConfig.Dispose(disposing);
                    this.RuleSetsConfig = null;
                }

                if (this.RulesConfig != null)
                {
                    this.RulesConfig.Dispose(disposing);
                    this.RulesConfig = null;
                }

                if (this.FactsConfig != null)
                {
                    this.FactsConfig.Dispose(disposing);
                    this.FactsConfig = null;
                }

                if (this.flowchartItems != null)
                {
                    this.flowchartItems.Clear();
                    this.flowchartItems = null;
                }

                if (this.connectorsById != null)
                {
                    this.connectorsById.Clear();
                    this.connectorsById = null;
                }

                if (this.flowchartCycles != null)
                {
                    this.flowchartCycles.Clear();
                    this.flowchartCycles = null;
                }

                if (this.documentSize != null)
                {
                    this.documentSize = null;
                }
            }

            // Runs whether disposing is true or false.
            base.Dispose(disposing);
            this.isDirty = true;
            this.isDiscarded = false;
        }
        #endregion

        public RBSDocument()
        {
            this.documentType = -1;
        }
    }

    /// <summary>
    ///     Фабрика для создания экземпляра документа RBSDocument
    /// </summary>
    public class RBSDocumentFactory : IDocumentFactory
    {
        #region IDocumentFactory Members

        /// <summary>
        /// Each call returns a new, separate document.
        /// </summary>
        public IDocument Create()
        {
            return new RBSDocument();
        }

        public Type DocumentType
        {
            get { return typeof(RBSDocument); }
        }

        #endregion
    }
}
