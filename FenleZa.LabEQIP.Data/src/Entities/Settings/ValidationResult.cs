/*
 * Carries the outcome of SettingsManager.Validate: whether the value passed and, when it did not,
 * the message to show.
 */
namespace FenleZa.LabEQIP.Data.Entities.Settings
{
    public class ValidationResult
    {
        public ValidationResult(bool isValid, string errorMessage = "")
        {
            IsValid = isValid;
            ErrorMessage = errorMessage;
        }

        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
    }
}
