/*
 * Progress report for the solver, deriving a rounded percentage from the current and total step
 * numbers.
 */
using System;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    public class SolveProgressEventArgs : EventArgs
    {
        public SolveProgressEventArgs(int currentStep, int totalSteps, string status)
        {
            CurrentStep = currentStep;
            TotalSteps = totalSteps;
            Status = status;

            // Example: step 2 of 5 gives 40. A total of 0 skips the division and leaves
            // PercentComplete at 0.
            if (totalSteps > 0)
                PercentComplete = (int)Math.Round(100.00 * currentStep / totalSteps);
        }

        public SolveProgressEventArgs(SolvingSteps solvingStep, string status) 
            : this((int)solvingStep, Enum.GetValues(typeof(SolvingSteps)).Length, status)
        {
        }

        public int CurrentStep { get; set; }
        public int TotalSteps { get; set;}
        public string Status { get; set; }
        public int PercentComplete { get; set; }
    }
}
