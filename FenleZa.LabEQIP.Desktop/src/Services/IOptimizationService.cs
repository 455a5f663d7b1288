/*
 * Starts an asynchronous test-site assignment for a run, its sites and its test types. onCompleted
 * receives a string, and Cancel stops the work in progress.
 */
using System;
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.Services
{
	public interface IOptimizationService
	{
		void Cancel();

		void DoTestSiteAssignmentsAsync(Action<string> onCompleted, OptimizationRun run,
			IEnumerable<TestSitesInfo> testSites, params TestType[] testTypes);
	}
}
