/*
 * Holds one import error: the row and column where it occurred, and its message.
 */
namespace FenleZa.LabEQIP.Desktop.Services.IOServices {
    
    public class FileImportError {

        public int Row { get; set; }

        public int Column { get; set; }

        public string Message { get; set; }
    }
}
