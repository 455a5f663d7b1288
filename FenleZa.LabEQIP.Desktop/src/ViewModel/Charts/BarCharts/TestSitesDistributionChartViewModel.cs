/*
 * Counts how many sites are linked to each test type and exposes the counts as bar data in
 * EqaSiteCounts. The data is built once in the constructor and rebuilt whenever any TestType or
 * Site is saved or deleted. Each rebuild also resets MaximumY and raises ChartModelChanged.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Services;
using Vici.CoolStorage;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Charts.BarCharts
{
    public class TestSitesDistributionChartViewModel : LineChartViewModel
    {
        public event EventHandler ChartModelChanged;

        private readonly IMasterDataCache _masterDataCache;

        public ObservableCollection<TestTypeSitesCount> EqaSiteCounts { get; private set; }

        public struct TestTypeSitesCount
        {
            public string TestType { get; set; }
            public int SitesCount { get; set; }
        }

        public TestSitesDistributionChartViewModel()
        {
            _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

            EqaSiteCounts = new ObservableCollection<TestTypeSitesCount>();
            RefreshDataCommandHandler();

            TestType.AnyObjectSaved += (o, e) => RefreshDataCommandHandler();
            TestType.AnyObjectDeleted += (o, e) => RefreshDataCommandHandler();
            Site.AnyObjectSaved += (o, e) => RefreshDataCommandHandler();
            Site.AnyObjectDeleted += (o, e) => RefreshDataCommandHandler();
        }

        protected override void RefreshDataCommandHandler()
        {
            // The same collection instance is cleared and refilled, so its own change
            // notifications update bindings without a property-changed for EqaSiteCounts.
            EqaSiteCounts.Clear();

            TestType.List().ForEach(t =>
            {
                EqaSiteCounts.Add(new TestTypeSitesCount {TestType = t.Name, SitesCount = t.Sites.Count});
            });

            // The axis top is the highest site count plus 8, or 8 when there are no test types.
            // For example, a highest count of 5 gives 13.
            MaximumY = (EqaSiteCounts.Any() ? EqaSiteCounts.Max(t => t.SitesCount) : 0) + 8;
            RaisePropertyChanged(() => MaximumY);
            ChartModelChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
