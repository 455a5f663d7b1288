/*
 * Names the stages of a solving run, from initializing to storing results.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
	public enum SolvingSteps
	{
		SolverInitializing,
		CalculatingDistances,
		CreatingEquations,
		SolvingEquations,
		StoringResults
    }
}
