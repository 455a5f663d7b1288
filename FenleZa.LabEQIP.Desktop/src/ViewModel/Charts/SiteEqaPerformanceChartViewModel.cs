/*
 * Plots the lowest EQA score per result date for one site and test type, optionally limited to one
 * sample. ReloadChartModel groups the site's results by date and sorts them. It then adds one
 * label and one DataPoint per date at the same index, so Labels and Scores stay aligned and the
 * base class derives the X range from Labels. Changing the test type, sample or site reloads the
 * chart. Samples are queried again whenever any EqaResult is saved or deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Services;
using OxyPlot;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Charts
{
    public class SiteEqaPerformanceChartViewModel : LineChartViewModel
    {
        /// <summary>
        /// Raised after each ReloadChartModel, once Labels and Scores are refilled.
        /// </summary>
        public event EventHandler ChartModelChanged;

        private readonly IMasterDataCache _masterDataCache;
        private TestType _selectedTestType;
        private string _selectedSample;
        private Site _selectedSite;

        /// <summary>
        /// TestTypes.First() throws when the cache holds no test type, so one must exist before
        /// construction.
        /// </summary>
        public SiteEqaPerformanceChartViewModel()
        {
            _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
            Samples = new ObservableCollection<string>();
            Scores = new ObservableCollection<DataPoint>();

            //--- select default test type
            _selectedTestType = TestTypes.First();

            RefreshDataCommandHandler();
            // Reloading samples resets the selection to the empty entry, which reloads the chart
            // if another sample was selected.
            CSObject<EqaResult>.AnyObjectSaved += (o, e) => ReloadSamples();
            CSObject<EqaResult>.AnyObjectDeleted += (o, e) => ReloadSamples();
        }

        public TestType SelectedTestType
        {
            get { return _selectedTestType; }
            set
            {
                // Null and equal values are ignored, so selecting the current item again does no
                // query.
                if ((value != null) && (!value.Equals(_selectedTestType)))
                {
                    _selectedTestType = value;
                    // The sample list depends on the test type, so it is rebuilt before the chart
                    // is queried.
                    ReloadSamples();
                    ReloadChartModel();
                    RaisePropertyChanged(() => SelectedTestType);
                }
            }
        }

        public string SelectedSample
        {
            get { return _selectedSample; }
            set
            {
                if ((value != null) && (!value.Equals(_selectedSample)))
                {
                    _selectedSample = value;
                    ReloadChartModel();
                }
            }
        }

        public Site SelectedSite
        {
            get { return _selectedSite; }
            set
            {
                if ((value != null) && (!value.Equals(_selectedSite)))
                {
                    _selectedSite = value;
                    ReloadChartModel();
                    RaisePropertyChanged(() => SelectedSite);
                }
            }
        }

        public IEnumerable<Site> Sites
        {
            get { return _masterDataCache.GetFor<Site>(); }
        }

        public IEnumerable<TestType> TestTypes
        {
            get { return _masterDataCache.GetFor<TestType>(); }
        }

        public ObservableCollection<string> Samples { get; private set; }
        public ObservableCollection<DataPoint> Scores { get; private set; }

        protected override void RefreshDataCommandHandler()
        {
            ReloadSamples();
            ReloadChartModel();
        }

        private void ReloadSamples()
        {
            Samples.Clear();
            Samples.Add(string.Empty);
            var samples = CSDatabase.GetScalarList<string>(@"SELECT DISTINCT Sample FROM EqaResult WHERE TestTypeId = @TestTypeId", "@TestTypeId", _selectedTestType.Id);
            foreach (var sample in samples)
                Samples.Add(sample);
            // The empty entry means all samples; the setter reloads the chart when another sample
            // was selected.
            SelectedSample = Samples.First();
            RaisePropertyChanged(() => SelectedSample);
            RaisePropertyChanged(() => Samples);
        }

        private void ReloadChartModel()
        {
            // Each Clear and each Labels.Add fires CollectionChanged, so the base ReloadRanges
            // runs once per added date as well as once on clearing.
            Labels.Clear();
            Scores.Clear();

            // Min over nullable scores ignores nulls, and ?? 0 covers a date whose scores are all
            // null. For example, two results on the same date scoring 72 and 88 give one point at
            // 72.
            var eqaResults = EqaResult
                .List("TestType = @TestType and Site = @Site and (LEN(@Sample)=0 or Sample = @Sample)", "@TestType", _selectedTestType, "@Site", _selectedSite, "@Sample", _selectedSample)
                .GroupBy(o => new { o.Date })
                .Select(g => new
                {
                    LowestScore = g.Min(o => o.Score) ?? 0,
                    Date = g.First().Date,
                })
                .OrderBy(o => o.Date);

            // i is both the X value of the point and the index of its label; the third date plots
            // at x = 2.
            int i = 0;
            foreach (var o in eqaResults)
            {
                // The "/" in the format string is replaced by the current culture's date
                // separator.
                Labels.Add(o.Date.ToString("MM/dd/yyyy"));
                Scores.Add(new DataPoint(i, o.LowestScore));
                i++;
            }

            RaisePropertyChanged(() => Labels);
            RaisePropertyChanged(() => Scores);

            if (ChartModelChanged != null)
                ChartModelChanged(this, EventArgs.Empty);
        }
    }
}
