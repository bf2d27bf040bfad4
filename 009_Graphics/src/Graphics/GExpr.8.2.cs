/*
 * Copies a GExpr's property name and its accept-expression-value subscribers onto another GExpr,
 * so a clone keeps notifying the same handlers.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics {
  public partial class GExpr : INotifyPropertyChanged , INotifyPropertyChanging, ICloneable, IComparable, IGraphicProperty, ICommonProperty  
      , IDataErrorInfo, IDisposable , IEventHandler {

    #region IEventHandler

    public virtual void CloneValidationEvents(object oTargetObject) {
      var _oTargetObject = oTargetObject as GExpr;
      // A target that is not a GExpr is ignored, and nothing is copied.
      if (_oTargetObject != null) {
        //register this graphic object to other event of this object 
        _oTargetObject.PropertyName = this.PropertyName;
        if (acceptExpressionHandler != null) {
          // Each subscriber in the chain is passed to the target's own registration method, one at
          // a time.
          Delegate[] invList = acceptExpressionHandler.GetInvocationList();
          for (int i = 0; i < invList.Length; i++) {
            Delegate dlg = invList[i];
            if (!(dlg is AcceptExpressionValueHandler)) continue;
            _oTargetObject.RegisterOnAcceptExpressionValueEvent((AcceptExpressionValueHandler)dlg);
          }
        }
      }
    }

    #endregion

  }
}
