/*
 * Sizes map markers by each site's count of one patient type. The column chosen by GetSiteField is
 * formatted into a query that returns only sites with a positive count. Counts are then scaled
 * linearly between a minimum and a maximum marker size and snapped to tenths of that span. Larger
 * markers get a lower z-index, so smaller ones draw on top.
 */
using System;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services.Reporting {

    public class HIVPatientsDistributionService : IHIVPatientsDistributionService {

        private const double DefaultMinSize = 10;

        private const double DefaultMaxSize = 36;

        private const double RoundingStepInPercents = 10;

        public HIVPatientReportSiteMarkerInfo[] GetSitesInfo(PatientsType patientsType) {
            
            var sites = CSDatabase.RunQuery<HIVPatientReportSiteMarkerInfo>(string.Format( "SELECT Name, Latitude, Longitude, {0} as Patients FROM Site WHERE {0} > 0", GetSiteField(patientsType)));

            if (sites.Any()) {

                var max = sites.Max(s => s.Patients);
                var min = sites.Min(s => s.Patients);

                var maxSize = DefaultMaxSize;
                // Keeps the size ratio from dropping below the data's ratio. For example, a
                // minimum of 50 and a maximum of 100 gives a minimum size of 18 instead of 10.
                var minSize = (min / max <= DefaultMinSize / DefaultMaxSize) ? DefaultMinSize : (DefaultMaxSize  * min / max);

                foreach (var site in sites) {

                    double size;

                    // When all counts are equal, every marker gets the default minimum size.
                    // minSize is reset as well, so RelativeSize comes out as 0.
                    if (Math.Abs(max - min) < double.Epsilon) {
                        size = minSize = DefaultMinSize;
                    } else {
                        size = ((site.Patients - min) / (max - min) * (maxSize - minSize)) + minSize;
                        // Snaps the size to the nearest 10% step of the span. With a span of 26, a
                        // size 3.5 above minSize is 13.5%, which snaps to 10%, so the size becomes
                        // 2.6 above minSize.
                        size = Math.Round((size - minSize) / (maxSize - minSize) * 100 / RoundingStepInPercents) / 100 * (maxSize - minSize) * RoundingStepInPercents + minSize;
                    }

                    if (double.IsNaN(size)) continue;
                    site.Size = size;
                    site.RelativeSize = (size - minSize)/(maxSize - minSize);
                    // With the maximum size of 36, a size of 10 gets z-index 26 and a size of 36
                    // gets 0.
                    site.ZIndex = (int)(maxSize - size);
                }
            }

            return sites;
        }

        private string GetSiteField(PatientsType patientsType) {
            if (patientsType == PatientsType.Treatment) return "PatientsOnTreatment";
            if (patientsType == PatientsType.PreTreatment) return "PatientsOnPreTreatment";
            if (patientsType == PatientsType.PregnantWomen) return "PregnantWomen";
            // Any other patient type throws.
            throw new NotImplementedException();
        }
    }
}
