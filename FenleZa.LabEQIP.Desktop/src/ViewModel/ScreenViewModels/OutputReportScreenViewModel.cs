/*
 * Shows a side-by-side report of two networks, drawn from the current network and the saved
 * optimization runs, filtered by test type. Setting SelectedTestType drives everything: it
 * rebuilds the network list with totals for that type and selects the current network on the left
 * and the last run on the right. Each selection setter then picks a map layer and refreshes both
 * the totals comparison and the layer comparison. The test-type list starts with an "All" entry
 * whose null type means no filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.ViewModel.OutputReport;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
	public class OutputReportScreenViewModel : ScreenViewModelBase, IOutputReport
	{
		private readonly IOutputReportService _outputReportService;
		private readonly IMasterDataCache _masterDataCache;

		/// <summary>
		/// Both sides share a single current-network layer, while each side has its own
		/// optimization layer, so two runs can be shown at once.
		/// </summary>
		private readonly OutputReportCurrentNetworkMapLayerViewModel _currentNetworkMapLayer;
		private readonly OutputReportOptimizationNetworkMapLayerViewModel _optimizationNetworkMapLayer1;
		private readonly OutputReportOptimizationNetworkMapLayerViewModel _optimizationNetworkMapLayer2;

		private IEnumerable<OutputReportComparisonItem> _comparisonItems;
		private INetworkTotals _selectedNetwork1;
		private INetworkTotals _selectedNetwork2;
		private TestType _selectedTestType;

		public OutputReportScreenViewModel()
		{
			_outputReportService = SimpleIoc.Default.GetInstance<IOutputReportService>();
			_masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

			Title = Common.StringResources.Screen_OutputReport;

			TestTypes = new List<Tuple<string, TestType>> {new Tuple<string, TestType>("All", null)};
			foreach (var testType in _masterDataCache.GetFor<TestType>())
			{
				TestTypes.Add(new Tuple<string, TestType>(testType.Name, testType));
			}

			_currentNetworkMapLayer = new OutputReportCurrentNetworkMapLayerViewModel();
			_optimizationNetworkMapLayer1 = new OutputReportOptimizationNetworkMapLayerViewModel();
			_optimizationNetworkMapLayer2 = new OutputReportOptimizationNetworkMapLayerViewModel();

			// This must come after the layers are constructed, because the setter reloads the
			// networks and both sides, which reads those fields.
			SelectedTestType = TestTypes.First().Item2;
		}

		public IEnumerable<OutputReportComparisonItem> ComparisonItems
		{
			get { return _comparisonItems; }
			set
			{
				_comparisonItems = value;
				RaisePropertyChanged(() => ComparisonItems);
			}
		}

		#region Selected Networks & Layers

		public List<INetworkTotals> Networks { get; set; }

		public List<Tuple<string, TestType>> TestTypes { get; set; }

		public INetworkTotals SelectedNetwork1
		{
			get { return _selectedNetwork1; }
			set
			{
				_selectedNetwork1 = value;
				
				ReloadNetwork1();
			}
		}

		public IOutputReportMapLayer NetworkLayer1 { get; private set; }

		/// <summary>
		/// Any network that is not a CurrentNetworkTotalsViewModel is cast to
		/// OptimizationNetworkTotalsViewModel, so the selection must be non-null and of one of
		/// those two types.
		/// </summary>
		private void ReloadNetwork1()
		{
			if (_selectedNetwork1 is CurrentNetworkTotalsViewModel)
			{
				_currentNetworkMapLayer.TestType = _selectedTestType;

				NetworkLayer1 = _currentNetworkMapLayer;
			}
			else
			{
				_optimizationNetworkMapLayer1.TestType = _selectedTestType;
				_optimizationNetworkMapLayer1.OptimizationRun = ((OptimizationNetworkTotalsViewModel)_selectedNetwork1).Model;

				NetworkLayer1 = _optimizationNetworkMapLayer1;
			}

			ReloadComparison();

			RaisePropertyChanged(() => SelectedNetwork1);
			RaisePropertyChanged(() => NetworkLayer1);
		}

		public INetworkTotals SelectedNetwork2
		{
			get { return _selectedNetwork2; }
			set
			{
				_selectedNetwork2 = value;

				ReloadNetwork2();
			}
		}

		public IOutputReportMapLayer NetworkLayer2 { get; private set; }

		private void ReloadNetwork2()
		{
			if (_selectedNetwork2 is CurrentNetworkTotalsViewModel)
			{
				_currentNetworkMapLayer.TestType = _selectedTestType;

				NetworkLayer2 = _currentNetworkMapLayer;
			}
			else
			{
				_optimizationNetworkMapLayer2.TestType = _selectedTestType;
				_optimizationNetworkMapLayer2.OptimizationRun = ((OptimizationNetworkTotalsViewModel)_selectedNetwork2).Model;

				NetworkLayer2 = _optimizationNetworkMapLayer2;
			}

			ReloadComparison();

			RaisePropertyChanged(() => SelectedNetwork2);
			RaisePropertyChanged(() => NetworkLayer2);
		}

		public NetworkLayerCompareResult NetworksCompareResult { get; set; }

		public TestType SelectedTestType
		{
			get { return _selectedTestType; }
			set
			{
				_selectedTestType = value;

				RaisePropertyChanged(() => SelectedTestType);
				
				// ReloadNetworks already sets both selections, which reloads each side; the two
				// calls after it reload both sides again with the same selections.
				ReloadNetworks();

				ReloadNetwork1();
				ReloadNetwork2();
			}
		}

		#endregion

		private void ReloadNetworks()
		{
			Networks = new List<INetworkTotals>
				{
					new CurrentNetworkTotalsViewModel()
				};

			// When a test type is chosen, only runs with a summary whose TestType text equals that
			// type's name are listed. For example, choosing CD4 drops runs that have no CD4
			// summary.
			Networks.AddRange(_masterDataCache
				.GetFor<OptimizationRun>()
				.Where(r => _selectedTestType == null || r.OptimizationSummaries.Any(s => s.TestType == _selectedTestType.Name))
				.Select(r => new OptimizationNetworkTotalsViewModel(r)));

			foreach (var network in Networks)
			{
				network.Calculate(_selectedTestType);
			}

			// The current network goes on the left and the last run on the right. With no runs,
			// both sides show the current network, because Count is 1 and the index is 0.
			SelectedNetwork1 = Networks[0];
			SelectedNetwork2 = Networks[Networks.Count - 1];

			RaisePropertyChanged(() => Networks);
		}

		private void ReloadComparison()
		{
			// Returns early until both sides have a selection and a layer. During the first load
			// this happens while only the left side is set.
			if (SelectedNetwork1 == null || NetworkLayer1 == null
				|| SelectedNetwork2 == null || NetworkLayer2 == null)
				return;

			ComparisonItems = _outputReportService.CompareTotals(SelectedNetwork1, SelectedNetwork2);
			NetworksCompareResult = NetworkLayerComparer.Compare(NetworkLayer1, NetworkLayer2);

			RaisePropertyChanged(() => NetworksCompareResult);
		}
	}
}
