/*
 * Read-only display view of one optimization result: run name and timestamp come from the related
 * run, names, codes and coordinates come from the site and test-site models, and time, test type
 * and distances are copied from the model. There are no setters and no change notifications.
 */
using System;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using OxyPlot;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels
{
    public class OptimizationResultViewModel : EntityViewModelBase<OptimizationResult>
    {
        public OptimizationResultViewModel() : this(null) { }

        public OptimizationResultViewModel(OptimizationResult model) : base(model) { }

        /// <summary>
        /// The related run is dereferenced without a null check, so a result with no run throws
        /// here.
        /// </summary>
        public string RunName { get { return Model.OptimizationRun.Name; } }
        public DateTime RunTimestamp { get { return Model.OptimizationRun.Timestamp; } }

        public OptimizationSite SiteModel { get { return Model.SiteModel; } }
        /// <summary>
        /// SiteModel is used without a null check, unlike the test-site properties below.
        /// </summary>
        public string SiteName { get { return SiteModel.Name; } }
        public string SiteCode { get { return SiteModel.Code; } }
        public double? SiteLatitude { get { return SiteModel.Latitude; } }
        public double? SiteLongitude { get { return SiteModel.Longitude; } }

        public OptimizationSite TestSiteModel { get { return Model.TestSiteModel; } }
        /// <summary>
        /// A result may have no test site; the name and code then become empty strings.
        /// </summary>
        public string TestSiteName { get { return TestSiteModel != null ? TestSiteModel.Name : string.Empty; } }
        public string TestSiteCode { get { return TestSiteModel != null ? TestSiteModel.Code : string.Empty; } }
        /// <summary>
        /// Without a test site the coordinates become 0, not null, while a test site with missing
        /// coordinates still gives null.
        /// </summary>
        public double? TestSiteLatitude { get { return TestSiteModel != null ? TestSiteModel.Latitude : 0; } }
        public double? TestSiteLongitude { get { return TestSiteModel != null ? TestSiteModel.Longitude : 0; } }
        
        public string Time { get { return Model.Time; } }
        public string TestType { get { return Model.TestType; } }
        public double Distance { get { return Model.Distance; } }
        public double DistanceInMiles { get { return Model.DistanceInMiles; } }
    }
}
