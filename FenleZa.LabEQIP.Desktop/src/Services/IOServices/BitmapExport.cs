/*
 * Lets the user save a WPF bitmap frame as a PNG or JPEG file. Each public method picks an encoder
 * and a dialog filter and passes them to one shared routine, which asks for a path, writes the
 * frame and shows any failure in a message box.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Desktop.Core;
using Microsoft.Win32;

namespace FenleZa.LabEQIP.Desktop.Services.IOServices {
    public class BitmapExport : IBitmapExport {

        public void ExportToPng(BitmapFrame bitmapFrame) {
            ExportToFile(bitmapFrame, new PngBitmapEncoder(), "Png files (*.png)|*.png");
        }

        public void ExportToJpeg(BitmapFrame bitmapFrame) {
            ExportToFile(bitmapFrame, new JpegBitmapEncoder(), "Jpeg files (*.jpg)|*.jpg");
        }

        private void ExportToFile(BitmapFrame bitmapFrame, BitmapEncoder bitmapEncoder, string fileFilter) {
            try {
                var saveFileDialog = new SaveFileDialog { Filter = fileFilter };
                var result = saveFileDialog.ShowDialog();
                // Cancelling the dialog or leaving the name empty writes nothing. Each call builds
                // a fresh encoder, so its frame list holds only this frame.
                if (result == true && !string.IsNullOrEmpty(saveFileDialog.FileName)) {
                    bitmapEncoder.Frames.Add(bitmapFrame);
                    using (var fileStream = File.Open(saveFileDialog.FileName, FileMode.Create, FileAccess.ReadWrite)) {
                        bitmapEncoder.Save(fileStream);
                    }
                }
            } catch (Exception ex) {
                // Errors from the dialog, encoder or file are shown to the user and not rethrown,
                // so callers never see a failure.
                MessageBox.Show(UIHelper.GetActiveWindow(), String.Format(StringResources.Map_ExportError, ex.Message), StringResources.Map_Title);
            }
        }
    }
}
