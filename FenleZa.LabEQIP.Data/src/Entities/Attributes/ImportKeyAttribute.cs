/*
 * Attaches a list of field names to an entity class. The constructor stores the list unchanged in
 * Fields.
 */
using System;

namespace FenleZa.LabEQIP.Data.Entities.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ImportKeyAttribute: Attribute
    {
        public string[] Fields { get; set; }
        public ImportKeyAttribute(params string[] fields)
        {
            Fields = fields;
        }
    }
}
