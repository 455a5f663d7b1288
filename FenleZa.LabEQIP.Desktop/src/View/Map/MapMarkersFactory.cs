/*
 * Builds GMap.NET overlays: circular markers for HIV patient, equipment utilization and EQA
 * performance report sites, and site markers plus connecting lines for output-report network
 * layers. Each marker is placed at a latitude/longitude and given a Marker element. That element
 * carries a shape, size, brush, title, a name/value dictionary shown as its tooltip, and an
 * optional context menu. Brushes come from the caller, from a legend converter keyed by site
 * category, or from darkening a base color.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.MapMarker;
using FenleZa.LabEQIP.Desktop.ViewModel.Menu;
using FenleZa.LabEQIP.Desktop.ViewModel.OutputReport;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
	public class MapMarkersFactory : IMapMarkersFactory
	{
		/// <summary>
		/// Path markup for two half-circle arcs that together form a full circle of diameter 1;
		/// Marker passes this string with the size to its geometry cache when rendering.
		/// </summary>
		private const string GeometryPath = "M 0.5,1 A 0.5,0.5 0 1 0 0.5,0 M 0.5,0 A 0.5,0.5 0 1 0 0.5,1";
        private readonly LegendCategoryConverter _legendColorConverter;

		public MapMarkersFactory()
		{
            _legendColorConverter = new LegendCategoryConverter();
		}

        /// <summary>
        /// Size and ZIndex come straight from the site info, and the fill is the base color
        /// darkened by the site's relative size; the title is not drawn and there is no context
        /// menu.
        /// </summary>
        public GMapMarker GetHIVPatientsDistributionReportMarker(SolidColorBrush baseColor, HIVPatientReportSiteMarkerInfo site)
        {
            return new GMapMarker(new PointLatLng(site.Latitude, site.Longitude))
            {
                Shape = new Marker(GeometryPath, site.Size, GetGradientColor(baseColor, site.RelativeSize), site.Name, false, 
                    new Dictionary<string, string> { { "Name", site.Name }, { "Patients", site.Patients.ToString() } }, null),
                ZIndex = site.ZIndex
            };
        }


        /// <summary>
        /// Scales each RGB channel by 1 - relativeSize/2, so 0 keeps the color and 1 halves it;
        /// e.g. R=200 with relativeSize 0.6 gives 200*0.7 = 140. FromRgb makes the result fully
        /// opaque whatever the base brush's alpha.
        /// </summary>
        private Brush GetGradientColor(SolidColorBrush baseBrush, double relativeSize)
        {
            var multiplier = 1 - relativeSize*0.5;
            return new SolidColorBrush(Color.FromRgb((byte)(baseBrush.Color.R *multiplier), (byte)(baseBrush.Color.G * multiplier), (byte)(baseBrush.Color.B * multiplier)));
        }

        /// <summary>
        /// Fixed 16-unit marker colored by the legend converter from the site category; the percent
        /// sign sits outside the format item, so 37.5 is shown as 37.50% and not multiplied by 100.
        /// No ZIndex is set.
        /// </summary>
        public GMapMarker GetEquipmentUtilizationReportMarker(EquipmentUtilizationReportSiteMarkerInfo site)
        {
            var marker = new GMapMarker(new PointLatLng(site.Latitude, site.Longitude));
            marker.Shape = new Marker(GeometryPath,
                                      16,
                                      (Brush) _legendColorConverter.Convert(site.Category, typeof (Brush), null, CultureInfo.CurrentCulture),
                                      site.Name, false,
                                      new Dictionary<string, string> {{"Name", site.Name}, {"Utilization", String.Format("{0:0.00}%", site.Utilization)}},
                                      null);
            return marker;
        }

        /// <summary>
        /// Smaller 12-unit marker with the same legend coloring; a missing average score reads Not
        /// Available, and both right-click menu commands receive the site's CommandParameter.
        /// </summary>
        public GMapMarker GetEQAPerformanceReportMarker(EQAPerformanceReportSiteMarkerInfo site)
		{
            var marker = new GMapMarker(new PointLatLng(site.Latitude, site.Longitude));
            marker.Shape = new Marker(GeometryPath, 
                                      12,
                                      (Brush)_legendColorConverter.Convert(site.Category, typeof(Brush), null, CultureInfo.CurrentCulture),
                                      site.Name, false,
                                      new Dictionary<string, string>
                                          {
                                              { "Name", site.Name },
                                              { "Average Score", site.AverageScore.HasValue ? site.AverageScore.ToString() : "Not Available" },
                                              { "Utilization", String.Format("{0:0.00}%", site.Utilization) }
                                          },
                                      new List<MenuItemViewModel>
                                          {
                                              new MenuItemViewModel { Name = "Performance over time", Command = site.PerformanceOverTimeCommand, CommandParameter=site.CommandParameter},
                                              new MenuItemViewModel { Name = "HR statistics ", Command = site.HrStatisticsCommand, CommandParameter=site.CommandParameter }
                                          }
                );
            return marker;
		}

		/// <summary>
		/// Only geocoded sites get markers, which keeps the Latitude and Longitude Value reads from
		/// throwing. A site is common when any entry in commonSites has the same Code. Common sites
		/// get commonColor and ZIndex 1, the rest get uniqueColor and ZIndex 2. The search is
		/// linear for each site.
		/// </summary>
		public List<GMapMarker> GetOutputReportMarkers(IList<ISite> sites, IList<ISite> commonSites, Brush uniqueColor, Brush commonColor, string shape, int size)
		{
			var markers = new List<GMapMarker>();

			foreach (var site in sites.Where(s => s.IsGeocoded))
			{
                var inCommon = commonSites.FirstOrDefault(s2 => s2.Code == site.Code) != null;
				var marker = new GMapMarker(new PointLatLng(site.Latitude.Value, site.Longitude.Value))
				{
					Shape = new Marker(shape, size, inCommon ? commonColor : uniqueColor, site.Name, false,
						new Dictionary<string, string>
						{
							{"Name", site.Name}, {"Code", site.Code}
						}, null),
					ZIndex = inCommon ? 1 : 2
				};
				markers.Add(marker);
			}

			return markers;
		}

		public List<GMapMarker> GetOutputReportLinks(IList<ISiteLinkage> linkages, IList<ISiteLinkage> commonLinkages, Brush uniqueColor, Brush commonColor, int lineThickness)
		{
			var result = new List<GMapMarker>();

			// Both ends must be there and geocoded, or the Value reads below would throw.
			foreach (var linkage in linkages.Where(l => l.Site.IsGeocoded && l.TestSite != null && l.TestSite.IsGeocoded))
			{
				// A linkage is common only when both endpoint codes match in the same roles, Site
				// to Site and TestSite to TestSite, so a reversed pair counts as unique.
				var inCommon = commonLinkages.FirstOrDefault(l2 => l2.Site.Code == linkage.Site.Code && l2.TestSite != null && l2.TestSite.Code == linkage.TestSite.Code) != null;

				var from = new PointLatLng(linkage.Site.Latitude.Value, linkage.Site.Longitude.Value);
				var to = new PointLatLng(linkage.TestSite.Latitude.Value, linkage.TestSite.Longitude.Value);
				var link = new MapLine(new[] { from, to }) 
				{
					ZIndex = inCommon ? 1 : 2,
					LineThickness = lineThickness,
					Shape = new System.Windows.Shapes.Path 
					{
						Stroke = inCommon ? commonColor : uniqueColor,
						StrokeThickness = lineThickness
					}
				};
				result.Add(link);
			}

			return result;
		}

		/// <summary>
		/// Links are added first, then sites, test sites and unassigned sites. The compare result's
		/// New*Color fills the unique slot and the layer's own Color fills the common slot. Items
		/// also found in the compared layer therefore keep the layer color, while new ones are
		/// highlighted.
		/// </summary>
		public List<GMapMarker> GetOutputReportMarkers(IOutputReportMapLayer networkLayer, NetworkLayerCompareResult compareResult)
		{
			var result = new List<GMapMarker>();
			result.AddRange(GetOutputReportLinks(networkLayer.Linkages, compareResult.CommonLinkages, compareResult.NewLinkColor, networkLayer.Color, networkLayer.LineThickness));
			result.AddRange(GetOutputReportMarkers(networkLayer.Sites, compareResult.CommonSites, compareResult.NewSiteColor, networkLayer.Color, networkLayer.SiteMarker, networkLayer.MarkerSize));
			result.AddRange(GetOutputReportMarkers(networkLayer.TestSites, compareResult.CommonTestSites, compareResult.NewTestSiteColor, networkLayer.Color, networkLayer.SiteMarker, networkLayer.MarkerSize));
			result.AddRange(GetOutputReportMarkers(networkLayer.UnassignedSites, compareResult.CommonUnassignedSites, compareResult.NewUnassignedSiteColor, networkLayer.Color, networkLayer.SiteMarker, networkLayer.MarkerSize));
			return result;
		}

	}
}
