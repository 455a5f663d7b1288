/*
 * Maps one site's setup for one test type to the TestSitesInfo table. The record holds an
 * exclusion flag, a monthly usage figure, three notes, and up to three pieces of equipment, each
 * with a serial and manufacture and install dates. Each equipment slot has its own key column.
 * Equipment lists these rows back through its PrimaryTestSites, SecondaryTestSites and
 * TertiaryTestSites collections. AllEquipments walks the three slots in order for callers that
 * need every piece.
 */
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using FenleZa.LabEQIP.Data.Validation;
using System;
using System.Collections.Generic;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("TestSitesInfo")]
    [Validator(typeof(TestSitesInfoValidator))]
    [ImportKey("Site", "TestType")]
    public abstract class TestSitesInfo : EntityBase<TestSitesInfo>
    {
        [ManyToOne(LocalKey = "SiteId", ForeignKey = "Id")]
        public abstract Site Site { get; set; }

        [ManyToOne(LocalKey = "TestTypeId", ForeignKey = "Id")]
        public abstract TestType TestType { get; set; }

        public abstract bool IsExcluded { get; set; }
        public abstract int MonthUsage { get; set; }

        [ManyToOne(LocalKey = "PrimaryEquipId", ForeignKey = "Id")]
        public abstract Equipment PrimaryEquip { get; set; }
        public abstract string PrimaryEquipSerial { get; set; }
        public abstract DateTime? PrimaryEquipMfgDate { get; set; }
        public abstract DateTime? PrimaryEquipInstallDate { get; set; }

        [ManyToOne(LocalKey = "SecondaryEquipId", ForeignKey = "Id")]
        public abstract Equipment SecondaryEquip { get; set; }
        public abstract string SecondaryEquipSerial { get; set; }
        public abstract DateTime? SecondaryEquipMfgDate { get; set; }
        public abstract DateTime? SecondaryEquipInstallDate { get; set; }

        [ManyToOne(LocalKey = "TertiaryEquipId", ForeignKey = "Id")]
        public abstract Equipment TertiaryEquip { get; set; }
        public abstract string TertiaryEquipSerial { get; set; }
        public abstract DateTime? TertiaryEquipMfgDate { get; set; }
        public abstract DateTime? TertiaryEquipInstallDate { get; set; }

        public abstract string Notes1 { get; set; }
        public abstract string Notes2 { get; set; }
        public abstract string Notes3 { get; set; }

        protected TestSitesInfo()
        {
            IsExcluded = false;
            // New records start with MonthUsage 22 rather than 0.
            MonthUsage = 22;
            Notes1 = string.Empty;
            Notes2 = string.Empty;
            Notes3 = string.Empty;
        }

        /// <summary>
        /// Being an iterator, it reads the three links again on each enumeration instead of
        /// capturing them when the property is read; the order is primary, secondary, tertiary.
        /// </summary>
        public IEnumerable<Equipment> AllEquipments
        {
            get
            {
                // PrimaryEquip is yielded without a null check, while the secondary and tertiary
                // slots are skipped when empty, so the sequence always has at least one element,
                // which is null when no primary is set.
                yield return PrimaryEquip;
                if (SecondaryEquip != null)
                    yield return SecondaryEquip;
                if (TertiaryEquip != null)
                    yield return TertiaryEquip;
            }
        }
    }
}
