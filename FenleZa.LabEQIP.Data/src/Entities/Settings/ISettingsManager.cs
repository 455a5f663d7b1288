/*
 * Typed access to stored application settings: optimization parameters, a report marker colour and
 * the database version. Each property has a SettingKey member of the same name. Validate checks a
 * candidate value against the setting that a key names.
 */
namespace FenleZa.LabEQIP.Data.Entities.Settings
{
    public interface ISettingsManager
    {
        double Optimization_CircuityFactor { get; set; }
        double Optimization_DefaultTransportationSpeed { get; set; }
        string Optimization_CutOff { get; set; }
        UnitsOfMeasure Optimization_UnitsOfMeasure { get; set; }
        double Optimization_HivPrevalencePercent { get; set; }
        double Optimization_CD4PatientsOnTreatmentTestCount { get; set; }
        double Optimization_CD4PatientsOnPreTreatmentTestCount { get; set; }
        bool Optimization_CD4UseCapacityConstraint { get; set; }
        double Optimization_ViralLoadPatientsOnTreatmentTestCount { get; set; }
        double Optimization_ViralLoadPatientsOnPreTreatmentTestCount { get; set; }
        bool Optimization_ViralLoadUseCapacityConstraint { get; set; }
        double Optimization_EIDPregnantWomenTestCount { get; set; }
        bool Optimization_EIDUseCapacityConstraint { get; set; }
        string Reports_EquipmentUtilizationMarkersColor { get; set; }
        /// <summary>
        /// Holds the date of the last applied migration. DatabaseUpdater reads it to choose pending
        /// migrations and writes it after each success.
        /// </summary>
        System.DateTime System_DatabaseVersion { get; set; }

        ValidationResult Validate(SettingKey key, object value);
    }
}
