/*
 * Has one member for each ISettingsManager property, with matching names, so a setting can be
 * named by key as Validate does. UnitsOfMeasure lists the two distance units that
 * Optimization_UnitsOfMeasure can take.
 */
namespace FenleZa.LabEQIP.Data.Entities.Settings
{
    public enum SettingKey
    {
        Optimization_CircuityFactor,
        Optimization_DefaultTransportationSpeed,
        Optimization_CutOff,
        Optimization_UnitsOfMeasure,
        Optimization_HivPrevalencePercent,

        Optimization_CD4PatientsOnTreatmentTestCount,
        Optimization_CD4PatientsOnPreTreatmentTestCount,
        Optimization_CD4UseCapacityConstraint,

        Optimization_ViralLoadPatientsOnTreatmentTestCount,
        Optimization_ViralLoadPatientsOnPreTreatmentTestCount,
        Optimization_ViralLoadUseCapacityConstraint,


        Optimization_EIDPregnantWomenTestCount,
        Optimization_EIDUseCapacityConstraint,
        Reports_EquipmentUtilizationMarkersColor,
        System_DatabaseVersion
    }


    /// <summary>
    /// Kilometers is 0 and Miles is 1, by default enum numbering.
    /// </summary>
    public enum UnitsOfMeasure
    {
        Kilometers,
        Miles
    }
}
