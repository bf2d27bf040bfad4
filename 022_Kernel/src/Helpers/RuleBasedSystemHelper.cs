/*
 * Keeps one public static multicast delegate for each flowchart and assertion event, and gives
 * each a register and unregister method that work the same way. Registering does nothing while
 * LogicalCompiler.ValidatingApplication is true. Otherwise it first removes every existing entry
 * whose target method equals the handler's method, then appends the handler, so each method
 * appears at most once. Unregistering matches by method alone, ignores the target object, and is
 * not gated by the validation flag. A field stays null until a handler is registered, and becomes
 * null again when its last entry is removed.
 */
using System;

using Kernel.Logic;

namespace Kernel.Helpers
{
    public abstract partial class RuleBasedSystemHelper
    {
        #region Events

        #region Flowchart

        /// <summary>
        /// Holds the combined handlers for running one flowchart; it is null whenever the list is
        /// empty.
        /// </summary>
        public static RunFlowchart RunFlowchartEvent;
        /// <summary>
        /// Re-registering a method moves it to the end of the call order. For example, the list
        /// [a.M, b.M, c.N] plus a handler for M becomes [c.N, handler], because both M entries go
        /// before the append.
        /// </summary>
        public static void RegisterRunFlowchartEvent(RunFlowchart handler) {
            // While the application is being validated, the call is skipped and the existing list
            // is left unchanged.
            if (!LogicalCompiler.ValidatingApplication) { 
                if (RunFlowchartEvent == null) { 
                    RunFlowchartEvent += handler;
                 }
                else { 
                    // Removing first is what stops the same method being added twice, since += on
                    // its own would append a duplicate.
                    UnregisterRunFlowchartEvent(handler); 
                    RunFlowchartEvent += handler;
                 }

            } return; }

        /// <summary>
        /// Matching uses Delegate.Method only, so handlers bound to different instances of the same
        /// method all match and are all removed.
        /// </summary>
        public static void UnregisterRunFlowchartEvent(RunFlowchart handler) {
            if (RunFlowchartEvent != null) {
                // GetInvocationList returns a separate array, so the loop can keep going safely
                // while -= reassigns the field.
                Delegate[] dels = RunFlowchartEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++) {
                    Delegate del = dels[i];
                    // Anonymous methods and lambdas compile to a method per declaration site, so
                    // every delegate made from the same lambda counts as a match here.
                    if (del.Method == handler.Method) { 
                        // The cast is needed because -= on the field needs the field's delegate
                        // type, and the array holds plain Delegate values.
                        RunFlowchartEvent -= (RunFlowchart)del;
                     } 
                } 
            } return; }

        /// <summary>
        /// Holds the handlers for running every flowchart, and follows the same register rules as
        /// RunFlowchartEvent.
        /// </summary>
        public static RunAllFlowcharts RunAllFlowchartsEvent;
        public static void RegisterRunAllFlowchartsEvent(RunAllFlowcharts handler) {
            if (!LogicalCompiler.ValidatingApplication) {
                if (RunAllFlowchartsEvent == null) { RunAllFlowchartsEvent += handler; }
                else { UnregisterRunAllFlowchartsEvent(handler); RunAllFlowchartsEvent += handler; }

            } return; }

