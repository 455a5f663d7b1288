/*
 * Wraps a FacilityLevel entity for binding; Name writes the model and raises a change
 * notification, and Id only reads the key.
 */
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels
{
	public class FacilityLevelViewModel : EntityViewModelBase<FacilityLevel>
	{
		public FacilityLevelViewModel() : base() { }

		public FacilityLevelViewModel(FacilityLevel model) : base(model) { }

		public long Id
		{
			get { return Model.Id; }
		}

		public string Name
		{
			get { return Model.Name; }
			set
			{
				Model.Name = value;
				RaisePropertyChanged(() => Name);
			}
		}
	}
}
