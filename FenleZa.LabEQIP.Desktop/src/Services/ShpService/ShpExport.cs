/*
 * Writes map layers to shapefiles through DotSpatial. Site layers become a single multipoint
 * feature per layer, link layers become one two-point line per linkage, and a plain site list
 * becomes one point feature per site. Every feature carries its attributes in the feature set's
 * data table. An optimization layer is written as two files: its three site layers go into the
 * chosen path, and its links go into a sibling file with "_links" inserted before the extension.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Topology;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.Services.ShpService
{
    public class ShpExport : IShpExport
    {
        public void ExportSiteLayer(ISiteLayer siteLayer, string filePath)
        {
            var mapFeatureSetExport = new FeatureSet();
            ExportSiteLayer(mapFeatureSetExport, siteLayer);
            // The true argument lets SaveAs overwrite an existing file at the path.
            mapFeatureSetExport.SaveAs(filePath,true);
        }

        /// <summary>
        /// Adds the Name column only when it is missing, so several layers can be written into the
        /// same feature set, as ExportOptimizationLayer does.
        /// </summary>
        private void ExportSiteLayer(FeatureSet fs, ISiteLayer siteLayer, string nameSuffix = "")
        {
            if (!fs.DataTable.Columns.Contains("Name")) fs.DataTable.Columns.Add(new DataColumn("Name", typeof(string)));

            // Coordinates are built with longitude as X and latitude as Y. Sites that are not
            // geocoded are skipped because they have no Value to read.
            var coordinates =
                new List<Coordinate>(
                    siteLayer.Sites.Where(s => s.IsGeocoded)
                             .Select(s => new Coordinate(s.Longitude.Value, s.Latitude.Value)));
            // All sites in the layer form one multipoint feature, so the whole layer shares a
            // single attribute row.
            var multiPoint = new MultiPoint(coordinates);
            var f = fs.AddFeature(multiPoint);
            f.DataRow.BeginEdit();
            // The name is the layer name, a space and the suffix. A layer named "Hubs" with the
            // suffix "Sites" gives "Hubs Sites". With the default empty suffix, the name ends in a
            // trailing space.
            f.DataRow["Name"] = string.Format("{0} {1}", siteLayer.Name, nameSuffix);
            f.DataRow.EndEdit();
        }

        public void ExportLinkLayer(ILinkLayer linkLayer, string filePath)
        {
            var mapFeatureSetExport = new FeatureSet();
            ExportLinkLayer(mapFeatureSetExport, linkLayer);
            mapFeatureSetExport.SaveAs(filePath,true);
        }

        private void ExportLinkLayer(FeatureSet fs, ILinkLayer linkLayer, string nameSuffix = "")
        {
            // Each attribute column is added only if it is absent, so repeated calls against the
            // same feature set do not fail on duplicate columns.
            if (!fs.DataTable.Columns.Contains("Name")) fs.DataTable.Columns.Add(new DataColumn("Name", typeof(string)));
            if (!fs.DataTable.Columns.Contains("Site")) fs.DataTable.Columns.Add(new DataColumn("Site", typeof(string)));
            if (!fs.DataTable.Columns.Contains("SiteCode")) fs.DataTable.Columns.Add(new DataColumn("SiteCode", typeof(string)));
            if (!fs.DataTable.Columns.Contains("TestSite")) fs.DataTable.Columns.Add(new DataColumn("TestSite", typeof(string)));
            if (!fs.DataTable.Columns.Contains("TestSiteCode")) fs.DataTable.Columns.Add(new DataColumn("TestSiteCode", typeof(string)));
            // A line needs both ends, so a linkage is skipped unless both the site and the test
            // site are geocoded.
            foreach (var l in linkLayer.Linkages.Where(l => l.Site.IsGeocoded && l.TestSite.IsGeocoded))
            {
                var lineString = new LineString(new[]
                {
                    new Coordinate(l.Site.Longitude.Value, l.Site.Latitude.Value),
                    new Coordinate(l.TestSite.Longitude.Value, l.TestSite.Latitude.Value)
                });
                var f = fs.AddFeature(lineString);
                f.DataRow.BeginEdit();
                f.DataRow["Name"] = string.Format("{0} {1}", linkLayer.Name, nameSuffix);
                f.DataRow["Site"] = l.Site.Name;
                f.DataRow["SiteCode"] = l.Site.Code;
                f.DataRow["TestSite"] = l.TestSite.Name;
                f.DataRow["TestSiteCode"] = l.TestSite.Code;
                f.DataRow.EndEdit();
            }
        }

        public void ExportOptimizationLayer(INetworkLayer optimizationLayer, string filePath)
        {
            var mapFeatureSetExport = new FeatureSet();
            // The three site layers share one feature set and are told apart only by the suffix in
            // their Name attribute.
            ExportSiteLayer(mapFeatureSetExport, optimizationLayer.TestSiteLayer, "Test Sites");
            ExportSiteLayer(mapFeatureSetExport, optimizationLayer.SiteLayer, "Sites");
            ExportSiteLayer(mapFeatureSetExport, optimizationLayer.UnassignedSiteLayer, "Unassigned Sites");
            mapFeatureSetExport.SaveAs(filePath, true);

            mapFeatureSetExport = new FeatureSet();
            ExportLinkLayer(mapFeatureSetExport, optimizationLayer.LinkLayer, "Current Referral Network");
            // "_links" goes before the extension, whatever its case, so the sites file stays.
            mapFeatureSetExport.SaveAs(filePath.Insert(filePath.Length - System.IO.Path.GetExtension(filePath).Length, "_links"), true);
        }

        public void ExportSites(IEnumerable<ISite> sites, string filePath)
        {
            // A new point feature set gets its columns unconditionally, and each geocoded site
            // gets its own feature with Name and Code.
            var fs = new FeatureSet(FeatureType.Point);
            fs.DataTable.Columns.Add(new DataColumn("Name", typeof(string)));
            fs.DataTable.Columns.Add(new DataColumn("Code", typeof(string)));
            foreach (var s in sites.Where(s => s.IsGeocoded))
            {
                var f = fs.AddFeature(new Point(new Coordinate(s.Longitude.Value, s.Latitude.Value)));
                f.DataRow.BeginEdit();
                f.DataRow["Name"] = s.Name;
                f.DataRow["Code"] = s.Code;
                f.DataRow.EndEdit();
            }
            fs.SaveAs(filePath, true);
        }
    }
}
