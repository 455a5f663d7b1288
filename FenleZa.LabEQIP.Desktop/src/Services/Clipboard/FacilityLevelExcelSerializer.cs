/*
 * Turns a facility level into a single clipboard field holding its name, and builds a new unsaved
 * facility level from such a row of fields using the base serializer's reading helpers.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Clipboard
{
	#region Using Directives

	using FenleZa.LabEQIP.Data.Entities;
	using System.Collections.Generic;
	using Vici.CoolStorage;

	#endregion Using Directives

	public class FacilityLevelExcelSerializer : ExcelSerializerBase<FacilityLevel>
	{
		#region Methods

		protected override FacilityLevel ConstructEntity(IEnumerable<string> fields)
		{
			var enumerator = fields.GetEnumerator();
			// Just to be sure
			enumerator.Reset();

			var entity = CSObject<FacilityLevel>.New();
			// Only the first field is read, so any further fields in the row are ignored.
			entity.Name = GetNextString(enumerator);
			return entity;
		}

		protected override IEnumerable<string> GetFields(FacilityLevel facilityLevel)
		{
			yield return facilityLevel.Name;
		}

		#endregion Methods
	}
}
