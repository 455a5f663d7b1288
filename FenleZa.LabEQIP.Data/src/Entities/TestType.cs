/*
 * Describes one kind of laboratory test as a TestType row, validated by TestTypeValidator and
 * imported by Name. It owns equipment, EQA results, site links, map layers, referral links and
 * optimization results through TestTypeId columns. Three properties recognise the CD4, Viral Load
 * and EID types by their exact names.
 */
using System;
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Data.Validation;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
	[MapTo("TestType")]
    [Validator(typeof(TestTypeValidator))]
    [ImportKey("Name")]
	public abstract class TestType : EntityBase<TestType>
	{
		public abstract string Name { get; set; }
		public abstract string Description { get; set; }
		public abstract double PassingThreshold { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestTypeId")]
		public abstract CSList<Equipment> Equipments { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestTypeId")]
		public abstract CSList<EqaResult> EqaResults { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestTypeId")]
		public abstract CSList<TestSitesInfo> TestSitesInfos { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestTypeId")]
		public abstract CSList<SiteMapLayer> SiteMapLayers { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestTypeId")]
		public abstract CSList<EquipmentUtilizationMapLayer> EquipmentUtilizationLayers { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestTypeId")]
		public abstract CSList<EQAPerformanceMapLayer> EQAPerformanceLayers { get; set; }

		/// <summary>
		/// Mirrors Site.TestTypes over the same TestSitesInfo link table, with the local and
		/// foreign link keys swapped.
		/// </summary>
		[ManyToMany("TestSitesInfo", LocalLinkKey = "TestTypeId", ForeignLinkKey = "SiteId", Pure = true)]
		public abstract CSList<Site> Sites { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestTypeId")]
		public abstract CSList<ReferralLinkage> ReferralLinks { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestTypeId")]
		public abstract CSList<OptimizationResult> OutputData { get; set; }

		/// <summary>
		/// Defaults keep Name and Description non-null and set the passing threshold to zero on a
		/// new row.
		/// </summary>
		protected TestType()
		{
			Name = string.Empty;
			Description = string.Empty;
            PassingThreshold = 0d;
		}

        /// <summary>
        /// Trims only the stored Name, not the argument, and compares case-sensitively: " CD4 "
        /// matches "CD4", "cd4" does not, and a null or empty Name never matches.
        /// </summary>
        private bool IsSameName(string name)
        {
            return (!String.IsNullOrEmpty(Name) && Name.Trim() == name);
        }

        public bool IsCD4
        {
            get
            {
                return IsSameName("CD4");
            }
        }

        public bool IsViralLoad
        {
            get
            {
                return IsSameName("Viral Load");
            }
        }

        public bool IsEID
        {
            get
            {
                return IsSameName("EID");
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
