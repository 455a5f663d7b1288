/*
 * Contract for database backups, automatic backups (at most maxBackupCount, default 5), and Excel
 * template, export, import and open operations.
 */
namespace FenleZa.LabEQIP.Desktop.Core
{
	public interface IDatabaseHelper
	{
		void Backup();
		void AutoBackup(int maxBackupCount = 5);
		void ExcelTemplate(string fileName);
		bool ExcelExport(string fileName);
		/// <summary>
		/// Import reports success as a bool and gives an error file path through the out parameter.
		/// </summary>
		bool ExcelImport(string fileName, out string errorFilePath);
		void ExcelOpen(string fileName);
	}
}
