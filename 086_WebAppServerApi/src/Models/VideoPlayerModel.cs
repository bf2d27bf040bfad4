namespace WebAppServerApi.Models
{
    /// <summary>
    /// Class VideoPlayerModel.
    /// </summary>
    public class VideoPlayerModel
    {
        /// <summary>
        /// Gets or sets the source URL.
        /// </summary>
        /// <value>The source URL.</value>
        public string sourceUrl { get; set; }
        /// <summary>
        /// Gets or sets the output port.
        /// </summary>
        /// <value>The output port.</value>
        public string outputPort { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VideoPlayerModel" /> is audio.
        /// </summary>
        /// <value><c>true</c> if audio; otherwise, <c>false</c>.</value>
        public bool audio { get; set; } = false;
    }

}
