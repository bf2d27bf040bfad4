namespace OPCHDAClientEngine
{
    /// <summary>
    /// Raised with the name of a dynamic vector that a read made grow (OPCHDAEngine.UpdateMTVDynamicEvent),
    /// for the views that show it.
    /// </summary>
    public delegate void UpdateMTVDynamicHandler(string tagName);
}
