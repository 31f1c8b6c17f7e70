// Stand-in for the Lily.WebcamControl webcam control; there is no capture engine, so a snapshot is the control as it is drawn.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Expression.Encoder.Devices;

namespace Lily.WebcamControl
{
    public class Webcam : Control
    {
        public int FrameRate { get; set; }

        public System.Drawing.Size FrameSize { get; set; }

        public EncoderDevice VideoDevice { get; set; }

        public string ImageDirectory { get; set; }

        public void StartCapture()
        {
            if (VideoDevice == null) throw new InvalidOperationException("No video device is set.");
        }

        /// <summary>Saves the current frame as a PNG file in ImageDirectory and returns its path.</summary>
        public string TakeSnapshot()
        {
            if (string.IsNullOrEmpty(ImageDirectory) || !Directory.Exists(ImageDirectory))
                throw new DirectoryNotFoundException("The image directory does not exist: " + ImageDirectory);
            int width = Math.Max(1, FrameSize.Width), height = Math.Max(1, FrameSize.Height);
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
                dc.DrawRectangle(new VisualBrush(this), null, new Rect(0, 0, width, height));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            var path = Path.Combine(ImageDirectory, DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".png");
            using (var stream = File.Create(path))
                encoder.Save(stream);
            return path;
        }
    }
}
