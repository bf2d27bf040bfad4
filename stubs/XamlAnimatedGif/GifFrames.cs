// Stands in for XamlAnimatedGif: the decoded frames of an image. A GIF's frames are drawn, each at its
// place, onto a canvas of the image's logical screen size, honouring each frame's disposal method, so
// every frame held here is a whole picture; other formats give their first frame alone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace XamlAnimatedGif
{
    internal sealed class GifFrames
    {
        /// <summary>
        /// Shown for a frame whose delay is under two hundredths of a second, as browsers do.
        /// </summary>
        private static readonly TimeSpan DefaultDelay = TimeSpan.FromMilliseconds(100);

        private GifFrames(List<ImageSource> frames, List<TimeSpan> delays)
        {
            Frames = frames;
            Delays = delays;
        }

        public IList<ImageSource> Frames { get; }

        public IList<TimeSpan> Delays { get; }

        public static GifFrames Load(Uri uri)
        {
            return Load(BitmapDecoder.Create(uri, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad));
        }

        public static GifFrames Load(Stream stream)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            return Load(BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad));
        }

        private static GifFrames Load(BitmapDecoder decoder)
        {
            List<ImageSource> frames = new List<ImageSource>();
            List<TimeSpan> delays = new List<TimeSpan>();

            if (!(decoder is GifBitmapDecoder) || decoder.Frames.Count < 2)
            {
                BitmapFrame single = decoder.Frames[0];
                single.Freeze();
                frames.Add(single);
                delays.Add(DefaultDelay);
                return new GifFrames(frames, delays);
            }

            int width = Query(decoder.Metadata as BitmapMetadata, "/logscrdesc/Width", decoder.Frames[0].PixelWidth);
            int height = Query(decoder.Metadata as BitmapMetadata, "/logscrdesc/Height", decoder.Frames[0].PixelHeight);
            Rect screen = new Rect(0, 0, width, height);
            // The canvas the next frame is drawn onto; null is the empty (transparent) canvas.
            BitmapSource canvas = null;

            foreach (BitmapFrame frame in decoder.Frames)
            {
                BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
                Rect place = new Rect(Query(metadata, "/imgdesc/Left", 0), Query(metadata, "/imgdesc/Top", 0),
                                      frame.PixelWidth, frame.PixelHeight);
                int delay = Query(metadata, "/grctlext/Delay", 0);
                int disposal = Query(metadata, "/grctlext/Disposal", 0);

                BitmapSource whole = Render(screen, dc =>
                {
                    if (canvas != null)
                        dc.DrawImage(canvas, screen);
                    dc.DrawImage(frame, place);
                });
                frames.Add(whole);
                delays.Add(delay < 2 ? DefaultDelay : TimeSpan.FromMilliseconds(delay * 10));

                if (disposal == 2)
                {
                    // Restore to background: the frame's area is cleared before the next frame.
                    BitmapSource before = canvas;
                    canvas = before == null ? null : Render(screen, dc =>
                    {
                        dc.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(screen), new RectangleGeometry(place)));
                        dc.DrawImage(before, screen);
                        dc.Pop();
                    });
                }
                else if (disposal != 3)
                {
                    // Disposal 3 (restore to previous) keeps the canvas as it was before this frame.
                    canvas = whole;
                }
            }

            return new GifFrames(frames, delays);
        }

        private static BitmapSource Render(Rect screen, Action<DrawingContext> draw)
        {
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                draw(dc);
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)screen.Width, (int)screen.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            bitmap.Freeze();
            return bitmap;
        }

        private static int Query(BitmapMetadata metadata, string query, int fallback)
        {
            try
            {
                object value = metadata?.GetQuery(query);
                return value == null ? fallback : Convert.ToInt32(value);
            }
            catch (NotSupportedException)
            {
                return fallback;
            }
        }
    }
}
