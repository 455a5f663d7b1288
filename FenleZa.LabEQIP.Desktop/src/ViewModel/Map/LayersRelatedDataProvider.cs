/*
 * Builds and holds the fixed option lists that map-layer screens pick from: marker shapes, arrows,
 * colours, sizes, line thicknesses, extra filter tables, patient types, legend entries and test
 * types that have patients. The constructor gets the master data cache from the default IoC
 * container and then fills every list once; the private setters are not used again after that.
 * GetUniqueColor reads the colours already saved in three layer tables through CSDatabase and
 * picks a palette brush at random, preferring one that is not yet in use. GetLegendItems returns
 * the legend list that matches an enum type argument.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;
using Vici.CoolStorage;

#endregion
namespace FenleZa.LabEQIP.Desktop.ViewModel.Map {
    public class LayersRelatedDataProvider : ILayersRelatedDataProvider {
        /// <summary>
        /// One Random per provider, shared by every GetUniqueColor call.
        /// </summary>
        readonly Random _random;
        readonly IMasterDataCache _masterDataCache;

        public List<SiteLayerMarker> Markers { get; private set; }
        public List<ArrowListItem> Arrows { get; private set; }
        public List<SolidColorBrush> MarkerColors { get; private set; }
        public List<double> MarkerSizes { get; private set; }
        public List<double> LineThicknesses { get; private set; }
        public List<AdditionalFilterTable> AdditionalFilterTables { get; private set; }
        public List<PatientsTypeListItem> PatientsTypes { get; private set; }
        public List<LegendItem<EquipmentUtilizationReportCategory>> EquipmentUtilizationLegendItems { get; private set; }
        public List<LegendItem<EQAPerformanceReportPassCategory>> EQAPerformanceLegendItems { get; private set; }

        public List<TestType> TestTypesWithPatients { get; private set; }

        public LayersRelatedDataProvider() {
            _random = new Random();
            // IMasterDataCache must already be registered in SimpleIoc when this runs, because
            // LoadStaticCollections reads filters and test types from it straight away.
            _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
            LoadStaticCollections();
        }

        /// <summary>
        /// Runs only from the constructor, so cache-backed lists are a snapshot taken when the
        /// provider is created.
        /// </summary>
        void LoadStaticCollections() {
            Markers = new List<SiteLayerMarker>();
            // Copies the entries from SiteLayerMarker.List() into a separate list that this
            // provider owns.
            SiteLayerMarker.List().ForEach(sm => Markers.Add(sm));

            Arrows = new List<ArrowListItem>();
            LinkLayerArrow.List().ForEach(a => Arrows.Add(new ArrowListItem(a)));

            // GetUniqueColor matches these brushes against stored colours by their ToString text,
            // so stored values must use the same text form to count as used.
            MarkerColors = new List<SolidColorBrush> {
                                                         Brushes.White, Brushes.LightBlue, Brushes.LightCyan, Brushes.LightGreen,
                                                         Brushes.Khaki, Brushes.Gold, Brushes.LightPink, Brushes.Violet, Brushes.Gray,
                                                         Brushes.Blue, Brushes.Cyan, Brushes.Green, Brushes.Yellow, Brushes.Orange,
                                                         Brushes.Red, Brushes.MediumVioletRed, Brushes.Black, Brushes.DarkBlue, Brushes.DarkCyan,
                                                         Brushes.DarkGreen, Brushes.DarkGoldenrod, Brushes.DarkOrange, Brushes.DarkRed, Brushes.BlueViolet
                                                     };
            MarkerSizes = new List<double> {
                                               3, 4, 5, 6, 7, 8, 10, 12, 15, 18, 20
                                           };
            LineThicknesses = new List<double> {
                                                   1, 2, 3, 4
                                               };
            // None comes first, so the first entry stands for "no extra filter". The filter sets
            // for EqaResult and TestSitesInfo are read from the cache only once.
            AdditionalFilterTables = new List<AdditionalFilterTable> {
                                                                         AdditionalFilterTable.None,
                                                                         new AdditionalFilterTable(typeof (EqaResult), "EQA Results", _masterDataCache.GetFiltersFor<EqaResult>()),
                                                                         new AdditionalFilterTable(typeof (TestSitesInfo), "Test Sites Info", _masterDataCache.GetFiltersFor<TestSitesInfo>())
                                                                     };
            PatientsTypes = new List<PatientsTypeListItem> {
                                                               new PatientsTypeListItem(PatientsType.Treatment, "Treatment"),
                                                               new PatientsTypeListItem(PatientsType.PreTreatment, "Pre-Treatment"),
                                                               new PatientsTypeListItem(PatientsType.PregnantWomen, "Pregnant Women")
                                                           };
            EquipmentUtilizationLegendItems = new List<LegendItem<EquipmentUtilizationReportCategory>> {
                                                                                                           new LegendItem<EquipmentUtilizationReportCategory>("Less than 20%", EquipmentUtilizationReportCategory.VeryLow),
                                                                                                           new LegendItem<EquipmentUtilizationReportCategory>("20% - 40%", EquipmentUtilizationReportCategory.Low),
                                                                                                           new LegendItem<EquipmentUtilizationReportCategory>("40% - 60%", EquipmentUtilizationReportCategory.Normal),
                                                                                                           new LegendItem<EquipmentUtilizationReportCategory>("60% - 80%", EquipmentUtilizationReportCategory.High),
                                                                                                           new LegendItem<EquipmentUtilizationReportCategory>("More than 80%", EquipmentUtilizationReportCategory.VeryHigh)
                                                                                                       };
            EQAPerformanceLegendItems = new List<LegendItem<EQAPerformanceReportPassCategory>> {
                                                                                                   new LegendItem<EQAPerformanceReportPassCategory>("Not available", EQAPerformanceReportPassCategory.NotAvailable),
                                                                                                   new LegendItem<EQAPerformanceReportPassCategory>("Failed", EQAPerformanceReportPassCategory.Failed),
                                                                                                   new LegendItem<EQAPerformanceReportPassCategory>("Passed", EQAPerformanceReportPassCategory.Passed)
                                                                                               };
            // Keeps only test types flagged as CD4, viral load or EID.
            TestTypesWithPatients = _masterDataCache.GetFor<TestType>().Where(t => t.IsCD4 || t.IsViralLoad || t.IsEID).ToList();
        }

        public SolidColorBrush GetUniqueColor() {
            // UNION merges the colour columns of the three layer tables and drops duplicates, and
            // the Where step removes null or blank values, so layers without a colour never block
            // a palette entry.
            var existingColors = new List<string>(CSDatabase.GetScalarList<string>(
                "SELECT MarkerColor FROM SiteMapLayer " +
                "UNION SELECT LineColor FROM NetworkLinkMapLayer " +
                "UNION SELECT MarkerColor FROM NetworkSiteMapLayer").Where(str => !string.IsNullOrWhiteSpace(str)));
            // A palette brush counts as used when its ToString text exactly equals any stored
            // string, so the comparison is case-sensitive.
            var unusedColors = MarkerColors.Where(c1 => existingColors.All(c2 => c1.ToString() != c2)).ToList();

            // Random.Next(n) returns 0 to n-1. For example, if 20 of the 24 palette colours are
            // already stored, one of the other 4 is returned. If all 24 are stored, any palette
            // colour can come back, so a colour can repeat.
            return unusedColors.Any() ? unusedColors[_random.Next(unusedColors.Count)] : MarkerColors[_random.Next(MarkerColors.Count)];
        }

        /// <summary>
        /// The struct and IConvertible constraints also let non-enum types through, so the enum
        /// rule is checked at run time.
        /// </summary>
        public List<LegendItem<T>> GetLegendItems<T>() where T : struct, IConvertible {
            if(!typeof (T).IsEnum)
                throw new ArgumentException("T must be an enumerated type");

            // When T is this enum, the stored items already have the runtime type LegendItem<T>,
            // so Cast succeeds. Each call returns a new list that holds the same item objects.
            if(typeof (T) == typeof (EquipmentUtilizationReportCategory))
                return EquipmentUtilizationLegendItems.Cast<LegendItem<T>>().ToList();
            else if(typeof (T) == typeof (EQAPerformanceReportPassCategory))
                return EQAPerformanceLegendItems.Cast<LegendItem<T>>().ToList();

            // Any enum other than the two above ends here, so callers may only ask for those two
            // categories.
            throw new KeyNotFoundException(string.Format("There are no legend items for {0}", typeof (T)));
        }
    }
}
