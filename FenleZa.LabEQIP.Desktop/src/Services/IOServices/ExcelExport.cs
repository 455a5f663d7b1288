namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	#region Using Directives

	using FenleZa.LabEQIP.Desktop.Core;
	using OfficeOpenXml;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;

	#endregion Using Directives

	/// <summary>
	/// Writes tables as worksheets of an .xlsx workbook, one sheet per table named after it, with
	/// the headers in row 1.
	/// </summary>
	public class ExcelExport : FileExport
	{
		#region Constructors

		public ExcelExport()
		{
			FileExtension = ".xlsx";
			FileFilter = "Excel files (*.xlsx)|*.xlsx";
		}

		#endregion Constructors

		#region Methods

		public override void Export<T>(string fileName, IEnumerable<T> itemsSource,
			IEnumerable<IColumnInfo> columnInfos, string tableName)
		{
			// SaveAs overwrites an existing file.
			using (var package = new ExcelPackage()) {
				Export(package, itemsSource, columnInfos, tableName, Color.Empty);
				package.SaveAs(new FileInfo(fileName));
			}
		}

		/// <summary>
		/// Adds one worksheet named tableName to the package; an empty tabColor leaves the tab
		/// uncoloured. The package is not saved here.
		/// </summary>
		public void Export<T>(ExcelPackage package, IEnumerable<T> itemsSource,
			IEnumerable<IColumnInfo> columnInfos, string tableName, Color tabColor)
		{
			var worksheet = package.Workbook.Worksheets.Add(tableName);
			if (!tabColor.IsEmpty)
				worksheet.TabColor = tabColor;

			// Excel cells are one-based, so FileExport's header row 0 lands in row 1.
			FileWriter fileWriter = (item, column, row) => worksheet.Cells[row + 1, column + 1].Value = item;
			WriteHeader(columnInfos, fileWriter);
			WriteData(columnInfos, itemsSource, fileWriter);
			worksheet.Row(1).Style.Font.Bold = true;
		}

		#endregion Methods
	}
}
