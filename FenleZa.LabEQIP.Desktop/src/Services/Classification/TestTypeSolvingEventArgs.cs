/*
 * Carries the name of a test type to event handlers as a settable string.
 */
using System;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    public class TestTypeSolvingEventArgs : EventArgs
    {
        public TestTypeSolvingEventArgs(string testType)
        {
            TestType = testType;
        }

        public string TestType { get; set; }
    }
}
