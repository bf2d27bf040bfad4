using GrpcService.Services;
using Microsoft.AspNetCore.Mvc;
using WebAppServerApi.Models;
using System;
using System.Threading;


namespace WebAppServerApi.Controllers
{
    [ApiController, Route("[controller]")]
    public class VideoPlayerController : ControllerBase
    {
        private static VideoPlayerController myInstance;

        [HttpPost("StartVideoPlayer")]
        public bool StartVideoPlayer([FromBody] VideoPlayerModel model)
        {
            // A missing source is rejected before any waiting, so it never holds the request.
            if (String.IsNullOrEmpty(model.sourceUrl)) return false;

            // Due to what seemed to be a lack of response from libvlc prior to playing with control a media,
            // this thread wait will wait until the player is stopped to start it.
            int time = 0;
            while (true)
            {
                // If the player is already stopped, it starts at once with no sleep.
                if (VideoPlayerService.GetBrowserMediaPlayerState() == LibVLCSharp.Shared.VLCState.Stopped)
                    break;
                Thread.Sleep(500);

                time += 500;
                // Only sleep time is counted. The last poll runs at 60000 ms, then after one more
                // sleep (60500 ms) the request returns false without starting.
                if (time > 60000) return false;
            }

            VideoPlayerService.Start(model.sourceUrl, model.outputPort, model.audio);
            return true;
        }
        [HttpPost("StopVideoPlayer")]
        public bool StopVideoPlayer([FromBody] GraphicsModel model)
        {
            return true;
        }
    }

}
