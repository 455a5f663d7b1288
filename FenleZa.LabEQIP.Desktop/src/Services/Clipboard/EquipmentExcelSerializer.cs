/*
 * Converts equipment to and from a sequence of three strings: name, test type and maximum
 * throughput, in the same order in both directions.
 */
using System;
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard
{
    public class EquipmentExcelSerializer : ExcelSerializerBase<Equipment>
    {
        /// <summary>
        /// Name is taken without a check. A null test type or throughput returns null before the
        /// entity is complete.
        /// </summary>
        protected override Equipment ConstructEntity(IEnumerable<String> fields)
        {
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            var equipment = CSObject<Equipment>.New();

            equipment.Name = GetNextString(enumerator);

            var testType = GetNext<TestType>(enumerator);
            if (testType == null)
                return null;

            equipment.TestType = testType;

            var throughput = GetNextDouble(enumerator);
            if (!throughput.HasValue)
                return null;

            equipment.MaxThroughput = throughput.Value;

            return equipment;
        }

        protected override IEnumerable<String> GetFields(Equipment equipment)
        {
            yield return equipment.Name;
            yield return equipment.TestType.Name;
            // Uses the current culture's number format; for example, 1.5 may be written as 1,5.
            yield return equipment.MaxThroughput.ToString();
        }
    }
}
