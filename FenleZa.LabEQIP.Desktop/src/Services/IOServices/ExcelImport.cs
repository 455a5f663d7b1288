namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	#region Using Directives

	using FenleZa.LabEQIP.Data.Entities;
	using FenleZa.LabEQIP.Data.Validation;
	using FenleZa.LabEQIP.Desktop.Core;
	using OfficeOpenXml;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	#endregion Using Directives

	/// <summary>
	/// Reads a worksheet whose row 1 holds the column headers and each later row one record.
	/// Columns are matched to properties by header, so their order in the sheet does not matter
	/// for reading.
	/// </summary>
	public class ExcelImport<T> : FileImport<T> where T : EntityBase<T>
	{
		#region Constructors

		public ExcelImport()
		{
			FileExtension = ".xlsx";
			FileFilter = "Excel files (*.xlsx)|*.xlsx";
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Reads the first worksheet. Returns null for a file of another type or a sheet with no
		/// known header; any faulty cell throws after the marked copy is written to
		/// ErrorsFilePath.
		/// </summary>
		public override IEnumerable<T> Import(string fileName, IEnumerable<IColumnInfo> columnInfos)
		{
			if (!IsValidExtension(fileName))
				return null;

			IEnumerable<T> items;
			using (var package = new ExcelPackage(new FileInfo(fileName)))
				items = Import(fileName, package, columnInfos, package.Workbook.Worksheets.First().Name);
			CheckForErrors();
			return items;
		}

		/// <summary>
		/// Reads the named worksheet of an open package without throwing for faulty cells: the
		/// caller checks HasErrors. fileName only names the source in messages.
		/// </summary>
		public IEnumerable<T> Import(string fileName, ExcelPackage package, IEnumerable<IColumnInfo> columnInfos,
			string worksheetName)
		{
			FileName = fileName;
			return Import(package.Workbook.Worksheets[worksheetName], columnInfos);
		}

		protected IEnumerable<T> Import(ExcelWorksheet worksheet, IEnumerable<IColumnInfo> columnInfos)
		{
			Errors = new List<FileImportError>();
			ImportData = new List<T>();
			// Unique-property rules look at the rows read before instead of the stored records, so
			// a key repeated in the file is an error, while a stored key is left to the merge.
			ValidationProcessor = new ValidationProcessor<T>(ImportData);

			var dimension = worksheet.Dimension;
			if (dimension == null)
				return null;
			var headers = Enumerable.Range(1, dimension.End.Column).Select(c => worksheet.Cells[1, c].Text).ToList();
			var columns = columnInfos.Where(c => headers.Contains(c.Header)).ToList();
			Properties = GetProperties(headers, columnInfos);
			TypeConverters = GetTypeConverters(columns);
			if (!Properties.Any())
				return null;

			var sheetColumns = columns.Select(c => headers.IndexOf(c.Header) + 1).ToList();
			for (int row = 2; row <= dimension.End.Row; row++) {
				var propValues = sheetColumns.Select(column => worksheet.Cells[row, column].Value).ToArray();
				// Blank rows are left out.
				if (propValues.All(value => value == null))
					continue;
				ImportData.Add(CreateInstance(propValues, row));
			}
			return ImportData;
		}

		#endregion Methods
	}
}
