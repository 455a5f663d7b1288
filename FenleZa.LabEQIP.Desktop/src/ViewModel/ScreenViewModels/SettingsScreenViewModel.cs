/*
 * Lets a settings dialog edit the optimization settings kept by the settings manager. The
 * constructor copies each setting from the manager into a property of the same name, and the
 * screen works on those copies only. The manager is written to only when SaveCommand runs, which
 * copies every value back. Changing the unit of measure converts the transportation speed in
 * place, so the number keeps describing the same speed in the new unit.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities.Settings;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
    public class SettingsScreenViewModel : ScreenViewModelBase
    {
        /// <summary>
        /// Resolved once from the SimpleIoc container; the constructor reads from this same
        /// instance and SaveCommandHandler writes back to it.
        /// </summary>
        private readonly ISettingsManager _settingsManager;
        /// <summary>
        /// Backing field for Optimization_UnitsOfMeasure; it tells the setter which unit the
        /// current speed is expressed in.
        /// </summary>
        private         UnitsOfMeasure    _unitsOfMeasure;

        public SettingsScreenViewModel()
        {
            Title    = StringResources.Settings_Title;
            ShowDialog = true;
            CanResize  = false;
            SizeToContent = true;

            _settingsManager = SimpleIoc.Default.GetInstance<ISettingsManager>();

            SaveCommand = new RelayCommand(SaveCommandHandler);

            // Display text for each unit the screen offers; only miles and kilometers are listed.
            UnitsOfMeasures = new Dictionary<UnitsOfMeasure, string>
                              {
                                  {UnitsOfMeasure.Miles, StringResources.Settings_Miles},
                                  {UnitsOfMeasure.Kilometers, StringResources.Settings_Kilometers}
                              };

            // These are plain auto-properties, so the assignments below raise no change
            // notifications.
            Optimization_DefaultTransportationSpeed = _settingsManager.Optimization_DefaultTransportationSpeed;
            Optimization_CircuityFactor             = _settingsManager.Optimization_CircuityFactor;
            Optimization_CutOff                     = _settingsManager.Optimization_CutOff;
            // Sets the field, not the property: going through the setter could convert the speed
            // just loaded, because the field still holds the enum's default before this line.
            _unitsOfMeasure                         = _settingsManager.Optimization_UnitsOfMeasure;

            Optimization_HivPrevalencePercent                     = _settingsManager.Optimization_HivPrevalencePercent;
            Optimization_CD4UseCapacityConstraint                 = _settingsManager.Optimization_CD4UseCapacityConstraint;
            Optimization_CD4PatientsOnTreatmentTestCount          = _settingsManager.Optimization_CD4PatientsOnTreatmentTestCount;
            Optimization_CD4PatientsOnPreTreatmentTestCount       = _settingsManager.Optimization_CD4PatientsOnPreTreatmentTestCount;
            Optimization_ViralLoadUseCapacityConstraint           = _settingsManager.Optimization_ViralLoadUseCapacityConstraint;
            Optimization_ViralLoadPatientsOnTreatmentTestCount    = _settingsManager.Optimization_ViralLoadPatientsOnTreatmentTestCount;
            Optimization_ViralLoadPatientsOnPreTreatmentTestCount = _settingsManager.Optimization_ViralLoadPatientsOnPreTreatmentTestCount;
            Optimization_EIDUseCapacityConstraint                 = _settingsManager.Optimization_EIDUseCapacityConstraint;
            Optimization_EIDPregnantWomenTestCount                = _settingsManager.Optimization_EIDPregnantWomenTestCount;
        }


        /// <summary>
        /// Held in whatever unit Optimization_UnitsOfMeasure currently names; the unit setter
        /// rewrites it on each switch.
        /// </summary>
        public double Optimization_DefaultTransportationSpeed { get; set; }

        public double Optimization_CircuityFactor { get; set; }

        public string Optimization_CutOff { get; set; }

        public double Optimization_HivPrevalencePercent { get; set; }

        public bool Optimization_CD4UseCapacityConstraint { get; set; }

        public double Optimization_CD4PatientsOnTreatmentTestCount { get; set; }

        public double Optimization_CD4PatientsOnPreTreatmentTestCount { get; set; }

        public bool Optimization_ViralLoadUseCapacityConstraint { get; set; }

        public double Optimization_ViralLoadPatientsOnTreatmentTestCount { get; set; }

        public double Optimization_ViralLoadPatientsOnPreTreatmentTestCount { get; set; }

        public bool Optimization_EIDUseCapacityConstraint { get; set; }

        public double Optimization_EIDPregnantWomenTestCount { get; set; }

        /// <summary>
        /// Switching units converts the speed so it stays the same physical speed. Miles to
        /// kilometers multiplies by UniversalConsts.KmInMile, and the reverse divides; both results
        /// are rounded to 3 decimals. For a factor of 1.609344, 60 becomes 96.561, and switching
        /// back gives 60.000, because the rounding loss is under 0.0005.
        /// </summary>
        public UnitsOfMeasure Optimization_UnitsOfMeasure
        {
            get
            {
                return _unitsOfMeasure;
            }
            set
            {
                // Choosing the unit already in use converts nothing, since each check needs the
                // old and new units to differ.
                if (_unitsOfMeasure == UnitsOfMeasure.Miles && value == UnitsOfMeasure.Kilometers)
                        Optimization_DefaultTransportationSpeed = System.Math.Round(Optimization_DefaultTransportationSpeed*UniversalConsts.KmInMile, 3);
                if (_unitsOfMeasure == UnitsOfMeasure.Kilometers && value == UnitsOfMeasure.Miles)
                        Optimization_DefaultTransportationSpeed = System.Math.Round(Optimization_DefaultTransportationSpeed/UniversalConsts.KmInMile, 3);
                // Stored only after the conversion, because both checks above read the old unit.
                _unitsOfMeasure = value;

                // Only the speed is announced as changed, so the view refreshes the converted
                // number; no notification is raised for the unit property here.
                RaisePropertyChanged(() => Optimization_DefaultTransportationSpeed);
            }
        }

        public Dictionary<UnitsOfMeasure, string> UnitsOfMeasures { get; private set; }

        public ICommand SaveCommand { get; private set; }


        /// <summary>
        /// Copies every value back to the settings manager, the unit included. The speed written is
        /// already expressed in that unit, because the unit setter converted it.
        /// </summary>
        private void SaveCommandHandler()
        {
            _settingsManager.Optimization_DefaultTransportationSpeed = Optimization_DefaultTransportationSpeed;
            _settingsManager.Optimization_CircuityFactor             = Optimization_CircuityFactor;
            _settingsManager.Optimization_CutOff                     = Optimization_CutOff;
            _settingsManager.Optimization_UnitsOfMeasure             = Optimization_UnitsOfMeasure;

            _settingsManager.Optimization_HivPrevalencePercent                     = Optimization_HivPrevalencePercent;
            _settingsManager.Optimization_CD4UseCapacityConstraint                 = Optimization_CD4UseCapacityConstraint;
            _settingsManager.Optimization_CD4PatientsOnTreatmentTestCount          = Optimization_CD4PatientsOnTreatmentTestCount;
            _settingsManager.Optimization_CD4PatientsOnPreTreatmentTestCount       = Optimization_CD4PatientsOnPreTreatmentTestCount;
            _settingsManager.Optimization_ViralLoadUseCapacityConstraint           = Optimization_ViralLoadUseCapacityConstraint;
            _settingsManager.Optimization_ViralLoadPatientsOnTreatmentTestCount    = Optimization_ViralLoadPatientsOnTreatmentTestCount;
            _settingsManager.Optimization_ViralLoadPatientsOnPreTreatmentTestCount = Optimization_ViralLoadPatientsOnPreTreatmentTestCount;
            _settingsManager.Optimization_EIDUseCapacityConstraint                 = Optimization_EIDUseCapacityConstraint;
            _settingsManager.Optimization_EIDPregnantWomenTestCount                = Optimization_EIDPregnantWomenTestCount;
        }
    }
}
