using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using RuleBasedSystemEditor.Objects;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using Kernel.Collections;
using Kernel.Helpers;
using Kernel.Messages;

using LC = Kernel.Logic.LogicalCompiler;

namespace RuleBasedSystemEditor.Properties {
  
  using PHIObservableCollection = Kernel.Collections.PHIObservableCollection<RuleExpression>;
  
  /// <summary>
  /// A rule.
  /// </summary>
  [DataContract(Name="Rule",Namespace="RuleBasedSystemEditor.Properties")]
  public class Rule : INotifyPropertyChanging, INotifyPropertyChanged {
    
    #region Fields
    
    /// <summary>
    /// Serialized under the name "Expressions"; the property has no setter, so Clone assigns this
    /// field directly.
    /// </summary>
    [DataMember(Name="Expressions")]
    private PHIObservableCollection _Expressions;
    
    /// <summary>
    /// Doc name.
    /// </summary>
    private string _DocName;
    /// <summary>
    /// DocName carries no DataMember, so it is not serialized and is lost on a round trip.
    /// </summary>
    [DataMember(Name="NextOperator")]
    private string _NextOperator;
    
    #endregion
    
    #region Properties
    
    /// <summary>
    /// Gets expressions.
    /// </summary>
    /// <value>The expressions.</value>
    public PHIObservableCollection Expressions { get { return _Expressions; }}
    
    /// <summary>
    /// Gets or sets the name of the doc.
    /// </summary>
    /// <value>The name of the doc.</value>
    public string DocName { get { return _DocName; } set { _DocName=value; } }
    
    /// <summary>
    /// Gets or sets the next operator.
    /// </summary>
    /// <value>The next operator.</value>
    public string NextOperator { get { return _NextOperator; } set { if (_NextOperator==value) return; SetChanging("Rule_NextOperator"); _NextOperator=value; SetChanged("NextOperator"); } }
    
    /// <summary>
    /// Gets or sets a value indicating whether this object is selected.
    /// </summary>
    /// <value>true if this object is selected, false if not.</value>
    public bool IsSelected;
    
    #endregion
    
    #region Methods
    
    /// <summary>
    /// Gets rule status.
    /// </summary>
    /// <returns>The rule status.</returns>
    public int GetRuleStatus() {
      // With no expressions the loop never runs, so 5 is returned unless the parenthesis check
      // below changes it.
      int result=5;
      
      foreach (RuleExpression expression in Expressions) {
        
        // Expression result flag
        int expressionResult=expression.GetExpressionStatus();
        
        // Status 3 is sticky once reached, 4 can only be replaced by 3, and any other value takes
        // the expression's status; with expression statuses 5, 4, 5, 3 the result goes 5, 4, 4, 3.
        switch (result) {
          case 3:
            break;
          case 4:
            if (expressionResult==3) result=3;
            break;
          default:
            result=expressionResult;
            break;
        }
      }
      
      // Parenthesis error
      if (result==5 && (Expressions.Count(e => e.NextOperator!=null && (e.NextOperator.ToUpper()=="And (".ToUpper() || e.NextOperator.ToUpper()=="Or (".ToUpper()))!=Expressions.Count(e => e.NextOperator!=null && e.NextOperator.ToUpper()==")"))) {
        // The error message is tied to this rule's DocName.
        MessageData message=new MessageData(string.Format(StringTable.RBS_Rule_Error_Parenthesis,""),_DocName,new RuleBasedSystemEditorReference());
        Logger.Log(LogLevel.MessageSeverity.Error,message);
        result=3;
      }
      
      return result;
    }
    
    /// <summary>
    /// Clones this object.
    /// </summary>
    /// <returns>The clone.</returns>
    public Rule Clone() {
      // The new rule has no subscribers yet, so assigning NextOperator here raises events to
      // nobody.
      Rule result=new Rule { 
        DocName=DocName,
        NextOperator=NextOperator,
        _Expressions=new PHIObservableCollection()
      };
      // Each expression is cloned, so edits to the copy do not reach this rule's expressions.
      foreach (RuleExpression e in _Expressions) result.Expressions.Add(e.Clone());
      return result;
    }
  
    /// <summary>
    /// Gets rule operator.
    /// </summary>
    /// <param name="blockConnectors">The block's connectors.</param>
    /// <returns>The rule operator.</returns>
    public string GetRuleOperator(List<SvConnectorsTo> blockConnectors) {
      // "Or" is returned when the connectors are null or no expression's first target belongs to a
      // connector of type Connector.
      string ruleOperator="Or";
      
      if (blockConnectors!=null && Expressions!=null) {
        foreach (RuleExpression expression in Expressions) {
          // Expressions without outgoing connections are skipped; only the first target of each
          // expression is examined.
          if (expression.ConnectorsTo.Count<=0) continue;
          SvConnectorInfo target=expression.ConnectorsTo[0];
          SvConnectorsTo connector=blockConnectors.FirstOrDefault(c => c.ItemsConnecting.FirstOrDefault(i => i.Id == target.Id)!=null);
          if (
            connector != null && 
            connector.Type == DiagramTypesEnum.Connector
          ) {
            // The first matching connector decides the operator, and later expressions are not
            // examined.
            ruleOperator=connector.NextOperator;
            break;
          }
        }
      }
      
      return ruleOperator;
    }
     
