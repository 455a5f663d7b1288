/*
 * Checks the converter that turns a FacilityType name into its stored record and a record back
 * into its name. It also checks how the converter fails on an unknown name and on non-string
 * input.
 */
namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.Globalization;
    using FenleZa.LabEQIP.Common;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Desktop.Services.Converter;
    using Xunit;

    /// <summary>
    /// Import and export write a referenced record as its name and read the name back.
    /// </summary>
    [Collection("Database")]
    public class ConverterTests
    {
        private readonly BaseModelConverter<FacilityType> _converter = new BaseModelConverter<FacilityType>();

        public ConverterTests(DatabaseFixture database)
        {
            database.Start();
        }

        [Fact]
        public void NameTurnsIntoItsRecordAndTheRecordBackIntoItsName()
        {
            var facilityType = FacilityType.New();
            facilityType.Name = "Converter clinic";
            facilityType.Save();

            // The type descriptor context is passed as null. The name is looked up among saved
            // records, so the record must be saved first.
            var read = (FacilityType)_converter.ConvertFrom(null, CultureInfo.InvariantCulture, "Converter clinic");

            Assert.Equal(facilityType.Id, read.Id);
            Assert.Equal("Converter clinic", _converter.ConvertTo(read, typeof(string)));
        }

        [Fact]
        public void UnknownNameThrowsInvalidCast()
        {
            var exception = Assert.Throws<InvalidCastException>(() => _converter.ConvertFrom(null, CultureInfo.InvariantCulture, "No such clinic"));

            // The message names the entity type and the missing value, formatted from the
            // program's resource string.
            Assert.Equal(string.Format(StringResources.Converter_ModelNotExistsError, "FacilityType", "No such clinic"), exception.Message);
        }

        [Fact]
        public void NonStringValueIsNotSupported()
        {
            // Only strings are accepted: an int such as 5 throws NotSupportedException rather than
            // InvalidCastException.
            Assert.Throws<NotSupportedException>(() => _converter.ConvertFrom(null, CultureInfo.InvariantCulture, 5));
        }
    }
}
