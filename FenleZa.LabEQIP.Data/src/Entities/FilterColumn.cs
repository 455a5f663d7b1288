/*
 * Maps one condition of a Filter, a column name with its filter text, to the FilterColumn table;
 * its Filter link is the reverse of Filter.Columns.
 */
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("FilterColumn")]
    public abstract class FilterColumn : EntityBase<FilterColumn>
    {
        [ManyToOne(ForeignKey = "Id", LocalKey = "FilterId")]
        public abstract Filter Filter { get; set; }

        public abstract string Column { get; set; }
        public abstract string ColumnFilter { get; set; }
    }
}
