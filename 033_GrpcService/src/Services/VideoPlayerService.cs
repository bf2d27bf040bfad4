/*
 * Plays a source URL through LibVLC and re-serves it over HTTP as an Ogg stream on a given port.
 * It can be driven by gRPC calls or by the static methods. Every path shares the one static
 * MediaPlayer, so Stop and Pause act on whatever the last start created, and a start must have run
 * first.
 */
using System.Linq;
using System.Globalization;
using Grpc.Core;
using Kernel.Helpers;
using GrpcProto.Protos;
using System.Threading.Tasks;
using System.IO;
using LibVLCSharp.Shared;

namespace GrpcService.Services;

public class VideoPlayerService : GrpcProto.Protos.VideoPlayer.VideoPlayerBase
{
    public delegate void NotifyPlayerStarted();

    private static Task? streamTask;
    private static MediaPlayer? mediaPlayer;

    public event NotifyPlayerStarted PlayerStarted;

    public VideoPlayerService()
    {
    }

    protected virtual void OnPlayerStarted()
    {
        // Copying the delegate into a local first means a handler removed on another thread
        // between the null check and the call cannot leave a null to invoke.
        NotifyPlayerStarted eventHandler = PlayerStarted;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler();
    }

    public static VLCState GetBrowserMediaPlayerState()
    {
        if (mediaPlayer == null)
        {
            return VLCState.NothingSpecial;
        }
        return mediaPlayer.State;
    }

    public override Task<StartReply> Start(StartRequest request, ServerCallContext context)
    {
        // Runs synchronously on the gRPC call thread, so the reply is sent only after Play has
        // been issued or the start was skipped.
        TranscodeAndStreamToHttp(request.SourceUrl, request.OutputPort, request.Audio);
        return Task.FromResult(new StartReply());
    }

    public override Task<StopReply> Stop(StopRequest request, ServerCallContext context)
    {
        mediaPlayer!.Stop();
        return Task.FromResult(new StopReply());
    }

    public override Task<PauseReply> Pause(PauseRequest request, ServerCallContext context)
    {
        mediaPlayer!.Pause();
        return Task.FromResult(new PauseReply());
    }

    public static void Start(string sourceUrl, string outputPort, bool enableAudio)
    {
        // Runs the same setup on a thread-pool thread, and streamTask keeps that task.
        streamTask = Task.Run(() => {
            TranscodeAndStreamToHttp(sourceUrl, outputPort, enableAudio);
        });
    }

    public static void Stop()
    {
        mediaPlayer!.Stop();
        streamTask!.Dispose();
    }

    public static void Pause()
    {
        mediaPlayer!.Pause();
        streamTask!.Dispose();
    }

    public static void TranscodeAndStreamToHttp(string sourceUrl, string outputPort, bool enableAudio)
    {
        // NumberStyles.None accepts only plain digits that fit 0–65535. For example, "8080"
        // passes, while "+8080" or "70000" returns without touching the player.
        if (!ushort.TryParse(outputPort, NumberStyles.None, CultureInfo.InvariantCulture, out _))
        {
            return;
        }

        string[] array;
        DirectoryInfo directoryInfo;
        string rootPath = Paths.InstallPath;
        string path = "libvlc";
        int size = System.IntPtr.Size;
        // IntPtr.Size is 4 only in a 32-bit process, which selects the matching native libvlc
        // folder.
        string text = ((size == 4) ? "win-x86" : "win-x64");
        directoryInfo = new DirectoryInfo(Path.Combine(rootPath, path, text));
        // If the same MRL is already playing, nothing changes. Otherwise a new LibVLC and
        // MediaPlayer replace the static reference.
        if (mediaPlayer != null && mediaPlayer.State == VLCState.Playing)
        {
            if (sourceUrl == mediaPlayer.Media?.Mrl)
            {
                return;
            }
        }
        Core.Initialize(directoryInfo.FullName);
        LibVLC libVLC = new LibVLC();
        mediaPlayer = new MediaPlayer(libVLC);

        // Transcodes to Theora at 800 kb/s and stereo 44.1 kHz Vorbis at 128 kb/s, muxed as Ogg at
        // path /stream on the given port.
        array = new string[3] { ":sout=#transcode{vcodec=theo,vb=800,acodec=vorb,ab=128,channels=2,samplerate=44100,scodec=none}:http{mux=ogg,dst=:" + outputPort + "/stream}", ":no-sout-all", ":sout-keep" };
        if (!enableAudio)
        {
            array = array.Append(":no-audio").ToArray();
            array = array.Append("--no-sout-audio").ToArray();
            array = array.Append("--no-sout-display-audio").ToArray();
        }

        mediaPlayer.Media = new Media(libVLC, sourceUrl, FromType.FromLocation, array);
        mediaPlayer.Play();
    }
}
