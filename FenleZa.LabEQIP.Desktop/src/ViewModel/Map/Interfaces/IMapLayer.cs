/*
 * Base contract for every map layer: a name, an on/off switch, a long ordering key, and delete and
 * export operations.
 */
using System.ComponentModel;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces
{
	public interface IMapLayer : INotifyPropertyChanged
	{
		string Name { get; set; }
		bool IsEnabled { get; set; }
		long Order { get; set; }
		void Delete();
		void Export(string filePath);
	}
}
