/*
 * Overrides the transit time between two sites, stored as a time string that defaults to "1h". The
 * Site1 and Site2 pair identifies a row on import, and Site reaches the override from either end.
 */
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using FenleZa.LabEQIP.Data.Validation;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
	[MapTo("TransitTimeOverride")]
    [Validator(typeof(TransitTimeOverrideValidator))]
    [ImportKey("Site1", "Site2")]
	public abstract class TransitTimeOverride : EntityBase<TransitTimeOverride>
	{
		[ManyToOne(LocalKey = "Site1Id", ForeignKey = "Id")]
		public abstract Site Site1 { get; set; }

		[ManyToOne(LocalKey = "Site2Id", ForeignKey = "Id")]
		public abstract Site Site2 { get; set; }

		public abstract string Time { get; set; }

        protected TransitTimeOverride()
		{
            Time = "1h";
		}
	}
}
