using System.Reflection;

namespace FenleZa.LabEQIP.Desktop.Core
{
	/// <summary>
	/// Pairs a column header text with the PropertyInfo bound to that column.
	/// </summary>
	public interface IColumnInfo
	{
		string Header { get; set; }
		PropertyInfo BindingProperty { get; set; }
	}
}