    /// <summary>
    /// Occurs when property changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    
    /// <summary>
    /// Sets the changed.
    /// </summary>
    /// <param name="prop">Property.</param>
    protected void SetChanged(string prop) {
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(prop));
      }
    }
    
    /// <summary>
    /// Registers the on property changed.
    /// </summary>
    /// <param name="handler">Handler.</param>
    public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler) {
      // Ignore the PropertyChanged event for collection changed events due to validation
      if (LC.ValidatingApplication) return;
      // Removing any existing copy first keeps one subscription per handler when
      // registration is repeated.
      if (PropertyChanged != null) {
        UnregisterOnPropertyChanged(handler);
      }
      PropertyChanged += handler;
    }
    
    /// <summary>
    /// Unregisters the on property changed.
    /// </summary>
    /// <param name="handler">Handler.</param>
    public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler) {
      if (PropertyChanged != null) {
        // A copy of the invocation list is taken so the event can be modified inside the loop.
        Delegate[] dels=PropertyChanged.GetInvocationList();
        for (int i=0; i<dels.Length; i++) {
          Delegate del=dels[i];
          // Handlers are matched by method and target, so subscriptions of other instances with
          // the same method are kept.
          if (del.Method == handler.Method && del.Target == handler.Target) PropertyChanged -= (PropertyChangedEventHandler)del;
        }
      }
    }
    
    /// <summary>
    /// Occurs when property changing.
    /// </summary>
    public event PropertyChangingEventHandler PropertyChanging;
    
    /// <summary>
    /// Sets the changing.
    /// </summary>
    /// <param name="name">Name.</param>
    protected void SetChanging(string name) {
      if (PropertyChanging != null) {
        PropertyChanging(this, new PropertyChangingEventArgs(name));
      }
    }
    
    /// <summary>
    /// Sets the changing.
    /// </summary>
    /// <param name="args">Arguments.</param>
    protected void SetChanging(PHINotifyCollectionChangingEventArgs args) {
      if (PropertyChanging != null) {
        PropertyChanging(this, args);
      }
    }
    
    /// <summary>
    /// Registers the on property changing.
    /// </summary>
    /// <param name="handler">Handler.</param>
    public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler) {
      // Ignore the PropertyChanging event for collection changed events due to validation
      if (LC.ValidatingApplication) return;
      // Removing any existing copy first keeps one subscription per handler when
      // registration is repeated.
      if (PropertyChanging != null) {
        UnregisterOnPropertyChanging(handler);
      }
      PropertyChanging += handler;
    }
    
    /// <summary>
    /// Unregisters the on property changing.
    /// </summary>
    /// <param name="handler">Handler.</param>
    public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler) {
      if (PropertyChanging != null) {
        // A copy of the invocation list is taken so the event can be modified inside the loop.
        Delegate[] dels=PropertyChanging.GetInvocationList();
        for (int i=0; i<dels.Length; i++) {
          Delegate del=dels[i];
          // Handlers are matched by method and target, as in UnregisterOnPropertyChanged.
          if (del.Method == handler.Method && del.Target == handler.Target) PropertyChanging -= (PropertyChangingEventHandler)del;
        }
      }
    }
    
    private bool disposed;
    private bool disposingInProgress;
    
    /// <summary>
    /// Releases all resource used by the <see cref="Rule"/> object.
    /// </summary>
    /// <remarks>Call <see cref="Dispose"/> when you are finished using the <see cref="Rule"/>. The <see cref="Dispose"/> method leaves the
    /// <see cref="Rule"/> in an unusable state. After calling <see cref="Dispose"/>, you must release all references to the
    /// <see cref="Rule"/> so the garbage collector can reclaim the memory that the <see cref="Rule"/> was occupying.</remarks>
    public void Dispose() {
      if (disposed) return;
      Dispose(true);
      disposed = true;
    }
    
    /// <summary>
    /// Dispose the specified disposing.
    /// </summary>
    /// <param name="disposing">Disposing.</param>
    public void Dispose(bool disposing) {
      if (disposed || disposingInProgress) return;
      if (disposing) {
        // Each expression is disposed before the collection is cleared and released.
        if (_Expressions != null) {
          foreach (var e in _Expressions) e.Dispose(disposing);
          _Expressions.Clear();
          _Expressions = null;
        }
        _NextOperator = null;
      }
      disposed = true;
      disposingInProgress = false;
    }
    
    #endregion
    
    #region Constructors
    
    /// <summary>
    /// Expressions start empty and NextOperator starts as an empty string rather than null.
    /// </summary>
    public Rule() {
      _Expressions=new PHIObservableCollection();
      _NextOperator="";
    }
    #endregion
    
  }
}
