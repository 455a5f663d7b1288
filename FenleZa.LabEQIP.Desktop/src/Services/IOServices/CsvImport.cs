namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	#region Using Directives

	using FenleZa.LabEQIP.Data.Entities;
	using FenleZa.LabEQIP.Desktop.Core;
	using OfficeOpenXml;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	#endregion Using Directives

	/// <summary>
	/// Reads a comma-separated file with '"' around values, as CsvExport writes it, by loading it
	/// into an in-memory worksheet the way the errors copy is built, so error rows and columns
	/// point at the same cells.
	/// </summary>
	public class CsvImport<T> : ExcelImport<T> where T : EntityBase<T>
	{
		#region Constructors

		public CsvImport()
		{
			FileExtension = ".csv";
			FileFilter = "CSV files (*.csv)|*.csv";
		}

		#endregion Constructors

		#region Methods

		public override IEnumerable<T> Import(string fileName, IEnumerable<IColumnInfo> columnInfos)
		{
			if (!IsValidExtension(fileName))
				return null;

			IEnumerable<T> items;
			using (var package = new ExcelPackage()) {
				var worksheet = package.Workbook.Worksheets.Add(typeof (T).Name);
				// Unquoted numbers and dates are read as such and turned back to text before
				// conversion; an empty value is left unset.
				var format = new ExcelTextFormat {
						TextQualifier = '"', SkipLinesEnd = 1, Encoding = Encoding.UTF8
				};
				worksheet.Cells["A1"].LoadFromText(new FileInfo(fileName), format);
				FileName = fileName;
				items = Import(worksheet, columnInfos);
			}
			CheckForErrors();
			return items;
		}

		#endregion Methods
	}
}
