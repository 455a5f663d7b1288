/*
 * Declares a single parameterless database setup call that returns a bool result.
 */
namespace FenleZa.LabEQIP.Common.Interfaces {
    public interface IDatabaseInitializer {
        bool Initialize();
    }
}
