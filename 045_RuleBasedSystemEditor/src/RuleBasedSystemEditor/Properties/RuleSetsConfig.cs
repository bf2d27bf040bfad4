/*
 * Holds one rule set's settings (description, frequency, trigger, an enable expression and
 * aggregate functions) as a data contract that can be serialized and edited with change
 * notification. Each setter raises PropertyChanging, stores the value and then raises
 * PropertyChanged, and the Enable setter also rewrites the source of the enable expression. Build
 * compiles that expression into a DLL through a compiler from the shared static factory and loads
 * it. EnableChanged then evaluates the expression and caches the result, which IsEnable reads only
 * when Enable is not a plain true or false literal.
 */
using Kernel.Collections;
using Kernel.Engine;
using Kernel.Logic;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace RuleBasedSystemEditor.Properties
{
    /// <summary>
    /// KnownType lets the serializer read and write the ILogicalExpr field when its runtime type is
    /// LogicalExpr.
    /// </summary>
    [KnownType(typeof(LogicalExpr))]
    [DataContract(Name = "RuleSetsConfig", Namespace = "RuleBasedSystemEditor.Properties")]
    public class RuleSetsConfig : INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// Only fields marked DataMember are serialized; _isEnabled, _compiler and the dispose
        /// flags start at their defaults after deserialization.
        /// </summary>
        [DataMember(Name = "Description")]
        private string _description;

        [DataMember(Name = "Frequency")]
        private int _frequency;

        [DataMember(Name = "Trigger")]
        private string _trigger;

        [DataMember(Name = "Type")]
        private int _type;

        [DataMember(Name = "Enable")]
        private string _enable;

        [DataMember(Name = "EnableLogic")]
        private ILogicalExpr _enableLogic;

        [DataMember(Name = "AggregateFunctions")]
        private List<AggregateFunction> _aggregateFunctions;

        /// <summary>
        /// Cached result of the last EnableChanged call; it stays false until that method runs.
        /// </summary>
        private bool _isEnabled;
        /// <summary>
        /// Created once in the static constructor and shared by every instance for building
        /// expressions and compilers.
        /// </summary>
        private static LogicalFactory _factory;
        private ILogicalCompiler _compiler;
        private bool _disposed;
        private bool _disposing;

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    SetChanging("RuleSetsDescription");
                    _description = value;
                    SetChanged("Description");
                }
            }
        }

        public int Frequency
        {
            get
            {
                return _frequency;
            }
            set
            {
                if (_frequency != value)
                {
                    SetChanging("Frequency");
                    _frequency = value;
                    SetChanged("Frequency");
                }
            }
        }

        public string Trigger
        {
            get
            {
                return _trigger;
            }
            set
            {
                if (_trigger != value)
                {
                    SetChanging("Trigger");
                    _trigger = value;
                    SetChanged("Trigger");
                }
            }
        }

        /// <summary>
        /// Nothing in this class assigns _type except the serializer through its data member, so a
        /// constructed instance reports 0.
        /// </summary>
        public int Type => _type;

        public string Enable
        {
            get
            {
                // A null Enable reads as "", so IsEnable and UpdateEnableLogic never call methods
                // on null.
                if (_enable != null)
                {
                    return _enable;
                }

                return "";
            }
            set
            {
                if (_enable != value)
                {
                    SetChanging("Enable");
                    _enable = value;
                    // The expression source is updated before Changed is raised, so listeners
                    // already see the new source.
                    UpdateEnableLogic();
                    SetChanged("Enable");
                }
            }
        }

        public List<AggregateFunction> AggregateFunctions
        {
            get
            {
                // The list is created on first read, so this getter never returns null, even after
                // Dispose has cleared the field.
                if (_aggregateFunctions == null)
                {
                    _aggregateFunctions = new List<AggregateFunction>();
                }

                return _aggregateFunctions;
            }
        }

        private void UpdateEnableLogic()
        {
            // After disposal the expression is not recreated.
            if (_disposed)
            {
                return;
            }

            if (_enableLogic == null)
            {
                _enableLogic = _factory.CreateExpr();
            }

            bool c;
            // bool.TryParse ignores case, so "TRUE" becomes source "true"; any other text, e.g. "A
            // > 3", is passed through unchanged.
            if (bool.TryParse(Enable, out c))
            {
                _enableLogic.SourceCode = Enable.ToLower();
            }
            else
            {
                _enableLogic.SourceCode = Enable;
            }
        }

        public void EnableChanged()
        {
            // Evaluates with a null argument and needs _enableLogic to exist, which happens after
            // Enable is set, Build runs or deserialization finishes.
            _isEnabled = _enableLogic.Execute<bool>(null);
        }

        public bool IsEnable
        {
            get
            {
                // Literal checks ignore case, so "False" gives false without evaluating; any other
                // text uses the cached result.
                if (Enable.ToUpper().Equals("TRUE"))
                {
                    return true;
                }

                if (Enable.ToUpper().Equals("FALSE"))
                {
                    return false;
                }

                return _isEnabled;
            }
        }

        public bool Build(bool isRuntime, string name, string folder)
        {
            // A new compiler is made on each call and the enable expression is its only unit.
            _compiler = _factory.CreateCompiler(true);
            _compiler.GenerateDll = true;
            UpdateEnableLogic();
            _compiler.Units.Add(_enableLogic);
            // Spaces are removed before the name forms the DLL file name, e.g. "Rule Set 1"
            // becomes "RuleSet1".
            name = name.Replace(" ", "");
            _compiler.Name = name;
            _compiler.Path = folder;
            // At runtime an existing DLL with the matching name in the folder is loaded without
            // recompiling; outside runtime it is always compiled.
            if (!isRuntime || !File.Exists(Path.Combine(folder, "SmartView.CustomLogic." + name) + ".dll"))
            {
                _compiler.Compile(false);
            }

            return _compiler.Load();
        }

        public void Subscribe(IEngine eng, object data, int id, bool activate)
        {
            // Does nothing until the enable expression has been created.
            _enableLogic?.Subscribe(eng, data, id, activate);
        }

        /// <summary>
        /// The returned compiler is not stored in _compiler, so Dispose does not release it; null
        /// is returned when no factory exists.
        /// </summary>
        public ILogicalCompiler CreateCompiler()
        {
            LogicalFactory result = _factory;
            if (result == null)
            {
                return null;
            }

            return result.CreateCompiler(true);
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so an expression absent from the
        /// stream is rebuilt here from Enable.
        /// </summary>
        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            if (_enableLogic == null)
            {
                UpdateEnableLogic();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetChanged(string prop)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            // While LogicalCompiler.ValidatingApplication is true, no handler is attached at all.
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            // Handlers with the same method and target are removed first, so registering the same handler
            // twice never makes it run twice.
            if (PropertyChanged != null)
            {
                UnregisterOnPropertyChanged(handler);
            }

            PropertyChanged += handler;
        }

        public void UnregisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            if (PropertyChanged == null)
            {
                return;
            }

            // GetInvocationList gives a snapshot array, so removing handlers inside the loop does
            // not change what is iterated, and every matching copy is removed.
            Delegate[] array = PropertyChanged.GetInvocationList();
            for (int i = 0; i < array.Length; i++)
            {
                Delegate @delegate = array[i];
                // Matching is by method and target, so delegates bound to other targets with the
                // same method are kept.
                if (@delegate.Method == handler.Method && Equals(@delegate.Target, handler.Target))
                {
                    PropertyChanged -= (PropertyChangedEventHandler)@delegate;
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SetChanging(string name)
        {
            if (PropertyChanging == null)
            {
                return;
            }

            PropertyChangingEventArgs args = new PropertyChangingEventArgs(name);
            PropertyChanging(this, args);
        }

        /// <summary>
        /// Passes collection-changing details through the same PropertyChanging event, so that args
        /// type must derive from PropertyChangingEventArgs.
        /// </summary>
        protected void SetChanging(PHINotifyCollectionChangingEventArgs args)
        {
            if (PropertyChanging == null)
            {
                return;
            }

            PropertyChanging(this, args);
        }

        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            // Same rule as RegisterOnPropertyChanged: the same handler is attached at most once.
            if (LogicalCompiler.ValidatingApplication)
            {
                return;
            }

            if (PropertyChanging != null)
            {
                UnregisterOnPropertyChanging(handler);
            }

            PropertyChanging += handler;
        }

        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (PropertyChanging == null)
            {
                return;
            }

            Delegate[] array = PropertyChanging.GetInvocationList();
            for (int i = 0; i < array.Length; i++)
            {
                Delegate @delegate = array[i];
                if (@delegate.Method == handler.Method && Equals(@delegate.Target, handler.Target))
                {
                    PropertyChanging -= (PropertyChangingEventHandler)@delegate;
                }
            }
        }

        public void Dispose(bool disposing)
        {
            // Repeated calls return at once, so each owned object is disposed only once.
            if (_disposed)
            {
                return;
            }

            if (_disposing)
            {
                return;
            }

            // With disposing false, nothing is released and the instance is only marked disposed.
            if (disposing)
            {
                _trigger = null;
                _enable = null;
                _description = null;
                if (_aggregateFunctions != null)
                {
                    foreach (AggregateFunction function in _aggregateFunctions)
                    {
                        // Each aggregate function is disposed before the list is cleared and
                        // dropped.
                        function.Dispose(disposing);
                    }

                    _aggregateFunctions.Clear();
                    _aggregateFunctions = null;
                }

                if (_enableLogic != null)
                {
                    _enableLogic.Dispose();
                    _enableLogic = null;
                }

                if (_compiler != null)
                {
                    _compiler.Dispose();
                    _compiler = null;
                }
            }

            _disposed = true;
            _disposing = false;
        }

        public RuleSetsConfig()
        {
            // Enable starts as "TRUE", so IsEnable is true without any evaluation, and the
            // expression object is not created until first needed.
            _description = "";
            _frequency = 1000;
            _trigger = "";
            _enable = "TRUE";
        }

        static RuleSetsConfig()
        {
            // Runs once before first use of the type, so every instance sees a non-null factory.
            _factory = new LogicalFactory();
        }
    }
}
