/*
 * Three patient groups: on treatment, before treatment, and pregnant women.
 */
namespace FenleZa.LabEQIP.Data.Entities.MapLayers
{
    public enum PatientsType
    {
        Treatment,
        PreTreatment,
        PregnantWomen
    }
}
