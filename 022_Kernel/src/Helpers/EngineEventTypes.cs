namespace Kernel.Helpers
{
    /// <summary>
    /// The ids of the events an engine gets (IEvent.Id), as the OPC UA client engine (042) reads them:
    /// a write of an item's tag (OPCUAItem.Subscribe, id 1), its document's Enable changed (041
    /// OPCUADocument.Subscribe, id 2), a method call trigger (SubscribeTag, id 3); and as the report
    /// engine (066) names them: its trigger tag changed (RepEngine.TagSubscribe, id 1), its document's
    /// Enable changed (065 ReportDocument.Subscribe, id 2).
    /// </summary>
    public enum EngineEventTypes
    {
        engine_trigger_set = 1,
        doc_activated = 2,
        engine_start = 3,
        TagChanged = 1,
        Creation = 2,
    }
}
