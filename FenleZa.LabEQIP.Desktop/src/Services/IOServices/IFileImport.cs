/*
 * Reads typed rows from a file using IColumnInfo columns, and exposes an errors file path that
 * OpenErrors opens for review.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	public interface IFileImport<T>
	{
		string FileExtension { get; }
		string FileFilter { get; }
		string ErrorsFilePath { get; }
		IEnumerable<T> Import(string fileName, IEnumerable<IColumnInfo> columnInfos);
		void OpenErrors();
	}
}
