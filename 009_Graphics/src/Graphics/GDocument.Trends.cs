namespace Graphics
{
    public partial class GDocument
    {
        /// <summary>
        /// True while the graphics engine caches the screen (GEngine sets it around the subscription of
        /// a cached screen); the trend then subscribes without reading its window's history at once.
        /// </summary>
        public bool IsCaching { get; set; }
    }
}
