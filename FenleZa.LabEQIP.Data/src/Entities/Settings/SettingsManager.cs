/*
 * Reads and writes typed application settings kept as key and value strings in the Setting table.
 * Each public property turns its SettingKey into a string through GetValue or SetValue, parses or
 * formats it with the invariant culture, and falls back to a built-in default when the row is
 * missing or does not parse. Reads go through a per-instance cache that also remembers missing
 * keys as null. Writes validate first, then save the row, then update the cache, and Validate is
 * public so callers can check a value before assigning it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Validation.Converters;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities.Settings
{
    public class SettingsManager : ISettingsManager
    {
        /// <summary>
        /// Entries are replaced only by SetValue or removed only by ClearValue, so rows changed by
        /// other code stay unseen by this instance.
        /// </summary>
        private readonly Dictionary<SettingKey, string> _cache;

        public SettingsManager()
        {
            _cache = new Dictionary<SettingKey, string>();
        }

        public double Optimization_CircuityFactor
        {
            // Defaults such as 1.2 are returned but not written back, so the row stays absent
            // until a setter runs; Validate requires at least 1 here.
            get { return GetDouble(SettingKey.Optimization_CircuityFactor) ?? 1.2d; }
            set { SetDouble(SettingKey.Optimization_CircuityFactor, value); }
        }

        public double Optimization_DefaultTransportationSpeed
        {
            // The speed must be strictly above zero to pass Validate.
            get { return GetDouble(SettingKey.Optimization_DefaultTransportationSpeed) ?? 40d; }
            set { SetDouble(SettingKey.Optimization_DefaultTransportationSpeed, value); }
        }

        public string Optimization_CutOff
        {
            get
            {
                // An empty stored string counts as unset, so the getter returns "24h" for both a
                // missing and an empty row.
                string s = GetValue(SettingKey.Optimization_CutOff);
                return !String.IsNullOrEmpty(s) ? s : "24h";
            }
            set { SetValue(SettingKey.Optimization_CutOff, value); }
        }

        public UnitsOfMeasure Optimization_UnitsOfMeasure
        {
            // Stored as the enum name, for example Kilometers, and parsed back ignoring case.
            get { return GetUnitsOfMeasure(SettingKey.Optimization_UnitsOfMeasure) ?? UnitsOfMeasure.Kilometers; }
            set { SetUnitsOfMeasure(SettingKey.Optimization_UnitsOfMeasure, value); }
        }

        public double Optimization_HivPrevalencePercent
        {
            // Validate accepts 0 through 100 inclusive: 5 passes, and for 100.5 SetValue throws
            // ArgumentException.
            get { return GetDouble(SettingKey.Optimization_HivPrevalencePercent) ?? 5d; }
            set { SetDouble(SettingKey.Optimization_HivPrevalencePercent, value); }
        }

        public double Optimization_CD4PatientsOnTreatmentTestCount
        {
            // The five per-patient test counts share one Validate case that only requires zero or
            // more, though their defaults differ.
            get { return GetDouble(SettingKey.Optimization_CD4PatientsOnTreatmentTestCount) ?? 2; }
            set { SetDouble(SettingKey.Optimization_CD4PatientsOnTreatmentTestCount, value); }
        }

        public double Optimization_CD4PatientsOnPreTreatmentTestCount
        {
            get { return GetDouble(SettingKey.Optimization_CD4PatientsOnPreTreatmentTestCount) ?? 2; }
            set { SetDouble(SettingKey.Optimization_CD4PatientsOnPreTreatmentTestCount, value); }
        }

        public bool Optimization_CD4UseCapacityConstraint
        {
            // An unparseable stored string reads as the default true, the same as a missing row.
            get { return GetBoolean(SettingKey.Optimization_CD4UseCapacityConstraint) ?? true; }
            set { SetBoolean(SettingKey.Optimization_CD4UseCapacityConstraint, value); }
        }

        public double Optimization_ViralLoadPatientsOnTreatmentTestCount
        {
            get { return GetDouble(SettingKey.Optimization_ViralLoadPatientsOnTreatmentTestCount) ?? 1; }
            set { SetDouble(SettingKey.Optimization_ViralLoadPatientsOnTreatmentTestCount, value); }
        }

        public double Optimization_ViralLoadPatientsOnPreTreatmentTestCount
        {
            get { return GetDouble(SettingKey.Optimization_ViralLoadPatientsOnPreTreatmentTestCount) ?? 0; }
            set { SetDouble(SettingKey.Optimization_ViralLoadPatientsOnPreTreatmentTestCount, value); }
        }

        public bool Optimization_ViralLoadUseCapacityConstraint
        {
            get { return GetBoolean(SettingKey.Optimization_ViralLoadUseCapacityConstraint) ?? true;}
            set { SetBoolean(SettingKey.Optimization_ViralLoadUseCapacityConstraint, value); }
        }

        public double Optimization_EIDPregnantWomenTestCount
        {
            get { return GetDouble(SettingKey.Optimization_EIDPregnantWomenTestCount) ?? 2; }
            set { SetDouble(SettingKey.Optimization_EIDPregnantWomenTestCount, value); }
        }

        public bool Optimization_EIDUseCapacityConstraint
        {
            get { return GetBoolean(SettingKey.Optimization_EIDUseCapacityConstraint) ?? true; }
            set { SetBoolean(SettingKey.Optimization_EIDUseCapacityConstraint, value); }
        }

        public string Reports_EquipmentUtilizationMarkersColor
        {
            get
            {
                string s = GetValue(SettingKey.Reports_EquipmentUtilizationMarkersColor);
                // The colour has no Validate case, so any string is stored, and an empty one reads
                // back as the default.
                return !String.IsNullOrEmpty(s) ? s : "#FF00FFFF";
            }
            set { SetValue(SettingKey.Reports_EquipmentUtilizationMarkersColor, value); }
        }

        public DateTime System_DatabaseVersion
        {
            // Kept as the DateTime's tick count; the Kind is not stored, so values read back with
            // unspecified Kind.
            get { return GetDateTime(SettingKey.System_DatabaseVersion) ?? DateTime.MinValue; }
            set { SetDateTime(SettingKey.System_DatabaseVersion, value); }
        }

        public ValidationResult Validate(SettingKey key, object value)
        {
            switch (key)
            {
                case SettingKey.Optimization_CircuityFactor:
                    // With the invariant culture "1.2" reads as 1.2 and passes, while "0.9" fails
                    // with the greater-or-equal-one message.
                    return (Convert.ToDouble(value, CultureInfo.InvariantCulture) >= 1d)
                        ? new ValidationResult(true)
                        : new ValidationResult(false,
                            String.Format(StringResources.Validation_GreaterEqualOne, "Distance Adjustment"));

                case SettingKey.Optimization_DefaultTransportationSpeed:
                    return (Convert.ToDouble(value, CultureInfo.InvariantCulture) > 0d)
                        ? new ValidationResult(true)
                        : new ValidationResult(false, String.Format(StringResources.Validation_GreaterEqualZero, "Transportation Speed"));

                // Any exception from TimeSpanConverter becomes an invalid result carrying that
                // exception's own message.
                case SettingKey.Optimization_CutOff:
                    try
                    {
                        TimeSpanConverter.ConvertToTimeSpan(value.ToString());
                        return new ValidationResult(true);
                    }
                    catch (Exception ex)
                    {
                        return new ValidationResult(false, ex.Message);
                    }

                case SettingKey.Optimization_UnitsOfMeasure:
                    UnitsOfMeasure units;
                    // Ignores case, like GetUnitsOfMeasure, so text that reads back also
                    // validates.
                    return Enum.TryParse(value.ToString(), true, out units)
                        ? new ValidationResult(true)
                        : new ValidationResult(false, StringResources.SettingsManager_KmOrMile);

                case SettingKey.Optimization_HivPrevalencePercent:
                    return (Convert.ToDouble(value, CultureInfo.InvariantCulture) >= 0d && Convert.ToDouble(value, CultureInfo.InvariantCulture) <= 100d)
                        ? new ValidationResult(true)
                        : new ValidationResult(false, String.Format(StringResources.Validation_Range, "Hiv Prevalence %", 0, 100));

                case SettingKey.Optimization_CD4PatientsOnTreatmentTestCount:
                case SettingKey.Optimization_CD4PatientsOnPreTreatmentTestCount:
                case SettingKey.Optimization_ViralLoadPatientsOnTreatmentTestCount:
                case SettingKey.Optimization_ViralLoadPatientsOnPreTreatmentTestCount:
                case SettingKey.Optimization_EIDPregnantWomenTestCount:
                    return (Convert.ToDouble(value, CultureInfo.InvariantCulture) >= 0d)
                        ? new ValidationResult(true)
                        : new ValidationResult(false, String.Format(StringResources.Validation_GreaterEqualZero, "Number of Tests per Patient / Year"));

                // Keys without a case, such as the booleans, the marker colour and the database
                // version, pass without checks.
                default:
                    return new ValidationResult(true);
            }
        }

        #region Private Helpers

        /// <summary>
        /// Returns null both for a missing row and for text bool.TryParse rejects, so the property
        /// default covers either case.
        /// </summary>
        private bool? GetBoolean(SettingKey key)
        {
            var s = GetValue(key);

            if (String.IsNullOrEmpty(s)) return null;

            bool v;
            return bool.TryParse(s, out v) ? v : (bool?)null;
        }

        /// <summary>
        /// A null value deletes the row instead of storing text; the public properties pass only
        /// non-null values, so they always reach SetValue.
        /// </summary>
        private void SetBoolean(SettingKey key, bool? value)
        {
            if (value == null)
            {
                ClearValue(key);
            }
            else
            {
                // Writes "True" or "False", which GetBoolean parses back.
                SetValue(key, value.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private double? GetDouble(SettingKey key)
        {
            var s = GetValue(key);
            
            if (String.IsNullOrEmpty(s)) return null;
            
            double v;
            // NumberStyles.Number allows a sign, thousands separators and a decimal point, so
            // "1,000.5" reads as 1000.5; a failed parse gives null and the caller's default.
            return Double.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out v) ? v : (double?)null;
        }

        private void SetDouble(SettingKey key, double? value)
        {
            if (value == null)
            {
                ClearValue(key);
            }
            else
            {
                // Formatting and parsing both use the invariant culture, so 1.5 is stored as "1.5"
                // whatever the machine's regional settings.
                SetValue(key, value.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private long? GetLong(SettingKey key)
        {
            var s = GetValue(key);

            if (String.IsNullOrEmpty(s)) return null;

            long v;
            // Parses the stored tick count for GetDateTime with the same invariant rules as
            // GetDouble.
            return Int64.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out v) ? v : (long?) null;
        }

        private void SetLong(SettingKey key, long? value)
        {
            if (value == null)
            {
                ClearValue(key);
            }
            else
            {
                SetValue(key, value.Value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private DateTime? GetDateTime(SettingKey key)
        {
            var ticks = GetLong(key);
            // A missing or unparseable tick count gives null, and the property then supplies
            // DateTime.MinValue.
            return (ticks == null) ? (DateTime?)null : new DateTime(ticks.Value);
        }

        private void SetDateTime(SettingKey key, DateTime? value)
        {
            // Storing Ticks lets a DateTime round-trip to the tick, independent of culture.
            SetLong(key, (value == null) ? null : (long?)(value.Value.Ticks));
        }

        private UnitsOfMeasure? GetUnitsOfMeasure(SettingKey key)
        {
            string s = GetValue(key);
            
            if (String.IsNullOrEmpty(s)) return null;
            
            UnitsOfMeasure v;
            // Ignores case, so "kilometers" and "Kilometers" both read back as
            // UnitsOfMeasure.Kilometers.
            return Enum.TryParse(s, true, out v) ? v : (UnitsOfMeasure?)null;
        }

        private void SetUnitsOfMeasure(SettingKey key, UnitsOfMeasure? value)
        {
            if (value == null)
            {
                ClearValue(key);
            }
            else
            {
                // Enum ToString writes the member name, which both GetUnitsOfMeasure and Validate
                // parse.
                SetValue(key, value.Value.ToString());
            }
        }

        private string GetValue(SettingKey key)
        {
            string value;
            // A cached null also counts as a hit, so a key with no row costs one query per
            // instance, not one per read.
            if (_cache.TryGetValue(key, out value)) return value;

            var setting = GetSetting(key);
            value = (setting == null) ? null : setting.Value;
            
            // Add cannot collide here because the lookup above just missed for this key.
            _cache.Add(key,value);
            return value;
        }

        private void SetValue(SettingKey key, string value)
        {
            // Validation runs first, so an invalid value is neither saved nor cached; the caller
            // gets an ArgumentException with the result's message.
            var validationResult = Validate(key, value);
            if (!validationResult.IsValid)
                throw new ArgumentException(validationResult.ErrorMessage);

            // The row is looked up again because the cache holds only the value string, not the
            // entity to save.
            var setting = GetSetting(key);
            if (setting == null)
            {
                // With no row yet, a new one is created and keyed by the enum name, the same text
                // GetSetting searches for.
                setting = CSObject<Setting>.New();
                setting.Key = key.ToString();
            }
            setting.Value = value;
            setting.Save();
            // The cache changes only after Save returns, so a failed save leaves the previous
            // cached value in place.
            _cache[key] = value;
        }

        private void ClearValue(SettingKey key)
        {
            var setting = GetSetting(key);
            if (setting != null)
            {
                setting.Delete();
                // Removing the entry makes the next GetValue query again and then cache null.
                _cache.Remove(key);
            }
        }

        private static Setting GetSetting(SettingKey key)
        {
            // Matches rows by the enum name through a bound parameter and takes the first; callers
            // treat a null result as no row.
            return CSObject<Setting>.ReadFirst("Key = @Key", "@Key", key.ToString());
        }

        #endregion Private Helpers
    }
}
