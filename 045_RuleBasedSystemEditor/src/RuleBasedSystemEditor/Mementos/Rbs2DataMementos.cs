/*
 * Each class is an undo/redo snapshot of one editable value on an element of an ArrayList,
 * addressed by its position in that list. Restore casts the element at the stored index to the
 * type it expects, records the element's current value in a new memento of the same class, writes
 * the saved value back, and returns the new memento. Calling Restore on the returned memento swaps
 * the values back, so the caller can move between undo and redo by calling Restore on each result
 * in turn. Facts, assertions and actions are overwritten in place with Copy, so the list keeps the
 * same object references, while the simpler values are plain property assignments.
 */
using RuleBasedSystemEditor.Controls;
using RuleBasedSystemEditor.Objects.Properties;
using RuleBasedSystemEditor.Properties;
using System;
using System.Collections;
using Action = RuleBasedSystemEditor.Properties.Action;

namespace RuleBasedSystemEditor.Mementos;

/// <summary>
/// Class for r2s rules set description memento.
/// </summary>
public class RbsRulesSetDescriptionMemento : RuleBasedSystemMemento
{
    private string desc;
    private readonly int i;

    public RbsRulesSetDescriptionMemento(int index, string description)
    {
        i = index;
        desc = description;
    }

    /// <summary>
    /// Swap step, for example: if this memento holds "old" and the view at index 2 shows "new", the
    /// view is set to "old" and the returned memento holds "new" for index 2. The element at i must
    /// be a RuleSetsView, or the cast throws InvalidCastException.
    /// </summary>
    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        var c = (RuleSetsView)target[i];
        // The current text is read before it is overwritten; otherwise the returned memento would
        // hold the restored value and could not reverse this call.
        var m = new RbsRulesSetDescriptionMemento(i, c.ptbDescription.Valor);
        c.ptbDescription.Valor = desc;
        return m;
    }
}

/// <summary>
/// Class for r2s trigger memento.
/// </summary>
public class RbsTriggerMemento : RuleBasedSystemMemento
{
    private string frequency;
    private readonly int i;

    public RbsTriggerMemento(int index, string frequency)
    {
        i = index;
        this.frequency = frequency;
    }

    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        var c = (RuleSetsView)target[i];
        // Same swap as the description memento, applied to the trigger control's TPNameTag string.
        var m = new RbsTriggerMemento(i, c.tpTrigger.TPNameTag);
        c.tpTrigger.TPNameTag = frequency;
        return m;
    }
}
/// <summary>
/// Class for r2s fact memento.
/// </summary>
public class RbsFactMemento : RuleBasedSystemMemento
{
    private Fact fact;
    private readonly int i;
    private int j;

    public RbsFactMemento(int index, int factIndex, Fact fact)
    {
        i = index;
        j = factIndex;
        this.fact = fact;
    }

    /// <summary>
    /// Here the target element is an RBSDocument, and j selects a fact inside its
    /// FactsConfig.Facts.
    /// </summary>
    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        var c = (RBSDocument)target[i];
        Fact s = c.FactsConfig.Facts[j];
        // The clone is taken before Copy changes the same fact object, so the returned memento
        // does not capture the value that is about to be restored.
        var m = new RbsFactMemento(i, j, s.Clone());

        // Copy writes into the existing fact instead of replacing the list entry, so every other
        // holder of that Fact reference sees the restored values.
        c.FactsConfig.Facts[j].Copy(fact);

        return m;
    }
}
/// <summary>
/// Class for r2s assertion memento.
/// </summary>
public class RbsAssertionMemento : RuleBasedSystemMemento
{
    private Assertion assertion;
    private readonly int i;
    private int j;

    public RbsAssertionMemento(int index, int factIndex, Assertion assertion)
    {
        i = index;
        j = factIndex;
        this.assertion = assertion;
    }

    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        // As with facts, i picks the RBSDocument and j picks an entry in
        // AssertionsConfig.Assertions, even though the constructor parameter for j is named
        // factIndex.
        var c = (RBSDocument)target[i];
        Assertion s = c.AssertionsConfig.Assertions[j];
        var m = new RbsAssertionMemento(i, j, s.Clone());

        c.AssertionsConfig.Assertions[j].Copy(assertion);

        return m;
    }
}
/// <summary>
/// Class for r2s action memento.
/// </summary>
public class RbsActionMemento : RuleBasedSystemMemento, IRbsActionRefreshViewMemento
{
    private Action action;
    private readonly int i;
    private int j;

