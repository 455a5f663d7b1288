/*
 * Exporter that writes items as rows, using the IColumnInfo headers and properties as columns, and
 * exposes its file extension and dialog filter.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	public interface IFileExport
	{
		string FileExtension { get; }
		string FileFilter { get; }
		void Export<T>(string fileName, IEnumerable<T> itemsSource, IEnumerable<IColumnInfo> columnInfos, string tableName);
	}
}
