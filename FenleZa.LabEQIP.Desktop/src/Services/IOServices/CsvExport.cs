namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	#region Using Directives

	using FenleZa.LabEQIP.Desktop.Core;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	#endregion Using Directives

	/// <summary>
	/// Writes a table as comma-separated UTF-8 text: a header line, then one line per item, every
	/// value between '"' with inner quotes doubled, and each line ended by CR LF, which is what
	/// CsvImport and the errors copy expect.
	/// </summary>
	public class CsvExport : FileExport
	{
		#region Fields

		private const string Delimiter = ",";
		private const string LineEnd = "\r\n";

		#endregion Fields

		#region Constructors

		public CsvExport()
		{
			FileExtension = ".csv";
			FileFilter = "CSV files (*.csv)|*.csv";
		}

		#endregion Constructors

		#region Methods

		public override void Export<T>(string fileName, IEnumerable<T> itemsSource,
			IEnumerable<IColumnInfo> columnInfos, string tableName)
		{
			var text = new StringBuilder();
			// FileExport passes the cells row by row and left to right, so a column 0 starts a
			// new line.
			FileWriter fileWriter = (item, column, row) => {
				if (column > 0)
					text.Append(Delimiter);
				else if (row > 0)
					text.Append(LineEnd);
				text.Append('"').Append(Convert.ToString(item).Replace("\"", "\"\"")).Append('"');
			};
			WriteHeader(columnInfos, fileWriter);
			WriteData(columnInfos, itemsSource, fileWriter);
			text.Append(LineEnd);
			File.WriteAllText(fileName, text.ToString());
		}

		#endregion Methods
	}
}
