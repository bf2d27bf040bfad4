/*
 * Holds an event document's enable setting as text and converts it into a logical expression named
 * after the document. After setting Enable, call UpdateEnableLogic so that the read-only
 * EnableLogic reflects the new text. Both members are serialized. Disposal disposes the expression
 * and clears both fields.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Diagnostics;
using Kernel.Logic;


namespace EventsEditor.EventKernel
{
    [DataContract(Namespace="EventsEditor.EventKernel", Name="EventsHeaderProperties")]
    public class EventsHeaderProperties : IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] // hide in codedom serialization
        [DataMember(Name="Enable")]
        string _origEnable; // later converted to _enableLogic

        [DataMember(Name="EnableLogic")]
        ILogicalExpr _enableLogic;

        public string Enable
        {
            get
            {
                return _origEnable;
            }
            set
            {
                _origEnable = value;
            }
        }

        public void UpdateEnableLogic(string docName) // convert from unicode bool to ILogicalExpre element
        {
            LogicalFactory logFact;

            logFact = new LogicalFactory();
            string newFuncId;

            // For example, a docName of "Main" gives the function id "Main_Enable".
            newFuncId = docName + "_" + "Enable";

            // An existing expression is reused when its FunctionName already matches, so repeated
            // calls only refresh its SourceCode.
            if (_enableLogic == null || _enableLogic.FunctionName != newFuncId)
            {
                _enableLogic = logFact.CreateExpr(newFuncId, false);
            }

            bool bKnownConst;
            // bool.TryParse ignores case, so "TRUE" is lowercased to "true". Any other text is
            // passed through unchanged as expression source.
            if (bool.TryParse(this.Enable, out bKnownConst))
            {
                _enableLogic.SourceCode = Enable.ToLower();
            }
            else
            {
                _enableLogic.SourceCode = this.Enable;
            }

            return;
        }

        public ILogicalExpr EnableLogic
        {
            get
            {
                return _enableLogic;
            }
        }

        #region Editor Messages helper
        public Kernel.Messages.EditorReference GetEditorReference()
        {
            // Callers must accept a null reference from this header.
            return null; // nothing to report reference
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool _disposed = false;
        protected virtual void Dispose(bool disposing)
        {
            if(_disposed) {
                return;
            }
            if(disposing) {
                _origEnable = null;
                if (_enableLogic != null)
                    _enableLogic.Dispose();
                _enableLogic = null;
            }
            _disposed = true;
        }


        public EventsHeaderProperties()
        {
            // UpdateEnableLogic turns this default into the expression source "true".
            _origEnable = "TRUE"; // by default always true !!
        }


        #endregion
    }

}
