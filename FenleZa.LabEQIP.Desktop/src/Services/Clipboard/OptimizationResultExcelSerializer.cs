/*
 * Converts optimization results to and from rows of text fields for the clipboard. GetFields
 * writes the site and the test site, then the test type, the distance and the time.
 * ConstructEntity reads the same layout back into a new entity and skips the fields it does not
 * use. Distance is written and read in the unit chosen in the settings manager, so a pasted number
 * is taken in whatever unit is current at paste time. A missing site, test site, test type or
 * distance makes ConstructEntity return null instead of a partly filled entity.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Clipboard
{
	#region Using Directives

	using GalaSoft.MvvmLight.Ioc;
	using FenleZa.LabEQIP.Data.Entities;
	using FenleZa.LabEQIP.Data.Entities.Interfaces;
	using FenleZa.LabEQIP.Data.Entities.Settings;
	using System.Collections.Generic;
	using Vici.CoolStorage;

	#endregion Using Directives

	public class OptimizationResultExcelSerializer : ExcelSerializerBase<OptimizationResult>
	{
		#region Methods

		protected override OptimizationResult ConstructEntity(IEnumerable<string> fields)
		{
			var enumerator = fields.GetEnumerator();
			// Just to be sure
			enumerator.Reset();

			var entity = CSObject<OptimizationResult>.New();
			entity.Site = GetNext<OptimizationSite>(enumerator);
			if (entity.Site == null) return null;
			// A site is found by its name; its code, latitude and longitude are passed over.
			for (var i = 0; i < 3; i++) enumerator.MoveNext();
			entity.TestSite = GetNext<OptimizationSite>(enumerator);
			if (entity.TestSite == null) return null;
			// Skips the test site's code, latitude and longitude so that the enumerator lands on
			// the test type field.
			for (var i = 0; i < 3; i++) enumerator.MoveNext();
			entity.TestType = GetNextString(enumerator);
			if (entity.TestType == null) return null;
			var distance = GetNextDouble(enumerator);
			if (!distance.HasValue) return null;
			// The same setting picks the unit in GetFields, so a round trip under one setting
			// keeps the number. For example, 12.5 written from Distance in kilometers is read back
			// into Distance.
			if (SimpleIoc.Default.GetInstance<ISettingsManager>().Optimization_UnitsOfMeasure ==
				UnitsOfMeasure.Kilometers)
				entity.Distance = distance.Value;
			else entity.DistanceInMiles = distance.Value;
			// Time is the only field taken without a null check.
			entity.Time = GetNextString(enumerator);
			return entity;
		}

		protected override IEnumerable<string> GetFields(OptimizationResult optimizationResult)
		{
			// Each site writes four fields (name, code, latitude, longitude), so a row has 11
			// fields in all; an unassigned site's missing test site writes four empty ones.
			yield return optimizationResult.Site.Name;
			yield return optimizationResult.Site.Code;
			yield return optimizationResult.Site.Latitude.ToString();
			yield return optimizationResult.Site.Longitude.ToString();
			yield return optimizationResult.TestSite?.Name;
			yield return optimizationResult.TestSite?.Code;
			yield return optimizationResult.TestSite?.Latitude.ToString();
			yield return optimizationResult.TestSite?.Longitude.ToString();
			yield return optimizationResult.TestType;
			yield return
				SimpleIoc.Default.GetInstance<ISettingsManager>().Optimization_UnitsOfMeasure ==
				UnitsOfMeasure.Kilometers
					? optimizationResult.Distance.ToString()
					: optimizationResult.DistanceInMiles.ToString();
			yield return optimizationResult.Time;
		}

		#endregion Methods
	}
}
