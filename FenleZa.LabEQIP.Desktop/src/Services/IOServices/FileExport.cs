/*
 * Base for exporters that write a list of items to a file as a table. A subclass implements Export
 * and supplies a FileWriter callback that puts one value at a given column and row. WriteHeader
 * fills row 0 with the column headers. WriteData fills one row per item from row 1 upward, turning
 * each column's bound property into text with the TypeDescriptor converter for that property's
 * type.
 */
namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	#region Using Directives

	using FenleZa.LabEQIP.Desktop.Core;
	using NLog;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	#endregion Using Directives

	public abstract class FileExport : IFileExport
	{
		#region Delegates

		protected delegate void FileWriter(object item, int column, int row);

		#endregion Delegates

		#region Fields

		protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		#endregion Fields

		#region Methods

		public abstract void Export<T>(string fileName, IEnumerable<T> itemsSource,
			IEnumerable<IColumnInfo> columnInfos, string tableName);

		protected void WriteData<T>(IEnumerable<IColumnInfo> columnInfos, IEnumerable<T> itemsSource, FileWriter fileWriter)
		{
			// Rows start at 1 because WriteHeader uses row 0.
			int index = 1;
			foreach (T item in itemsSource)
			{
				int column = 0;
				foreach (var info in columnInfos)
				{
					var value = info.BindingProperty.GetValue(item, null);
					// The converter is chosen by property type, not by column, so two columns of
					// the same type are always written alike.
					var converter = TypeDescriptor.GetConverter(info.BindingProperty.PropertyType);
					fileWriter(converter.ConvertTo(value, typeof (String)), column++, index);
				}
				index++;
			}
		}

		protected void WriteHeader(IEnumerable<IColumnInfo> columnInfos, FileWriter fileWriter)
		{
			int column = 0;
			foreach (var info in columnInfos)
				fileWriter(info.Header, column++, 0);
		}

		#endregion Methods

		#region Properties

		public virtual string FileExtension { get; protected set; }
		public virtual string FileFilter { get; protected set; }

		#endregion Properties
	}
}
