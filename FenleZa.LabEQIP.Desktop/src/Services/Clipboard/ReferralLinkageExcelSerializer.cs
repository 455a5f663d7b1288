/*
 * Converts referral linkages to and from three clipboard fields: the site name, the test type name
 * and the test site name, in that order. ConstructEntity reads them back in the same order and
 * returns null as soon as any one of them yields null, so a row is taken whole or not at all.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Clipboard
{
	#region Using Directives

	using FenleZa.LabEQIP.Data.Entities;
	using System.Collections.Generic;
	using Vici.CoolStorage;

	#endregion Using Directives

	public class ReferralLinkageExcelSerializer : ExcelSerializerBase<ReferralLinkage>
	{
		#region Methods

		protected override ReferralLinkage ConstructEntity(IEnumerable<string> fields)
		{
			var enumerator = fields.GetEnumerator();
			// Just to be sure
			enumerator.Reset();

			var entity = CSObject<ReferralLinkage>.New();
			entity.Site = GetNext<Site>(enumerator);
			if (entity.Site == null) return null;
			entity.TestType = GetNext<TestType>(enumerator);
			if (entity.TestType == null) return null;
			entity.TestSite = GetNext<Site>(enumerator);
			if (entity.TestSite == null) return null;

			return entity;
		}

		protected override IEnumerable<string> GetFields(ReferralLinkage referralLinkage)
		{
			// The order here must match the reads in ConstructEntity. Swapping two lines would
			// send names to the wrong lookups.
			yield return referralLinkage.Site.Name;
			yield return referralLinkage.TestType.Name;
			yield return referralLinkage.TestSite.Name;
		}

		#endregion Methods
	}
}
