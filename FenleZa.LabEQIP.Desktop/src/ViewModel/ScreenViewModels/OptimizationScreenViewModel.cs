/*
 * Runs a test-site optimization from a modal, fixed-size dialog. The constructor builds the
 * optimization service from the settings, calculations, cached sites and stored transit-time
 * overrides, subscribes to its progress events and lists the test types to choose from. The
 * command asks for a unique run name and saves a new run holding a copy of the current settings.
 * It then starts the asynchronous assignment for one or all test types, and OnCompleted reports
 * the outcome and closes the active window. The service's events feed the bound
 * TestTypeInProgress, SolveProgress and ProgressMessage properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Settings;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Classification;
using FenleZa.LabEQIP.Desktop.View.Windows;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
	public class OptimizationScreenViewModel : ScreenViewModelBase
	{
		readonly ISettingsManager _settingsManager;
		readonly IMasterDataCache _masterDataCache;
		/// <summary>
		/// Set to true once a run is saved and started, and cleared only by OnCompleted.
		/// </summary>
		bool _optimizationInProgress;

		readonly OptimizationService _optimizationService;
		private string _testTypeInProgress;
		private string _progressMessage;
		private int _solveProgress;

		public OptimizationScreenViewModel()
		{
			Title = StringResources.Optimization_Title;

			ShowDialog = true;
			CanResize = false;
			SizeToContent = true;

			RunName = GetNewName("Optimization");

			_settingsManager = SimpleIoc.Default.GetInstance<ISettingsManager>();
			_masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

			var calculations = SimpleIoc.Default.GetInstance<ICalculations>();
			// The service gets the cached site list and the transit-time overrides as read here,
			// when the dialog is created.
			_optimizationService = new OptimizationService(_settingsManager, calculations, _masterDataCache.GetFor<Site>(), CSObject<TransitTimeOverride, Int32>.List());
			_optimizationService.SolveProgressChanged += OptimizationServiceOnSolveProgressChanged;
			_optimizationService.TestTypeSolvingChanged += OptimizationServiceOnTestTypeSolvingChanged;

			OptimizationCommand = new RelayCommand(OptimizationCommandHandler);

			// The "All Test Types" bucket has no TestType and starts selected, so by default the
			// run covers every test type. The real types follow it, sorted by name.
			var buckets = new List<TestTypeBucket>()
				{
					new TestTypeBucket {IsSelected = true, Name = "All Test Types"}
				};
			buckets.AddRange(_masterDataCache
				.GetFor<TestType>()
				.OrderBy(t => t.Name)
				.Select(t => new TestTypeBucket {TestType = t, Name = t.Name}));

			TestTypes = buckets;
		}

		private void OptimizationServiceOnTestTypeSolvingChanged(object sender, TestTypeSolvingEventArgs args)
		{
			TestTypeInProgress = args.TestType;
		}

		private void OptimizationServiceOnSolveProgressChanged(object sender, SolveProgressEventArgs args)
		{
			SolveProgress = args.PercentComplete;
			ProgressMessage = args.Status;
		}

		public string RunName { get; set; }

		public ICommand OptimizationCommand { get; private set; }

		public bool OptimizationInProgress
		{
			get { return _optimizationInProgress; }
			private set
			{
				_optimizationInProgress = value;
				RaisePropertyChanged(() => OptimizationInProgress);
			}
		}

		public IEnumerable<TestTypeBucket> TestTypes { get; private set; }

		/// <summary>
		/// Returns the first bucket marked selected, or null if none is. The command treats null
		/// the same as the all-types bucket.
		/// </summary>
		public TestTypeBucket SelectedTestType {
			get { return TestTypes.FirstOrDefault(t => t.IsSelected); }
		}

		public string TestTypeInProgress
		{
			get { return _testTypeInProgress; }
			private set
			{
				_testTypeInProgress = value;
				RaisePropertyChanged(() => TestTypeInProgress);
			}
		}

		public string ProgressMessage
		{
			get { return _progressMessage; }
			private set
			{
				_progressMessage = value;
				RaisePropertyChanged(() => ProgressMessage);
			}
		}

		public int SolveProgress
		{
			get { return _solveProgress; }
			private set
			{
				_solveProgress = value;
				RaisePropertyChanged(() => SolveProgress);
			}
		}

		/// <summary>
		/// Reading this property cancels any optimization in progress, and it always allows
		/// closing.
		/// </summary>
		public override bool CanClose
		{
			get
			{
				_optimizationService.Cancel();
				return true;
			}
		}

		void OptimizationCommandHandler()
		{
			// AskAboutNewName returns null on cancel, so nothing is saved or started. RunName then
			// stays null, and the next prompt falls back to the Untitled text.
			RunName = AskAboutNewName(RunName);
			if (string.IsNullOrEmpty(RunName))
				return;

			OptimizationInProgress = true;

			// This is a deferred query, so the excluded-site filter runs when the service
			// enumerates it.
			var availableSites = CSObject<TestSitesInfo, Int32>.List().Where(ts => !ts.IsExcluded);

			var run = CSObject<OptimizationRun>.New();
			run.Name = RunName;
			run.Timestamp = DateTime.Now;
			// The settings are copied onto the run and saved before the assignment starts, so the
			// run keeps the parameters that were in effect at launch.
			StoreSettings(run);
			run.Save();

			// With the all-types bucket (whose TestType is null) or no selection, every cached
			// test type is optimized; otherwise only the chosen one is.
			if(SelectedTestType == null || SelectedTestType.TestType == null)
				_optimizationService.DoTestSiteAssignmentsAsync(
					OnCompleted,
					run, 
					availableSites,
					_masterDataCache.GetFor<TestType>().ToArray());
			else
				_optimizationService.DoTestSiteAssignmentsAsync(
					OnCompleted,
					run,
					availableSites,
					new[] { SelectedTestType.TestType });
		}

		/// <summary>
		/// Only one of the two speed properties is assigned, chosen by the unit setting; every
		/// other parameter is copied as it stands.
		/// </summary>
		private void StoreSettings(OptimizationRun run)
		{
			run.CircuityFactor = _settingsManager.Optimization_CircuityFactor;
			// The run holds the speed in km/h; under Miles the setting is in mph.
			if (_settingsManager.Optimization_UnitsOfMeasure == UnitsOfMeasure.Miles)
				run.TransportationSpeedInMiles = _settingsManager.Optimization_DefaultTransportationSpeed;
			else
				run.TransportationSpeed = _settingsManager.Optimization_DefaultTransportationSpeed;
			run.CutOff = _settingsManager.Optimization_CutOff;
			run.HivPrevalencePercent = _settingsManager.Optimization_HivPrevalencePercent;

			run.CD4PatientsOnTreatmentTestCount = _settingsManager.Optimization_CD4PatientsOnTreatmentTestCount;
			run.CD4PatientsOnPreTreatmentTestCount = _settingsManager.Optimization_CD4PatientsOnPreTreatmentTestCount;
			run.CD4UseCapacityConstraint = _settingsManager.Optimization_CD4UseCapacityConstraint;

			run.ViralLoadPatientsOnTreatmentTestCount = _settingsManager.Optimization_ViralLoadPatientsOnTreatmentTestCount;
			run.ViralLoadPatientsOnPreTreatmentTestCount = _settingsManager.Optimization_ViralLoadPatientsOnPreTreatmentTestCount;
			run.ViralLoadUseCapacityConstraint = _settingsManager.Optimization_ViralLoadUseCapacityConstraint;

			run.EIDPregnantWomenTestCount = _settingsManager.Optimization_EIDPregnantWomenTestCount;
			run.EIDUseCapacityConstraint = _settingsManager.Optimization_EIDUseCapacityConstraint;
		}

		/// <summary>
		/// The service receives this as its completion callback. A null message means success, and
		/// any other text is shown in the error box; the progress flag is cleared in both cases.
		/// </summary>
		private void OnCompleted(string errorMessage = null)
		{
			OptimizationInProgress = false;
			if (errorMessage == null)
				MessageBox.Show(StringResources.Optimization_Successful, Title);
			else
			{
				MessageBox.Show(string.Format(StringResources.DB_UpdatingErrorMessage, errorMessage),
								StringResources.Optimization);
			}

			// Closes the dialog.
			var activeWindow = UIHelper.GetActiveWindow();
			if (activeWindow != null)
				activeWindow.Close();
		}

		/// <summary>
		/// Tries "Optimization 1", "Optimization 2" and so on, and returns the first name no stored
		/// run has. With runs 1 and 2 present it returns "Optimization 3". Each attempt is one
		/// database lookup.
		/// </summary>
		private string GetNewName(string defaultName)
		{
			for (var i = 1; i < int.MaxValue; i++)
			{
				var name = string.Format("{0} {1}", defaultName, i);
				var model = CSObject<OptimizationRun>.ReadFirst("Name = @RunName", "@RunName", name);
				if(model == null)
					return name;
			}

			return string.Empty;
		}

		/// <summary>
		/// Keeps prompting until the name is unused. A taken name shows a notice and reopens the
		/// dialog with that name filled in. Returns null when the dialog result is false.
		/// </summary>
		private string AskAboutNewName(string defaultName = null)
		{
			var name = defaultName ?? StringResources.Untitled;
			var dialog = new InputDialog(StringResources.Optimization_SaveConfirmation, StringResources.Optimization_EnterNewName, name)
			{
				Owner = UIHelper.GetActiveWindow(),
				WindowStartupLocation = WindowStartupLocation.CenterOwner
			};

			if (dialog.ShowDialog() == false)
				return null;

			name = dialog.Answer;
			var optimizationRun = CSObject<OptimizationRun>.ReadFirst("Name = @RunName", "@RunName", name);
			if (optimizationRun != null)
			{
				MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Optimization_RunNameExists,
								StringResources.Optimization, MessageBoxButton.OK);
				return AskAboutNewName(name);
			}

			return name;
		}
	}

	/// <summary>
	/// One entry in the test-type list; a null TestType stands for all test types.
	/// </summary>
	public class TestTypeBucket
	{
		public TestType TestType { get; set; }
		public string Name { get; set; }
		public bool IsSelected { get; set; }
	}
}
