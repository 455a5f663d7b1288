/*
 * Maps a piece of equipment, with a Name and a MaxThroughput, to the Equipment table and lists the
 * TestSitesInfo rows that use it in each of three slots. The three collections are the inverse of
 * the PrimaryEquip, SecondaryEquip and TertiaryEquip keys in TestSitesInfo.
 */
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("Equipment")]
    [Validator(typeof(EquipmentValidator))]
    [ImportKey("Name")]
    public abstract class Equipment : EntityBase<Equipment>
    {
        public abstract string Name { get; set; }
        public abstract double MaxThroughput { get; set; }

        /// <summary>
        /// Unlike the links in EqaResult, this TestType link has no Prefetch mark.
        /// </summary>
        [ManyToOne(LocalKey = "TestTypeId", ForeignKey = "Id")]
        public abstract TestType TestType { get; set; }


        [OneToMany(LocalKey = "Id", ForeignKey = "PrimaryEquipId")]
        public abstract CSList<TestSitesInfo> PrimaryTestSites { get; set; }

        [OneToMany(LocalKey = "Id", ForeignKey = "SecondaryEquipId")]
        public abstract CSList<TestSitesInfo> SecondaryTestSites { get; set; }

        [OneToMany(LocalKey = "Id", ForeignKey = "TertiaryEquipId")]
        public abstract CSList<TestSitesInfo> TertiaryTestSites { get; set; }

        protected Equipment()
        {
            Name = string.Empty;
            MaxThroughput = 0;
        }

        /// <summary>
        /// Returns Name, so converting the equipment to a string shows its name, which is empty
        /// until set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
