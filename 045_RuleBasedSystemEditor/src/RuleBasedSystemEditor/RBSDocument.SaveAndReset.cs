/*
 * Keeps the rule document's change tracking in step with its actions and handles saving. When
 * actions join or leave the actions collection, their property, connector and collection handlers
 * are attached or detached, and their notifications become SetChanging or SetChanged calls on the
 * document. A RuleStatus change sets isInitialized, which Save later uses to raise
 * RbsUpdateStatusEvent once after building. Save branches on documentStatus before the base save,
 * and the fact helpers report and clear renames tracked through each fact's OriginalName.
 */
using Editors;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using ConfigSuite.Internationalization;
using RuleBasedSystemEditor.Properties;
using WPFHelpers.Dialogs;
using Action = RuleBasedSystemEditor.Properties.Action;

namespace RuleBasedSystemEditor
{
    public partial class RBSDocument : AbstractDocument, IReferencedObject
    {

        #region Callbacks

        /// <summary>
        /// Removed actions are unsubscribed so they stop marking this document, and added actions
        /// are subscribed. Any other collection action, such as Replace, wires nothing but still
        /// reaches SetChanged("Actions").
        /// </summary>
        private void OnActionsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems)
                {
                    var a = item as Action;

                    if (a != null)
                    {
                        a.UnregisterOnPropertyChanged(OnActionPropertyChanged);
                        a.UnregisterOnPropertyChanging(OnActionPropertyChanging);
                        a.ConnectorsTo.UnregisterOnPropertyChanging(OnActionChanging);
                        a.ConnectorsTo.UnregisterOnCollectionChanged(OnConnectorsCollectionChanged);
                    }
                }
            }

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    var a = item as Action;

                    if (a != null)
                    {
                        a.RegisterOnPropertyChanged(OnActionPropertyChanged);
                        a.RegisterOnPropertyChanging(OnActionPropertyChanging);
                        a.ConnectorsTo.RegisterOnPropertyChanging(OnActionChanging);
                        a.ConnectorsTo.RegisterOnCollectionChanged(OnConnectorsCollectionChanged);
                    }
                }
            }

            SetChanged("Actions");
        }
        /// <summary>
        /// Both "Remove" and "RemoveAt" map to "Actions_Remove". Every other property name falls
        /// through to "Actions_Add".
        /// </summary>
        private void AddRemove_CollectionActionChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "Remove") SetChanging("Actions_Remove");
            else if (e.PropertyName == "RemoveAt") SetChanging("Actions_Remove");
            else SetChanging("Actions_Add");
        }

        private void OnActionPropertyChanging(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            SetChanging(e.PropertyName);
        }

        /// <summary>
        /// A Size change raised by an Action itself is ignored, while Size from any other sender
        /// marks the document changed. ModeView never marks it. RuleStatus only sets isInitialized,
        /// which Save consumes.
        /// </summary>
        private void OnActionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Size")
            {
                if (sender is Action) return;

                SetChanged(e.PropertyName);
                return;
            }

            if (e.PropertyName == "ModeView")
            {
                return;
            }

            if (e.PropertyName == "RuleStatus")
            {
                isInitialized = true;
                return;
            }

            SetChanged(e.PropertyName);
        }



        #endregion

        public override void Save()
        {
            // A status of 1 skips both branches, so only base.Save runs. A status of 7 only offers
            // an assertion reset. Any other value builds and may raise the status event.
            int status = documentStatus;

            if (status != 1)
            {
                if (status == 7)
                {
                    TryResetAssertions();
                }
                else
                {
                    BuildDll(false);

                    if (isInitialized)
                    {
                        // The handler is copied to a local before the null check, so an
                        // unsubscribe between the check and the call cannot turn it null.
                        var handler = RbsUpdateStatusEvent;
                        if (handler != null)
                            handler(Path, RulesConfig.RuleStatus);

                        // Clearing the flag means the event fires once per RuleStatus change
                        // rather than on every later save.
                        isInitialized = false;
                    }
                }
            }

            base.Save();
        }

        public void TryResetAssertions()
        {
            string path;
            bool doReset;

            path = System.IO.Path.Combine(Folder, "Assertions.ast");

            // The user is asked only when the file already exists. A missing file is written
            // without asking.
            if (System.IO.File.Exists(path))
                doReset = CustomMessageBox.Show(StringTable.Rbs_Assertions_Reset_RuntimeFile, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
            else
                doReset = true;

            if (doReset)
                ResetAssertions(path);
        }

        public void ResetAssertions(string path)
        {
            string log;

            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                // This StreamWriter constructor creates or overwrites the file, writing one
                // assertion statement per line. If AssertionsConfig is null, an existing file is
                // left truncated to empty.
                using (StreamWriter fileAST = new StreamWriter(path))
                {

                    if (AssertionsConfig != null)
                        foreach (var assertion in AssertionsConfig.Assertions)
                        {
                            fileAST.WriteLine(assertion.Statement);
                        }
                }
                return;
            }
            catch (Exception ex)
            {
                // Failures are logged rather than rethrown: through the runtime helper at runtime,
                // otherwise through the kernel logger.
                log = string.Format(StringTable.Rbs_ResetAssertions_Error, ex.Message);

                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    Helper.RuntimeHelper.Log(FullNameDocument, false, ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, log);
                else
                    Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, log);
            }
        }

        public Dictionary<string, string> GetChangedFacts()
        {

            // Maps each original name to its current name. For example, a fact first named "Temp"
            // and renamed to "Temperature" yields {"Temp": "Temperature"}. Facts with an empty
            // OriginalName are skipped, and Dictionary.Add throws if two facts share an
            // OriginalName.
            var changedFacts = new Dictionary<string, string>();

            if (factsConfig == null)
                return changedFacts;

            foreach (var fact in factsConfig.Facts)
            {
                if (!string.IsNullOrEmpty(fact.OriginalName))
                    if (fact.Name != fact.OriginalName)
                    {
                        changedFacts.Add(fact.OriginalName, fact.Name);
                    }
            }

            return changedFacts;
        }

        public void ResetFactsName()
        {
            // With no facts configuration this returns without effect. Otherwise it calls
            // ResetOriginalName on each fact.
            if (factsConfig == null) return;

            foreach (var fact in factsConfig.Facts)
            {
                fact.ResetOriginalName();
            }
        }


    }
}
