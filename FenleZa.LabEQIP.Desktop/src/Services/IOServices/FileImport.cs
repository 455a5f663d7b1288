/*
 * Base for importers that read a file into new entities of type T, collect per-cell errors, and
 * can write those errors back into a spreadsheet marked in red. CreateInstance and SetProperties
 * use the Properties, TypeConverters, ValidationProcessor and Errors fields, so Import must set
 * those fields before building rows. Each value is converted, set, and then checked by the
 * validation processor for that property. CheckForErrors throws when any error was recorded, after
 * saving a highlighted copy of the source whose path OpenErrors can open.
 */
namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	#region Using Directives

	using FenleZa.LabEQIP.Common;
	using FenleZa.LabEQIP.Data.Entities;
	using FenleZa.LabEQIP.Data.Validation;
	using FenleZa.LabEQIP.Desktop.Core;
	using NLog;
	using OfficeOpenXml;
	using OfficeOpenXml.Style;
	using OfficeOpenXml.Table;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using Vici.CoolStorage;

	#endregion Using Directives

	public abstract class FileImport<T> : IFileImport<T> where T : EntityBase<T>
	{
		#region Fields

		protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		protected ValidationProcessor<T> ValidationProcessor;
		protected List<FileImportError> Errors;
		protected List<PropertyInfo> Properties;
		protected List<TypeConverter> TypeConverters;
		protected string FileName;
		protected List<T> ImportData;

		#endregion Fields

		#region Methods

		public abstract IEnumerable<T> Import(string fileName, IEnumerable<IColumnInfo> columnInfos);

		public virtual void OpenErrors()
		{
			if (!string.IsNullOrEmpty(ErrorsFilePath)) {
				// Starting the process on a file path opens that file in the program registered
				// for its extension.
				Process.Start(ErrorsFilePath);
			}
		}

		protected List<PropertyInfo> GetProperties(IEnumerable<string> propNames,
			IEnumerable<IColumnInfo> columnInfos)
		{
			// Keeps the matching columns in column order, not in propNames order. The values later
			// passed to CreateInstance are indexed in that same order.
			return
					columnInfos.Where(p => propNames.Contains(p.Header)).Select(p => p.BindingProperty).ToList();
		}

		protected List<TypeConverter> GetTypeConverters(IEnumerable<IColumnInfo> columnInfos)
		{
			return columnInfos.Select(p => TypeDescriptor.GetConverter(p.BindingProperty.PropertyType)).ToList();
		}

		protected T CreateInstance(object[] propValues, int index)
		{
			// With no mapped properties, no entity is created and default(T), which is null for
			// this reference type, is returned.
			if (Properties.Any()) {
				var instance = CSObject<T>.New();
				SetProperties(instance, propValues, index);
				return instance;
			}
			return default(T);
		}

		protected void SetProperties(T instance, object[] propValues, int index)
		{
			for (int i = 0; i < Properties.Count; ++i) {
				try {
					SetPropertyValue(instance, Properties[i], TypeConverters[i], propValues[i]);
					var propName = Properties[i].Name;
					// Column is i + 1 because sheet columns are 1-based while i is 0-based, so the
					// first property maps to column 1.
					if (!string.IsNullOrEmpty((ValidationProcessor.GetErrorsMessage(instance, propName))))
						Errors.Add(new FileImportError {
								Row = index,
								Column = i + 1,
								Message = ValidationProcessor.GetErrorsMessage(instance, propName)
						});
				} catch (Exception e) {
					// A failure is recorded instead of stopping the row, so every bad cell in the
					// file is reported in one pass.
					Errors.Add(new FileImportError { Row = index, Column = i + 1, Message = e.Message });
				}
			}
		}

		protected void SetPropertyValue(T instance, PropertyInfo property, TypeConverter converter, object value)
		{
			// Null values and unmapped properties are skipped, leaving the property as
			// CSObject.New created it.
			if (property != null && value != null) {
				// A value already of the property's type is set as it is. Anything else goes
				// through its text form; for example, a double 3.0 bound to an int property is
				// converted from "3".
				if (property.PropertyType != value.GetType()) {
					value = converter.ConvertFrom(value.ToString());
				}

				property.SetValue(instance, value, null);
			}
		}

		protected bool CheckForErrors()
		{
			if (HasErrors) {
				// The errors file is written before throwing, so a caller that catches the
				// exception can then offer OpenErrors.
				ErrorsFilePath = ExportToExcelErrors(FileName);
				throw new Exception(string.Format(StringResources.Import_FixMistakes, FileName));
			}
			return true;
		}

		protected bool IsValidExtension(string filePath)
		{
			string extension = Path.GetExtension(filePath);
			// This uses Contains rather than equality. For example, if FileExtension is ".xls",
			// the file "a.xlsx" is accepted.
			return string.IsNullOrEmpty(extension) ? false : extension.Contains(FileExtension);
		}

		public bool HasErrors
		{
			get { return Errors.Count > 0; }
		}

		public string ErrorsFilePath { get; protected set; }

		public virtual string FileExtension { get; protected set; }

		public virtual string FileFilter { get; protected set; }

		public string ExportToExcelErrors(string fileName)
		{
			try {
				using (var excelPackage = CreatePackage(fileName)) {
					// Errors are marked on the first worksheet, with Row and Column used as
					// 1-based cell indexes.
					var worksheet = excelPackage.Workbook.Worksheets.First();
					foreach (var error in Errors) {
						worksheet.Cells[error.Row, error.Column].Style.Fill.PatternType = ExcelFillStyle.Solid;
						worksheet.Cells[error.Row, error.Column].Style.Fill.BackgroundColor.SetColor(Color.Red);
						worksheet.Cells[error.Row, error.Column].AddComment(error.Message,
							StringResources.Import_Title);
					}
					// The marked copy goes to a new temporary file, so the source file is not
					// written. Because fileName now holds the temporary path, a failed save
					// reports that path in the message.
					fileName = GetTempFileName();
					excelPackage.SaveAs(new FileInfo(fileName));
				}
			} catch (Exception e) {
				string message = string.Format(StringResources.Import_ErrorsExportFailed, fileName, e.Message);
				Logger.Error(message);
				throw new Exception(message);
			}

			return fileName;
		}

		public void HighlightErrors(string fileName, string worksheetName)
		{
			try {
				using (var excelPackage = CreatePackage(fileName)) {
					// Unlike ExportToExcelErrors, this method saves the marks back into fileName
					// itself and looks up the worksheet by name.
					var worksheet = excelPackage.Workbook.Worksheets[worksheetName];
					foreach (var error in Errors) {
						worksheet.Cells[error.Row, error.Column].Style.Fill.PatternType = ExcelFillStyle.Solid;
						worksheet.Cells[error.Row, error.Column].Style.Fill.BackgroundColor.SetColor(Color.Red);
						worksheet.Cells[error.Row, error.Column].AddComment(error.Message,
							StringResources.Import_Title);
					}
					excelPackage.SaveAs(new FileInfo(fileName));
				}
			} catch (Exception e) {
				string message = string.Format(StringResources.Import_ErrorsExportFailed, fileName, e.Message);
				Logger.Error(message);
				throw new Exception(message);
			}
		}

		private string GetTempFileName()
		{
			// The name starts with the entity type, for example "Site_" followed by the random
			// part.
			var fileName = string.Format("{0}_{1}", typeof (T).Name, Path.ChangeExtension(Path.GetRandomFileName(), ".tmp"));
			// The random name, which creates no file, ends in ".tmp"; it is changed to ".xlsx" so Excel opens it.
			return Path.Combine(Path.GetTempPath(), fileName).Replace(".tmp", ".xlsx").Replace("ExportView", "_failed");
		}

		private ExcelPackage CreatePackage(string fileName)
		{
			// A .xlsx file is opened directly. Any other file is read as delimited text into a new
			// in-memory workbook so its cells can be marked the same way.
			if (fileName.Contains(".xlsx")) {
				var fi = new FileInfo(fileName);
				return new ExcelPackage(fi, true);
			}
			var ms = new MemoryStream();
			var tempPackage = new ExcelPackage(ms);
			var worksheet = tempPackage.Workbook.Worksheets.Add(typeof (T).Name);
			// Quoted fields keep any separators inside them, and SkipLinesEnd drops the last line
			// of the text.
			var format = new ExcelTextFormat {
					TextQualifier = '"', SkipLinesEnd = 1
			};
			// The final argument makes the first text line the table header, so it lands in row 1
			// with the data rows below it.
			worksheet.Cells["A1"].LoadFromText(new FileInfo(fileName), format, TableStyles.Light1, true).AutoFitColumns();

			return tempPackage;
		}

		#endregion Methods
	}
}
