namespace RuleBasedSystemEditor.Objects.Properties
{
    /// <summary>Marker of the rule-based system's property-grid objects (RbsDocProperty); it has no members.</summary>
    public interface IRbsPG
    {
    }
}
