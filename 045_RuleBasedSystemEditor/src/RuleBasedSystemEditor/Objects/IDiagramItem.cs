/*
 * Contract for a diagram block that combines identity, optional placement, outgoing connectors,
 * selection, run state and assertion data, with one method that runs the assertion expressions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Kernel.Collections;
using RuleBasedSystemAdvancedEngine.Classes;
using RuleBasedSystemEditor.Properties;

namespace RuleBasedSystemEditor.Objects {
  public interface IDiagramItem {
    // Readwrite properties
    Guid Id { get; set; }

    /// <summary>
    /// Nullable, so implementers can report that no position is set.
    /// </summary>
    Point? Position { get; set; }

    Size? Size { get; set; }

    PHIObservableCollection<SvConnectorInfo> ConnectorsTo { get; set; }

    bool IsSelected { get; set; }

    string GetBlockLabel();

    /// <summary>
    /// Both run-state flags are settable, so callers can clear them between runs.
    /// </summary>
    bool LastResult { get; set; }

    bool AlreadyExecuted { get; set; }

    string ItemType { get; }

    // AssertionVariables
    Dictionary<string, List<object>> AssertionVariables { get; set; }

    // Result
    List<AssertionParam> AssertionsResult { get; }

    // AssertionParams
    List<AssertionParam> AssertionParams { get; }

    void ExecuteAssertionsExpressions(object oParam);
  }
}
