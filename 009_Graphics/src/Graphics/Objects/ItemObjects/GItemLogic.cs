using System.Runtime.Serialization;
using Kernel.Engine;
using Kernel.Logic;

namespace Graphics.Objects.ItemObjects
{
    /// <summary>
    /// A mouse script of a multi-tag viewer cell: declared nowhere in the first commit (GLogic names it as
    /// a KnownType, the studio's column editor opens it with the header "(ref object val, int index)"),
    /// written from its callers. Its unit is the Kernel's GLogicalUnitItem, whose function takes the
    /// row's value by reference and the row's index.
    /// </summary>
    [DataContract(Name = "GItemLogic", Namespace = "Graphics.Objects.ItemObjects")]
    public class GItemLogic : GLogic
    {
        public const string Parameters = "(ref object val, int index)";

        protected override void createLogicalUnit()
        {
            if (_fact == null)
                _fact = new LogicalFactory();

            string parentName = (_container as AbstractItemGraphicObject)?.ParentObject?.Name?.Text;

            _lunit = string.IsNullOrEmpty(m_sFunctionName)
                ? _fact.CreateGUnitWithParameters(parentName, Parameters)
                : _fact.CreateGUnitWithParameters(parentName, m_sFunctionName, Parameters);
            m_sFunctionName = _lunit.FunctionName;
        }

        /// <summary>
        /// Runs the script on the engine of the cell's screen with the row's value and index (the
        /// function's parameters: val, index, then the unit itself). True when the script gave val
        /// another value.
        /// </summary>
        public bool Execute(IEngine engine, ref object val, int index)
        {
            if (LogicalUnit == null || !HasCode)
                return false;

            if (!LogicalUnit.IsSubscribed && engine != null && _container is Editors.AbstractPropertyContainer cell)
                LogicalUnit.Subscribe(engine, cell, cell.GetLogicID(LogicalUnit), true);

            object[] args = { val, index, LogicalUnit };
            LogicalUnit.Execute(args);
            if (Equals(args[0], val))
                return false;
            val = args[0];
            return true;
        }

        public new object Clone()
        {
            GItemLogic clone = new GItemLogic();
            clone.Code = Code;
            clone.m_bHasError = m_bHasError;
            return clone;
        }
    }
}
