/*
 * Holds one rule-based-system document: its rules, actions, logical operators, flowchart rules and
 * goals, plus settings such as enabled state, trigger, frequency and view mode, all serialized
 * through DataContract members. UpdateRuleStatus folds the statuses of rules and actions, and in
 * view mode 1 also the connector wiring, into a single RuleStatus number, which raises changing
 * and changed notifications. The host supplies the document path and the flowchart flag by
 * registering handlers for GetRuleDocPathEvent and IsFlowchartEvent; DatabasePrefix and
 * UpdateRuleStatus read these. Build compiles each script action on its own first, so that one
 * failing script is swapped for a logging statement instead of failing the whole assembly.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using Kernel.Collections;
using RuleBasedSystemEditor.Dialogs;
using System;
using System.Runtime.Serialization;

using System.Collections.Generic;

using System.IO;
using ZentaDex.Libs;
using System.Linq;
using Kernel.Helpers;
using System.ComponentModel;
using Kernel.Logic;
using Kernel;
using ConfigSuite.ProjectSettings;
using Kernel.Messages;

namespace RuleBasedSystemEditor.Properties
{
	/// <summary>
	/// Global Configuration
	/// </summary>
	[DataContract(Name = "RulesConfig", Namespace = "RuleBasedSystemEditor.Properties")]
	public class RulesConfig : INotifyPropertyChanging, INotifyPropertyChanged
	{
		#region Constructor
		/// <summary>
		/// Standard Constructor
		/// </summary>
		public RulesConfig()
		{
			// DataContract deserialization does not run this constructor, so collections absent
			// from the data stay null. The lazy getters of LogicalOperators, FlowchartRules and
			// Goals cover that case; Rules and Actions do not.
			this.mRules = new PHIObservableCollection<Rule>();
			this.mActions = new PHIObservableCollection<Action>();
			this.mLogicalOperators = new PHIObservableCollection<LogicalOperator>();
			this.mFlowchartRules = new PHIObservableCollection<FlowchartRule>();
			this.mGoals = new PHIObservableCollection<Goal>();
			this.bRuleStatus = 2;
			this.bIsEnabled = true;
			this.bDescription = "";
			this.bFrequency = 1000;
			this.bTrigger = "";
		}
		#endregion
		public PHIObservableCollection<Rule> Rules
		{
			get { return this.mRules; }
			set { this.mRules = value; }
		}

		public PHIObservableCollection<Action> Actions
		{
			get { return this.mActions; }
			set { this.mActions = value; }
		}

		public PHIObservableCollection<LogicalOperator> LogicalOperators
		{
			get
			{
				// Creates the collection on first read when deserialization or Dispose left it
				// null.
				if (this.mLogicalOperators == null)
					this.mLogicalOperators = new PHIObservableCollection<LogicalOperator>();
				return this.mLogicalOperators;
			}
			set { this.mLogicalOperators = value; }
		}

		public PHIObservableCollection<FlowchartRule> FlowchartRules
		{
			get
			{
				if (this.mFlowchartRules == null)
					this.mFlowchartRules = new PHIObservableCollection<FlowchartRule>();
				return this.mFlowchartRules;
			}
			set { this.mFlowchartRules = value; }
		}

		public PHIObservableCollection<Goal> Goals
		{
			get
			{
				if (this.mGoals == null)
					this.mGoals = new PHIObservableCollection<Goal>();
				return this.mGoals;
			}
			set { this.mGoals = value; }
		}

		public bool IsEnabled
		{
			get
			{
				return this.bIsEnabled;
			}
			set
			{
				// Recomputes the status only on a real change. No notification is raised for
				// IsEnabled itself; observers see only the resulting RuleStatus change.
				if (this.bIsEnabled != value)
				{
					this.bIsEnabled = value;
					this.UpdateRuleStatus();
				}
			}
		}

		public string Description
		{
			get
			{
				return this.bDescription;
			}
			set
			{
				this.bDescription = value;
			}
		}

		public int Frequency
		{
			get
			{
				return this.bFrequency;
			}
			set
			{
				this.bFrequency = value;
			}
		}

		public string Trigger
		{
			get
			{
				return this.bTrigger;
			}
			set
			{
				this.bTrigger = value;
			}
		}

		public string DatabasePrefix
		{
			get
			{
				// The prefix is computed once and then cached. The setter or deserialized data can
				// replace it.
				if (this.bDatabasePrefix != null)
					return this.bDatabasePrefix;
				// Strips the base folder and the .rbs extension from the document path, then turns
				// separators into underscores. For example, a relative part Folder/Doc becomes
				// rbs_<ProjectFile>_Folder_Doc_. With no path handler registered, GetRuleDocPath
				// returns an empty path.
				this.bDatabasePrefix = this.GetRuleDocPath().Replace(Paths.RuleBasedSystemPath, "").Replace(".rbs", "");
				this.bDatabasePrefix = "rbs_" + Paths.ProjectFile + "_" + this.bDatabasePrefix.Replace(Path.DirectorySeparatorChar, '_') + "_";
				// The longest suffix is GoalHistory, 11 characters; adding 1 gives 12, so the
				// prefix is cut to 63 - 12 = 51 characters. The prefix plus any of the three
				// suffixes then stays within 63 characters.
				int iMaxLength = Math.Max(Math.Max("Goals".Length, "GoalHistory".Length), "GoalPath".Length) + 1;
				if (this.bDatabasePrefix.Length > 63 - iMaxLength)
					this.bDatabasePrefix = this.bDatabasePrefix.Substring(0, 63 - iMaxLength);
				return this.bDatabasePrefix;
			}
			set { this.bDatabasePrefix = value; }
		}

		public int Priority
		{
			get
			{
				return this.bPriority;
			}
			set
			{
				this.bPriority = value;
			}
		}

		public int ModeView
		{
			get
			{
				return this.bModeView;
			}
			set
			{
				// Raises PropertyChanging before the field write and PropertyChanged after it, and
				// neither on an unchanged value.
				if (this.bModeView != value)
				{
					this.SetChanging("ModeView");
					this.bModeView = value;
					this.SetChanged("ModeView");
				}
			}
		}

		public int RuleStatus
		{
			get { return bRuleStatus; }
			set
			{
				if (bRuleStatus != value)
				{
					this.SetChanging("RuleStatus");
					bRuleStatus = value;
					this.SetChanged("RuleStatus");
				}
			}
		}

		public bool ReachedGoal
		{
			get
			{
				return bReachedGoal;
			}
			set
			{
				if(bReachedGoal != value)
				{
					bReachedGoal = value;
				}
			}
		}

		public void UpdateRuleStatus()
		{
			// After Dispose the rule list is null, and the method leaves RuleStatus untouched.
			if (this.mRules == null)
				return;
			// The order of checks matters. A disabled document gets 9 or 6, and an enabled
			// flowchart gets 8, before any rule or action is examined.
			if (!this.bIsEnabled)
			{
				if (this.IsFlowchart())
				{
					this.RuleStatus = 9;
					return;
				}
				this.RuleStatus = 6;
				return;
			}
			if (this.IsFlowchart())
			{
				this.RuleStatus = 8;
				return;
			}
			if (this.mRules.Count == 0 && this.mActions.Count == 0)
			{
				this.RuleStatus = 2;
				return;
			}
			int newStatus = 2;
			// With actions but no rules, evaluation starts at 4, so only an action status of 3 can
			// replace it below.
			if (this.mRules.Count == 0)
			{
				newStatus = 4;
			}
			else
			{
				// The first rule's status is always taken, since the start value 2 is not 4. Once
				// the value is 4, only a 3 replaces it, and a 3 ends the loop. Example: statuses
				// 5, 4, 5 give 5, then 4, then 4 stays.
				foreach (Rule rule in this.mRules)
				{
					int ruleStatus = rule.GetRuleStatus();
					if (newStatus != 4 || ruleStatus == 3)
						newStatus = ruleStatus;
					if (newStatus == 3)
						break;
				}
			}
			if (newStatus == 4 || newStatus == 5)
			{
				if (this.mActions.Count > 0)
				{
					// Actions with status below 2 are skipped. While the value is 5, each counted
					// action's status replaces it, and the first non-5 result stops the loop.
					// Example: 5 with actions 1, 5, 2 ends at 2. From 4, the first counted action
					// ends the loop, changing the value only if its status is 3.
					foreach (Action act in this.mActions)
					{
						if (act.Status >= 2)
						{
							if (newStatus == 5 || act.Status == 3)
								newStatus = act.Status;
							if (newStatus != 5)
								break;
						}
					}
				}
				else
				{
					// With no actions at all, a 4 or 5 from the rules is reported as 4.
					newStatus = 4;
				}
			}
			// In view mode 1, a would-be 5 also needs complete wiring; any gap lowers it to 4.
			// Connector targets are gathered in infos as the checks proceed.
			if (this.ModeView == 1)
			{
				List<SvConnectorInfo> infos = new List<SvConnectorInfo>();
				if (newStatus == 5)
				{
					foreach (Rule rule in this.mRules)
					{
						foreach (RuleExpression exp in rule.Expressions)
						{
							// Each expression needs exactly one outgoing connector. The break
							// leaves only this rule's expression loop, so the outer loop still
							// visits the remaining rules.
							if (exp.ConnectorsTo.Count != 1)
							{
								newStatus = 4;
								break;
							}
							infos.AddRange(exp.ConnectorsTo);
						}
					}
					if (newStatus == 5)
					{
						foreach (LogicalOperator lo in this.mLogicalOperators)
						{
							// An operator counts as connected only if its Id is among targets
							// gathered so far. Those come from rule expressions and from operators
							// earlier in the list, so an operator fed only by a later operator
							// fails the check.
							bool isConnected = infos.FirstOrDefault(info => info.Id == lo.Id) != null;
							if (lo.ConnectorsTo.Count == 0 || !isConnected)
							{
								newStatus = 4;
								break;
							}
							infos.AddRange(lo.ConnectorsTo);
						}
					}
					if (newStatus == 5)
					{
						// All action connectors are gathered before any action is checked, so an
						// action reached from another action counts as connected whatever their
						// list order.
						foreach (Action act in this.mActions)
						{
							infos.AddRange(act.ConnectorsTo);
						}
						foreach (Action act in this.mActions)
						{
							if (infos.FirstOrDefault(info => info.Id == act.Id) == null)
							{
								newStatus = 4;
							}
						}
					}
				}
			}
			this.RuleStatus = newStatus;
		}

		public Action AddNewAction(string docName, string docPath, bool hasAssertion)
		{
			bool? dialogResult;
			NewActionDlg addActionDlg = new NewActionDlg(null, docName, docPath, null, hasAssertion);
			// The validator is attached only for the lifetime of the modal dialog and detached
			// afterwards, so the dialog checks names against this document's actions.
			addActionDlg.RegisterValidateActionEvent(IsActionNameValid);
			addActionDlg.ShowDialog();
			addActionDlg.UnregisterValidateActionEvent(IsActionNameValid);
			dialogResult = addActionDlg.DialogResult;
			// The action is added only when the dialog returns true and produced an action;
			// cancelling or closing returns null and leaves Actions unchanged.
			if (dialogResult.HasValue && dialogResult.Value && addActionDlg.NewAction != null)
			{
				this.mActions.Add(addActionDlg.NewAction);
				return addActionDlg.NewAction;
			}
			return null;
		}

		private bool IsActionNameValid(string newName, string oldName)
		{
			// Keeping the current name while editing is always allowed. Otherwise any existing
			// action with the same name, compared by ordinal case-sensitive equality, rejects it.
			if (newName == oldName)
				return true;
			if (this.Actions == null)
				return true;
			foreach (Action a in this.Actions)
			{
				if (a.Name == newName)
				{
					return false;
				}
			}
			return true;
		}

		public void LoadActionDll(string name, string folder)
		{
			LogicalFactory oFactory = new LogicalFactory();
			// Each call replaces the stored global compiler with a new one.
			this.mGlobalCompiler = oFactory.CreateCompiler(true);
			this.mGlobalCompiler.Name = name;
			this.mGlobalCompiler.Path = folder;
			bool hasScripts = false;
			foreach (Action act in this.mActions)
			{
				if (act.Type == "Script")
				{
					hasScripts = true;
					ILogicalCompiler oTmpCompiler = oFactory.CreateCompiler(true);
					// The unit name is the assembly name, an underscore and the action name, with
					// all spaces removed.
					string oActionName = name + "_" + act.Name;
					oActionName = oActionName.Replace(" ", "");
					act.ScriptLogicalUnit = oFactory.CreateUnit(oActionName, false);
					act.ScriptLogicalUnit.SourceCode = act.Script;
					oTmpCompiler.Units.Add(act.ScriptLogicalUnit);
					// ScriptError is filled by Build when the script failed to compile alone. The
					// script is then replaced by a single error-logging call, so loading still
					// succeeds and the failure shows at runtime.
					if (!string.IsNullOrEmpty(act.ScriptError))
					{
						string oMessage = string.Format(StringTable.Rbs_Action_Script_Error, act.Name, name);
						act.ScriptLogicalUnit.SourceCode = "Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, Kernel.Messages.RuntimeSource.RuleBasedSystem, \"" +
							   oMessage + "\");";
					}
					this.mGlobalCompiler.Units.Add(act.ScriptLogicalUnit);
				}
			}
			// Load runs only when at least one action is a script; otherwise the empty compiler is
			// never loaded.
			if (hasScripts)
				this.mGlobalCompiler.Load();
		}

		/// <summary>
		/// Build and Save to File
		/// </summary>
		/// <param name="isRuntime">Use Runtime version of action entities</param>
		/// <param name="name">Name of the resulting assembly</param>
		/// <param name="folder">Output folder</param>
		/// <returns>true, if successful</returns>
		public bool Build(bool isRuntime, string name, string folder)
		{
			// At runtime an existing SmartView.CustomLogic.<name>.dll in the folder counts as
			// already built, and nothing is compiled.
			if (isRuntime)
			{
				if (File.Exists(System.IO.Path.Combine(folder, "SmartView.CustomLogic." + name) + ".dll"))
					return true;
			}
			LogicalFactory oFactory = new LogicalFactory();
			ILogicalCompiler oCompiler = oFactory.CreateCompiler(true);
			oCompiler.Name = name;
			oCompiler.Path = folder;
			oCompiler.EditorType = "Rule Based System";
			foreach (Action act in this.mActions)
			{
				if (act.Type == "Script")
				{
					ILogicalCompiler oTmpCompiler = oFactory.CreateCompiler(true);
					oTmpCompiler.GenerateDll = false;
					// A null action name becomes empty, giving a unit name of the assembly name
					// and an underscore, without spaces.
					string oActionName = (name + "_" + (act.Name ?? "")).Replace(" ", "");
					ILogicalUnit oUnit = oFactory.CreateRbsUnit(oActionName, false);
					oUnit.IsServiceLogic = true;
					oUnit.SourceCode = act.Script;
					oTmpCompiler.Units.Add(oUnit);
					if (oTmpCompiler.Compile(true))
					{
						act.ScriptError = "";
					}
					else
					{
						// Records the message on the action, where LoadActionDll reads it later.
						// The unit's source becomes a warning-logging call, so one bad script
						// cannot make the combined compile fail.
						string oMessage = string.Format(StringTable.Rbs_Action_Script_Error, act.Name, name);
						act.ScriptError = oMessage;
						oUnit.SourceCode = "Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.RuleBasedSystemBasic, \"" +
							   oMessage + "\");";
					}
					oCompiler.Units.Add(oUnit);
				}
			}
			// Loading happens only when the combined compile succeeds; the result of Load becomes
			// the return value.
			if (!oCompiler.Compile(false))
				return false;
			return oCompiler.Load();
		}

		#region Events
		#region INotifyPropertyChanged Members
		/// <summary>
		/// Eventhandler
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Helper function for a property change
		/// </summary>
		/// <param name="prop">property name</param>
		protected void SetChanged(string prop)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
			}
		}
		/// <summary>
		/// Registers an OnPropertyChanged Event handler
		/// </summary>
		/// <param name="handler">Event handler to register</param>
		public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			// While the application is being validated, no handlers are attached at all.
			if(LogicalCompiler.ValidatingApplication)
			{
				return;
			}
			// Removes earlier registrations of the same method first, so registering a handler
			// twice leaves only one copy.
			if (this.PropertyChanged != null)
			{
				this.UnregisterOnPropertyChanged(handler);
			}
			this.PropertyChanged += handler;
		}
		/// <summary>
		/// Unregisters an OnPropertyChanged Event handler
		/// </summary>
		/// <param name="handler">Event handler to unregister</param> 
		public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
		{
			if (PropertyChanged != null)
			foreach (Delegate del in this.PropertyChanged.GetInvocationList())
			{
				// Matching is by method only, not by target object, so handlers with the same
				// method on other instances are removed as well.
				if (del.Method == handler.Method)
				{
					this.PropertyChanged -= (PropertyChangedEventHandler)del;
				}
			}
		}

		/// <summary>
		/// Eventhandler
		/// </summary>
		public event PropertyChangingEventHandler PropertyChanging;
		/// <summary>
		/// Call this function, when a property change event occurs at the business entity object
		/// </summary>
		/// <param name="name">Name of the property</param>
		protected void SetChanging(string name)
		{
			if (this.PropertyChanging != null)
				this.PropertyChanging(this, new PropertyChangingEventArgs(name));
		}

		/// <summary>
		/// Call this function, when a collection change event occurs
		/// </summary>
		/// <param name="args">Eventargs</param>
		protected void SetChanging(PHINotifyCollectionChangingEventArgs args)
		{
			// The collection-changing arguments are passed through the PropertyChanging event, so
			// listeners must check the argument type to tell them apart from property changes.
			if (this.PropertyChanging != null)
				this.PropertyChanging(this, args);
		}

		/// <summary>
		/// Registers an OnPropertyChanging Event handler
		/// </summary>
		/// <param name="handler">Event handler to register</param>
		public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (LogicalCompiler.ValidatingApplication)
			{
				return;
			}
			if (this.PropertyChanging != null)
			{
				this.UnregisterOnPropertyChanging(handler);
			}
			this.PropertyChanging += handler;
		}
		/// <summary>
		/// Unregisters an OnPropertyChanging Event handler
		/// </summary>
		/// <param name="handler">Event handler to unregister</param>
		public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
		{
			if (this.PropertyChanging != null)
				foreach (Delegate d in this.PropertyChanging.GetInvocationList())
				{
					if (d.Method == handler.Method)
					{
						this.PropertyChanging -= (PropertyChangingEventHandler)d;
					}
				}
		}

		/// <summary>
		/// Eventhandler Handler
		/// </summary>
		public delegate string GetRuleDocPathHandler();
		/// <summary>
		/// Eventhandler
		/// </summary>
		public event GetRuleDocPathHandler GetRuleDocPathEvent;
		/// <summary>
		/// Registers an GetRuleDocPath Event handler
		/// </summary>
		/// <param name="handler">Event handler to register</param>
		public void RegisterGetRuleDocPath(GetRuleDocPathHandler handler)
		{
			// As with the other register methods, an earlier registration of the same method is
			// removed first, keeping one path provider per method.
			if (this.GetRuleDocPathEvent != null)
				this.UnregisterGetRuleDocPath(handler);
			this.GetRuleDocPathEvent += handler;
		}
		/// <summary>
		/// UnRegisters an GetRuleDocPath Event handler
		/// </summary>
		/// <param name="handler">Event handler to unregister</param>
		public void UnregisterGetRuleDocPath(GetRuleDocPathHandler handler)
		{
			if (GetRuleDocPathEvent != null)
			foreach (Delegate del in this.GetRuleDocPathEvent.GetInvocationList())
			{
				if (del.Method == handler.Method)
				{
					this.GetRuleDocPathEvent -= (GetRuleDocPathHandler)del;
				}
			}
		}
		/// <summary>
		/// Returns the Filepath of the currently active RuleDoc
		/// </summary>
		/// <returns></returns>
		public string GetRuleDocPath()
		{
			// If several handlers are attached, the multicast call returns the value of the last
			// one. Without a handler the path is empty, which DatabasePrefix still turns into a
			// prefix.
			if (this.GetRuleDocPathEvent != null)
				return this.GetRuleDocPathEvent();
			return "";
		}

		/// <summary>
		/// Eventhandler Handler
		/// </summary>
		public delegate bool IsFlowchartHandler();
		/// <summary>
		/// Eventhandler
		/// </summary>
		public event IsFlowchartHandler IsFlowchartEvent;
		/// <summary>
		/// Registers an IsFlowchart Event handler
		/// </summary>
		/// <param name="handler">Event handler to register</param>
		public void RegisterIsFlowchart(IsFlowchartHandler handler)
		{
			// Registering again with the same method replaces the earlier copy instead of adding a
			// second one.
			if (this.IsFlowchartEvent != null)
				this.UnregisterIsFlowchart(handler);
			this.IsFlowchartEvent += handler;
		}
		/// <summary>
		/// UnRegisters an IsFlowchart Event handler
		/// </summary>
		/// <param name="handler">Event handler to unregister</param>
		public void UnregisterIsFlowchart(IsFlowchartHandler handler)
		{
			if (this.IsFlowchartEvent != null)
				foreach (Delegate del in this.IsFlowchartEvent.GetInvocationList())
				{
					if (del.Method == handler.Method)
					{
						this.IsFlowchartEvent -= (IsFlowchartHandler)del;
					}
				}
		}
		/// <summary>
		/// Returns whether the currently active RuleDoc is a flowchart
		/// </summary>
		/// <returns></returns>
		public bool IsFlowchart()
		{
			// With no handler attached the document counts as not a flowchart, so UpdateRuleStatus
			// uses the rule and action checks.
			if (this.IsFlowchartEvent != null)
				return this.IsFlowchartEvent();
			return false;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Actual Disposebehavior
		/// </summary>
		/// <param name="disposing">true, call from Dispose, false from Destructor</param>
		public void Dispose(bool disposing)
		{
			// A second call does nothing once bDisposed is set.
			if (this.bDisposed)
				return;
			if (this.bDisposing)
				return;
			if (disposing)
			{
				// Each child is disposed before its collection is cleared and set to null.
				// Afterwards Rules and Actions return null, while the three lazy getters hand out
				// new empty collections.
				if (this.mRules != null)
				{
					foreach (Rule oRule in this.mRules)
					{
						if (oRule != null)
							oRule.Dispose(disposing);
					}
					this.mRules.Clear();
					this.mRules = null;
				}
				if (this.mActions != null)
				{
					foreach (Action oAct in this.mActions)
					{
						if (oAct != null)
							oAct.Dispose(disposing);
					}
					this.mActions.Clear();
					this.mActions = null;
				}
				if (this.mLogicalOperators != null)
				{
					foreach (LogicalOperator oAct in this.mLogicalOperators)
					{
						if (oAct != null)
							oAct.Dispose(disposing);
					}
					this.mLogicalOperators.Clear();
					this.mLogicalOperators = null;
				}
				if (this.mFlowchartRules != null)
				{
					foreach (FlowchartRule oAct in this.mFlowchartRules)
					{
						if (oAct != null)
							oAct.Dispose(disposing);
					}
					this.mFlowchartRules.Clear();
					this.mFlowchartRules = null;
				}
				if (this.mGoals != null)
				{
					foreach (Goal oAct in this.mGoals)
					{
						if (oAct != null)
							oAct.Dispose(disposing);
					}
					this.mGoals.Clear();
					this.mGoals = null;
				}
			}
			this.bDisposing = false;
			this.bDisposed = true;
		}
		#endregion
		#endregion
		#region Fields

		/// <summary>
		/// Collection of all Rules
		/// </summary>
		[DataMember(Name = "Rules")]
		private PHIObservableCollection<Rule> mRules;
		/// <summary>
		/// Collection of all Actions
		/// </summary>
		[DataMember(Name = "Actions")]
		private PHIObservableCollection<Action> mActions;
		/// <summary>
		/// Collection of all Logical Operators
		/// </summary>
		[DataMember(Name = "LogicalOperators")]
		private PHIObservableCollection<LogicalOperator> mLogicalOperators;
		/// <summary>
		/// Collection of all RuleFlowchart Rules
		/// </summary>
		[DataMember(Name = "FlowchartRules")]
		private PHIObservableCollection<FlowchartRule> mFlowchartRules;
		/// <summary>
		/// Collection of all Goals
		/// </summary>
		[DataMember(Name = "Goals")]
		private PHIObservableCollection<Goal> mGoals;
		/// <summary>
		/// Property RuleStatus
		/// </summary>
		[DataMember(Name = "RuleStatus")]
		int bRuleStatus;
		/// <summary>
		/// Property IsEnabled
		/// </summary>
		[DataMember(Name = "IsEnabled")]
		bool bIsEnabled;
		/// <summary>
		/// Property Description
		/// </summary>
		[DataMember(Name = "Description")]
		string bDescription;
		/// <summary>
		/// Property Frequency
		/// </summary>
		[DataMember(Name = "Frequency")]
		int bFrequency;
		/// <summary>
		/// Property Trigger
		/// </summary>
		[DataMember(Name = "Trigger")]
		string bTrigger;
		/// <summary>
		/// Property DatabasePrefix
		/// </summary>
		[DataMember(Name = "DatabasePrefix")]
		string bDatabasePrefix;
		/// <summary>
		/// Property Priority
		/// </summary>
		[DataMember(Name = "Priority")]
		int bPriority;
		/// <summary>
		/// Property ModeView
		/// </summary>
		[DataMember(Name = "ModeView")]
		int bModeView;

		/// <summary>
		/// Not a DataMember, so it is not saved and starts as false after loading.
		/// </summary>
		private bool bReachedGoal = false;

		/// <summary>
		/// Set by Dispose so that repeated calls return at once.
		/// </summary>
		bool bDisposed;
		bool bDisposing;
		/// <summary>
		/// Global Compiler in use
		/// </summary>
		private ILogicalCompiler mGlobalCompiler;
		#endregion
	}
}
