/*
 * Presents one OptimizationRun. Name and Description are editable and write through to the entity,
 * while the run's parameters are read-only. The three boolean capacity-constraint flags are turned
 * into strings through a BooleanConverter, so the view shows text for them. Among this class's own
 * properties, only Name and Description have setters, so BeginEdit snapshots and CancelEdit
 * restores only those two.
 */
using System;
using System.Linq.Expressions;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Services.Converter;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels {
    public class OptimizationRunViewModel : EntityViewModelBase<OptimizationRun> {

        /// <summary>
        /// Created once per view model and shared by the three flag properties.
        /// </summary>
        private readonly BooleanConverter _booleanConverter;

        /// <summary>
        /// Null is passed on to the base, which creates a new run.
        /// </summary>
        public OptimizationRunViewModel() : this(null) { }

        public OptimizationRunViewModel(OptimizationRun model) : base(model) {
            _booleanConverter = new BooleanConverter();
        }

        public string Name {
            get { return Model.Name; }
            set {
                Model.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Description {
            get { return Model.Description; }
            set {
                Model.Description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// The run parameters from here on have no setters, and nothing here raises change
        /// notifications for them.
        /// </summary>
        public DateTime Timestamp { get { return Model.Timestamp; } }
        public double CircuityFactor { get { return Model.CircuityFactor; } }
        public double TransportationSpeed { get { return Model.TransportationSpeed; } }
        public double TransportationSpeedInMiles { get { return Model.TransportationSpeedInMiles; } }
        public string CutOff { get { return Model.CutOff; } }
        public double HivPrevalencePercent { get { return Model.HivPrevalencePercent; } }
        public double CD4PatientsOnTreatmentTestCount { get { return Model.CD4PatientsOnTreatmentTestCount; } }
        public double CD4PatientsOnPreTreatmentTestCount { get { return Model.CD4PatientsOnPreTreatmentTestCount; } }
        /// <summary>
        /// TypeConverter.ConvertTo returns object. The cast relies on the converter returning a
        /// string when string is the requested type.
        /// </summary>
        public string CD4UseCapacityConstraint { get { return (string) _booleanConverter.ConvertTo(Model.CD4UseCapacityConstraint, typeof (string)); } }
        public double ViralLoadPatientsOnTreatmentTestCount { get { return Model.ViralLoadPatientsOnTreatmentTestCount; } }
        public double ViralLoadPatientsOnPreTreatmentTestCount { get { return Model.ViralLoadPatientsOnPreTreatmentTestCount; } }
        public string ViralLoadUseCapacityConstraint { get { return (string) _booleanConverter.ConvertTo(Model.ViralLoadUseCapacityConstraint, typeof (string)); } }
        public double EIDPregnantWomenTestCount { get { return Model.EIDPregnantWomenTestCount; } }
        public string EIDUseCapacityConstraint { get { return (string) _booleanConverter.ConvertTo(Model.EIDUseCapacityConstraint, typeof (string)); } }
    }
}