        /// <summary>
        /// With no entries the field stays null, and the method does nothing.
        /// </summary>
        public static void UnregisterRunAllFlowchartsEvent(RunAllFlowcharts handler) {
            if (RunAllFlowchartsEvent != null) {
                Delegate[] dels = RunAllFlowchartsEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++) {
                    Delegate del = dels[i];
                    if (del.Method == handler.Method) { RunAllFlowchartsEvent -= (RunAllFlowcharts)del; } 
                } 
            } return; }

        /// <summary>
        /// Holds the handlers for stopping one flowchart, with the same one-entry-per-method rule.
        /// </summary>
        public static StopFlowchart StopFlowchartEvent;
        public static void RegisterStopFlowchartEvent(StopFlowchart handler) {
            if (!LogicalCompiler.ValidatingApplication) { 
                if (StopFlowchartEvent == null) { StopFlowchartEvent += handler; }
                else { UnregisterStopFlowchartEvent(handler); StopFlowchartEvent += handler; }

            } return; }

        public static void UnregisterStopFlowchartEvent(StopFlowchart handler) {
            if (StopFlowchartEvent != null) {
                Delegate[] dels = StopFlowchartEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++) {
                    Delegate del = dels[i];
                    if (del.Method == handler.Method) { StopFlowchartEvent -= (StopFlowchart)del; } 
                } 
            } return; }

        /// <summary>
        /// Holds the handlers for stopping every flowchart.
        /// </summary>
        public static StopAllFlowcharts StopAllFlowchartsEvent;
        public static void RegisterStopAllFlowchartsEvent(StopAllFlowcharts handler) {
            if (!LogicalCompiler.ValidatingApplication) {
                if (StopAllFlowchartsEvent == null) { StopAllFlowchartsEvent += handler; }
                else { UnregisterStopAllFlowchartsEvent(handler); StopAllFlowchartsEvent += handler; }

            } return; }

        public static void UnregisterStopAllFlowchartsEvent(StopAllFlowcharts handler) {
            if (StopAllFlowchartsEvent != null) {
                Delegate[] dels = StopAllFlowchartsEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++) {
                    Delegate del = dels[i];
                    if (del.Method == handler.Method) { StopAllFlowchartsEvent -= (StopAllFlowcharts)del; } 
                } 
            } return; }

        #endregion

        #region Assertions

        /// <summary>
        /// Holds the handlers for resetting assertions. The register and unregister pairs in this
        /// region repeat the flowchart pattern.
        /// </summary>
        public static ResetAssertions ResetAssertionsEvent;
        public static void RegisterResetAssertionsEvent(ResetAssertions handler) {
            if (!LogicalCompiler.ValidatingApplication) {
                if (ResetAssertionsEvent == null) { ResetAssertionsEvent += handler; }
                else { UnregisterResetAssertionsEvent(handler); ResetAssertionsEvent += handler; }

            } return; }

        public static void UnregisterResetAssertionsEvent(ResetAssertions handler) {
            if (ResetAssertionsEvent != null) {
                Delegate[] dels = ResetAssertionsEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++) {
                    Delegate del = dels[i];
                    if (del.Method == handler.Method) { ResetAssertionsEvent -= (ResetAssertions)del; } 
                } 
            } return; }

        /// <summary>
        /// Holds the handlers for inserting assertions, with at most one entry per method.
        /// </summary>
        public static InsertAssertions InsertAssertionsEvent;
        public static void RegisterInsertAssertionsEvent(InsertAssertions handler) {
            if (!LogicalCompiler.ValidatingApplication) {
                if (InsertAssertionsEvent == null) { InsertAssertionsEvent += handler; }
                else { UnregisterInsertAssertionsEvent(handler); InsertAssertionsEvent += handler; }

            } return; }

        public static void UnregisterInsertAssertionsEvent(InsertAssertions handler) {
            if (InsertAssertionsEvent != null) {
                Delegate[] dels = InsertAssertionsEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++) {
                    Delegate del = dels[i];
                    if (del.Method == handler.Method) { InsertAssertionsEvent -= (InsertAssertions)del; } 
                }

            } return; }

        /// <summary>
        /// Holds the handlers for deleting assertions.
        /// </summary>
        public static DeleteAssertions DeleteAssertionsEvent;
        public static void RegisterDeleteAssertionsEvent(DeleteAssertions handler) {
            if (!LogicalCompiler.ValidatingApplication) {
                if (DeleteAssertionsEvent == null) { DeleteAssertionsEvent += handler; }
                else { UnregisterDeleteAssertionsEvent(handler); DeleteAssertionsEvent += handler; }
            } return; }

        public static void UnregisterDeleteAssertionsEvent(DeleteAssertions handler) {
            if (DeleteAssertionsEvent != null) {
                Delegate[] dels = DeleteAssertionsEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++) {
                    Delegate del = dels[i];
                    if (del.Method == handler.Method) { DeleteAssertionsEvent -= (DeleteAssertions)del; } 
                } 
            } return; }

        /// <summary>
        /// Holds the handlers for getting assertions. Its unregister method has a singular name,
        /// UnregisterGetAssertionEvent, and the register method calls it by that name.
        /// </summary>
        public static GetAssertions GetAssertionsEvent;
        public static void RegisterGetAssertionsEvent(GetAssertions handler) {
            if (!LogicalCompiler.ValidatingApplication) {
                if (GetAssertionsEvent == null) { GetAssertionsEvent += handler; }
                else { UnregisterGetAssertionEvent(handler); GetAssertionsEvent += handler; }
            } return; }

        /// <summary>
        /// Works the same as the other unregister methods: it does nothing when the field is null,
        /// and otherwise removes every entry whose method matches.
        /// </summary>
        public static void UnregisterGetAssertionEvent(GetAssertions handler) {
            if (GetAssertionsEvent != null) {
                Delegate[] dels = GetAssertionsEvent.GetInvocationList();
                for (int i = 0; i < dels.Length; i++) {
                    Delegate del = dels[i];
                    if (del.Method == handler.Method) { GetAssertionsEvent -= (GetAssertions)del; }
                } 
            } return; }

        #endregion

        #endregion



    }
}
