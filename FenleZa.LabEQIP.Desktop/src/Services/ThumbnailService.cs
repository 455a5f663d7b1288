/*
 * Renders a UI element at its current size into a 96-DPI bitmap, crops the largest centred square
 * out of it for a thumbnail, and can write that square to a PNG file. GetThumbnail builds on
 * GetScreenshot, and SaveThumbnail builds on GetThumbnail.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FenleZa.LabEQIP.Desktop.Services;

namespace FenleZa.LabEQIP.Desktop.Services
{
    public class ThumbnailService : IThumbnailService
    {
        public BitmapSource GetScreenshot(UIElement source)
        {
            var height = source.RenderSize.Height;
            var width = source.RenderSize.Width;

            // RenderSize is truncated by the casts; 120.8 wide becomes 120 pixels.
            var resultBitmap = new RenderTargetBitmap((Int32)width, (Int32)height, 96d, 96d, PixelFormats.Pbgra32);
            var sourceBrush = new VisualBrush(source);
            var drawingVisual = new DrawingVisual();

            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                // Drawing through a VisualBrush into a rectangle at (0, 0) places the element at
                // the bitmap's origin.
                drawingContext.DrawRectangle(sourceBrush, null, new Rect(new Point(0, 0), new Point(width, height)));
            }

            resultBitmap.Render(drawingVisual);

            return resultBitmap;
        }

        public BitmapSource GetThumbnail(UIElement source)
        {
            var height = source.RenderSize.Height;
            var width = source.RenderSize.Width;

            Int32Rect rect;
            if (width > height)
            {
                var side = (Int32)height;
                // Example: 300 by 200 gives side 200 and left offset (300 - 200) / 2 = 50, so the
                // crop spans x 50 to 250 over the full height.
                rect = new Int32Rect((Int32)((width - side) / 2), 0, side, side);
            }
            else
            {
                var side = (Int32)width;
                rect = new Int32Rect(0, (Int32)((height - side) / 2), side, side);
            }

            var fullBitmap = GetScreenshot(source);
            return new CroppedBitmap(fullBitmap, rect);
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so nothing of a longer old file stays after
        /// the new PNG data. The cropped image is returned as well.
        /// </summary>
        public BitmapSource SaveThumbnail(UIElement source, String fileName)
        {
            var bitmapSource = GetThumbnail(source);

            // A single frame makes a single-image PNG.
            var thumbnail = BitmapFrame.Create(bitmapSource);

            var encoder = new PngBitmapEncoder { Frames = { thumbnail } };

            using (var stream = File.Open(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                encoder.Save(stream);
            }

            return bitmapSource;
        }
    }
}
