/*
 * Wraps a TestSitesInfo entity for binding. It holds a site's setup for one test type: the site,
 * an exclusion flag, monthly usage, three equipment slots each with a serial and manufacture and
 * install dates, and three notes. Each setter writes the model, then raises a change notification
 * named by a lambda, and Id only reads the key. Nothing here validates values or keeps one
 * property in step with another.
 */
using System;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels
{
    public class TestSitesInfoViewModel : EntityViewModelBase<TestSitesInfo>
    {
        public TestSitesInfoViewModel() : base() { }

        public TestSitesInfoViewModel(TestSitesInfo model) : base(model) { }

        public long Id
        {
            get { return Model.Id; }
        }

        public Site Site
        {
            get { return Model.Site; }
            set
            {
                // The site is assigned as given, null included.
                Model.Site = value;
                RaisePropertyChanged(() => Site);
            }
        }

        public TestType TestType
        {
			get { return Model.TestType; }
			set
			{
                Model.TestType = value;
                RaisePropertyChanged(() => TestType);
			}
        }

        public bool IsExcluded
        {
			get { return Model.IsExcluded; }
			set
			{
                // The flag is only stored on the model; this class does not act on it.
                Model.IsExcluded = value;
                RaisePropertyChanged(() => IsExcluded);
			}
        }



        /// <summary>
        /// Testing days per month. Calculations multiplies this by MaxThroughput and
        /// 12, so 0 gives zero capacity and the utilization comes out as 0.
        /// </summary>
        public int MonthUsage
        {
			get { return Model.MonthUsage; }
			set
			{
                // No range check; a negative value gives a negative yearly capacity, and so a
                // negative utilization, in Calculations.
                Model.MonthUsage = value;
                RaisePropertyChanged(() => MonthUsage);
			}
        }

        public Equipment PrimaryEquip
        {
			get { return Model.PrimaryEquip; }
			set
			{
                // The equipment reference and its serial and dates are separate properties, so
                // replacing the equipment leaves the old serial and dates in place.
                Model.PrimaryEquip = value;
                RaisePropertyChanged(() => PrimaryEquip);
			}
        }


        public string PrimaryEquipSerial
        {
			get { return Model.PrimaryEquipSerial; }
			set
			{
                Model.PrimaryEquipSerial = value;
                RaisePropertyChanged(() => PrimaryEquipSerial);
			}
        }

        public DateTime? PrimaryEquipMfgDate
        {
			get { return Model.PrimaryEquipMfgDate; }
			set
			{
                // Nullable dates pass through unchanged, so null clears the stored date.
                Model.PrimaryEquipMfgDate = value;
                RaisePropertyChanged(() => PrimaryEquipMfgDate);
			}
        }

        public DateTime? PrimaryEquipInstallDate
        {
			get { return Model.PrimaryEquipInstallDate; }
			set
			{
                Model.PrimaryEquipInstallDate = value;
                RaisePropertyChanged(() => PrimaryEquipInstallDate);
			}
        }

        public Equipment SecondaryEquip
        {
			get { return Model.SecondaryEquip; }
			set
			{
                // No order is enforced between slots, so a secondary equipment can be set while
                // the primary is null.
                Model.SecondaryEquip = value;
                RaisePropertyChanged(() => SecondaryEquip);
			}
        }



        public string SecondaryEquipSerial
        {
			get { return Model.SecondaryEquipSerial; }
			set
			{
                Model.SecondaryEquipSerial = value;
                RaisePropertyChanged(() => SecondaryEquipSerial);
			}
        }

        public DateTime? SecondaryEquipMfgDate
        {
			get { return Model.SecondaryEquipMfgDate; }
			set
			{
                Model.SecondaryEquipMfgDate = value;
                RaisePropertyChanged(() => SecondaryEquipMfgDate);
			}
        }

        public DateTime? SecondaryEquipInstallDate
        {
			get { return Model.SecondaryEquipInstallDate; }
			set
			{
                Model.SecondaryEquipInstallDate = value;
                RaisePropertyChanged(() => SecondaryEquipInstallDate);
			}
        }

        public Equipment TertiaryEquip
        {
			get { return Model.TertiaryEquip; }
			set
			{
                // The tertiary slot follows the same pattern as the primary and secondary ones,
                // with no dependency on either.
                Model.TertiaryEquip = value;
                RaisePropertyChanged(() => TertiaryEquip);
			}
        }

        public string TertiaryEquipSerial
        {
			get { return Model.TertiaryEquipSerial; }
			set
			{
                Model.TertiaryEquipSerial = value;
                RaisePropertyChanged(() => TertiaryEquipSerial);
			}
        }

        public DateTime? TertiaryEquipMfgDate
        {
			get { return Model.TertiaryEquipMfgDate; }
			set
			{
                Model.TertiaryEquipMfgDate = value;
                RaisePropertyChanged(() => TertiaryEquipMfgDate);
			}
        }

        public DateTime? TertiaryEquipInstallDate
        {
			get { return Model.TertiaryEquipInstallDate; }
			set
			{
                Model.TertiaryEquipInstallDate = value;
                RaisePropertyChanged(() => TertiaryEquipInstallDate);
			}
        }

        
        public string Notes1
        {
			get { return Model.Notes1; }
			set
			{
                // Notes are stored exactly as given, including null or empty text.
                Model.Notes1 = value;
				RaisePropertyChanged(() => Notes1);
			}
        }
        public string Notes2
        {
			get { return Model.Notes2; }
			set
			{
                Model.Notes2 = value;
				RaisePropertyChanged(() => Notes2);
			}
        }
        public string Notes3
        {
			get { return Model.Notes3; }
			set
			{
                Model.Notes3 = value;
				RaisePropertyChanged(() => Notes3);
			}
        }
	}
}
