/*
 * Builds a serializable editor reference that records which runtime engine a message came from.
 * The static factory reads the engine's name, matches it exactly against a fixed set of names and
 * stores the matching RuntimeSource value in Source. Source is the only member this type adds to
 * EditorReference and is what the data contract carries.
 */
using Kernel.Engine;
using System.Runtime.Serialization;

namespace Kernel.Messages
{
    /// <summary>
    /// The contract name and namespace are part of the serialized form, so both ends must use the
    /// same values for a message to deserialize into this type.
    /// </summary>
    [DataContract(Name = "RuntimeReference", Namespace = "Kernel.Messages")]
    public class RuntimeReference : EditorReference
    {
        RuntimeSource _Source;
        [DataMember(Name = "Source")]
        public RuntimeSource Source
        {
            get { return _Source; }
            set { _Source = value; }
        }
        /// <summary>
        /// Always returns a new RuntimeReference, typed as the base class. A null engine and an
        /// engine with a null name both reach the empty-string case and get RuntimeSource.System,
        /// so callers need not check for null first.
        /// </summary>
        public static EditorReference GetEngineRuntimeReference(IEngine engine)
        {
            RuntimeReference reference = new RuntimeReference();
          
            // Turns both null cases into the empty string so that the switch needs only one case
            // for them.
            string engineName = engine != null ? engine.EngineName ?? "" : "";
            // Matching is exact and case-sensitive, so "driver" or "OPC  Client" with two spaces
            // matches nothing. An unmatched name throws nothing and leaves Source at
            // default(RuntimeSource).
            switch (engineName)
            {
                case "Driver":
                    {
                        reference.Source = RuntimeSource.Driver;
                        break;
                    }
                // Both the spaced name and the run-together name map to the advanced source. The
                // basic rule-based system further down accepts its two spellings the same way.
                case "Rule Based Advanced System":
                case "RuleBasedAdvancedSystem":
                    {
                        reference.Source = RuntimeSource.RuleBasedSystemAdvanced;
                        break;
                    }
                case "PI":
                    {
                        reference.Source = RuntimeSource.PI;
                        break;
                    }
                case "History":
                    {
                        reference.Source = RuntimeSource.History;
                        break;
                    }
                case "Trigger":
                    {
                        reference.Source = RuntimeSource.Trigger;
                        break;
                    }
                case "Report":
                    {
                        reference.Source = RuntimeSource.Reports;
                        break;
                    }
                case "Recipe":
                    {
                        reference.Source = RuntimeSource.Recipe;
                        break;
                    }
                case "Graphics":
                    {
                        reference.Source = RuntimeSource.Graphics;
                        break;
                    }
                case "FunctionLibrary":
                    {
                        reference.Source = RuntimeSource.FunctionLibrary;
                        break;
                    }
                case "OPC Client":
                    {
                        reference.Source = RuntimeSource.OPC;
                        break;
                    }
                case "OPC UA Server":
                    {
                        reference.Source = RuntimeSource.OPCUA_Server;
                        break;
                    }
                case "Rule Based System":
                case "RuleBasedSystem":
                    {
                        reference.Source = RuntimeSource.RuleBasedSystemBasic;
                        break;
                    }
                case "VXL":
                    {
                        reference.Source = RuntimeSource.VXL;
                        break;
                    }
                case "Alarms":
                    {
                        reference.Source = RuntimeSource.Alarm;
                        break;
                    }
                case "Database":
                    {
                        reference.Source = RuntimeSource.Database;
                        break;
                    }
                case "Service":
                    {
                        reference.Source = RuntimeSource.Service;
                        break;
                    }
                case "Tunneling":
                    {
                        reference.Source = RuntimeSource.Tunneling;
                        break;
                    }
                case "OPC UA Client":
                    {
                        reference.Source = RuntimeSource.OPCUA_Client;
                        break;
                    }
                case "OPC HDA Client":
                    {
                        reference.Source = RuntimeSource.OPCHDA;
                        break;
                    }
                // Reached for a null engine, a null name, or an engine that reports an empty name.
                case "":
                    {
                        reference.Source = RuntimeSource.System;
                        break;
                    }
            }
            return reference;
        }
    }
}
