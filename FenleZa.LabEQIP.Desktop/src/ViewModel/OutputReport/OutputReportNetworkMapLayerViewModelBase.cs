/*
 * Supplies a map layer's fixed styling and the lists of links and sites it draws. Setting TestType
 * reloads those lists through the subclass's LoadRelatedEntities. Subclasses fill Linkages, Sites,
 * TestSites and UnassignedSites there and raise their notifications. SiteMarker is WPF path markup
 * made of two arcs of radius 0.5 that together draw a circle one unit across.
 */
using System.Collections.Generic;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;

namespace FenleZa.LabEQIP.Desktop.ViewModel.OutputReport {
    public abstract class OutputReportNetworkMapLayerViewModelBase : ViewModelBase, IOutputReportMapLayer {
        private TestType _testType;

        protected abstract void LoadRelatedEntities();

        public Brush Color { get { return Brushes.Gray; } }
        public string SiteMarker { get { return "M 0.5,1 A 0.5,0.5 0 1 0 0.5,0 M 0.5,0 A 0.5,0.5 0 1 0 0.5,1"; } }
        public int MarkerSize { get { return 12; } }
        public int LineThickness { get { return 1; } }

        public TestType TestType {
            get { return _testType; }
            set {
                _testType = value;
                // Reloads on every assignment, even when the value is unchanged.
                LoadRelatedEntities();
            }
        }
        /// <summary>
        /// Only subclasses assign these lists. They stay null until a load has run.
        /// </summary>
        public IList<ISiteLinkage> Linkages { get; protected set; }
        public IList<ISite> Sites { get; protected set; }
        public IList<ISite> TestSites { get; protected set; }
        public IList<ISite> UnassignedSites { get; protected set; }
    }
}