    public RbsActionMemento(int index, int factIndex, Action action)
    {
        i = index;
        j = factIndex;
        this.action = action;
    }

    /// <summary>
    /// j indexes RulesConfig.Actions of the RBSDocument at position i.
    /// </summary>
    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        var c = (RBSDocument)target[i];
        Action s = c.RulesConfig.Actions[j];
        var m = new RbsActionMemento(i, j, s.Clone());

        // UpdateStatus runs on the saved action before its state is copied into the live action,
        // so the live action receives the state as it stands after that call. The saved action
        // itself is changed by this call.
        action.UpdateStatus();
        c.RulesConfig.Actions[j].Copy(action);

        return m;
    }
}


/// <summary>
/// Class for r2s memento.
/// </summary>
public class RbsIsEnabledMemento : RuleBasedSystemMemento
{
    private bool IsEnabled;
    private readonly int index;

    public RbsIsEnabledMemento(int index, bool isEnabled)
    {
        this.index = index;
        IsEnabled = isEnabled;
    }

    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        // From this class onward, each target element must be an RbsDocProperty. Each memento
        // swaps one wrapped value: Value for the bool and int fields, and Text for the string
        // fields.
        RbsDocProperty p = (RbsDocProperty)target[index];
        var m = new RbsIsEnabledMemento(index, p.IsEnabled.Value);
        p.IsEnabled.Value = IsEnabled;
        return m;
    }
}


/// <summary>
/// Class for r2s memento.
/// </summary>
public class RbsPriorityMemento : RuleBasedSystemMemento
{
    private int priority;
    private readonly int index;

    public RbsPriorityMemento(int index, int priority)
    {
        this.index = index;
        this.priority = priority;
    }

    /// <summary>
    /// Integer swap, for example: saved 5 and current 3 sets Priority to 5 and returns a memento
    /// holding 3.
    /// </summary>
    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        RbsDocProperty p = (RbsDocProperty)target[index];
        var m = new RbsPriorityMemento(index, p.Priority.Value);
        p.Priority.Value = priority;
        return m;
    }
}
/// <summary>
/// Class for r2s memento.
/// </summary>
public class RbsRuleDescriptionMemento : RuleBasedSystemMemento
{
    private string description;
    private readonly int index;

    public RbsRuleDescriptionMemento(int index, string description)
    {
        this.index = index;
        this.description = description;
    }

    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        RbsDocProperty p = (RbsDocProperty)target[index];
        var m = new RbsRuleDescriptionMemento(index, p.Description.Text);
        p.Description.Text = description;
        return m;
    }
}
/// <summary>
/// Class for r2s memento.
/// </summary>
public class RbsRuleFrequencyMemento : RuleBasedSystemMemento
{
    private int frequency;
    private readonly int index;

    public RbsRuleFrequencyMemento(int index, int frequency)
    {
        this.index = index;
        this.frequency = frequency;
    }

    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        RbsDocProperty p = (RbsDocProperty)target[index];
        // The returned memento holds the frequency that is about to be overwritten, following the
        // same swap as priority.
        var m = new RbsRuleFrequencyMemento(index, p.Frequency.Value);
        p.Frequency.Value = frequency;
        return m;
    }
}
/// <summary>
/// Class for r2s memento.
/// </summary>
public class RbsRuleTriggerMemento : RuleBasedSystemMemento
{
    private string trigger;
    private readonly int index;

    public RbsRuleTriggerMemento(int index, string trigger)
    {
        this.index = index;
        this.trigger = trigger;
    }

    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        RbsDocProperty p = (RbsDocProperty)target[index];
        var m = new RbsRuleTriggerMemento(index, p.Trigger.Text);
        p.Trigger.Text = trigger;
        return m;
    }
}
/// <summary>
/// Class for r2s memento.
/// </summary>
public class RbsRuleDatabasePrefixMemento : RuleBasedSystemMemento
{
    private string databasePrefix;
    private readonly int index;

    public RbsRuleDatabasePrefixMemento(int index, string databasePrefix)
    {
        this.index = index;
        this.databasePrefix = databasePrefix;
    }

    public override Memento.IMemento<ArrayList> Restore(ArrayList target)
    {
        RbsDocProperty p = (RbsDocProperty)target[index];
        // This is the last of the string swaps, and it works in the same way as Description and
        // Trigger.
        var m = new RbsRuleDatabasePrefixMemento(index, p.DatabasePrefix.Text);
        p.DatabasePrefix.Text = databasePrefix;
        return m;
    }
}
