namespace Kernel.Helpers
{
    /// <summary>
    /// What a video player's source is (Graphics' GVideoPlayer.VideoType), declared nowhere in the first
    /// commit and written from its callers: nothing; a video file; a network stream or camera
    /// (http, https, rtsp: played through VLC, and served to the web page as a stream); a YouTube link;
    /// and, for the web page, a video file the browser plays itself (mp4, webm).
    /// </summary>
    public enum VideoTypeEnum
    {
        None,
        VideoFile,
        WebCam,
        YouTube,
        HTML5,
        HTML5_webm,
    }
}
