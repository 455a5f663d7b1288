/*
 * Wraps a FacilityType entity for binding; Name writes the model and notifies views, and Id only
 * reads the model's key.
 */
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels
{
	public class FacilityTypeViewModel : EntityViewModelBase<FacilityType>
	{
		public FacilityTypeViewModel() : base() { }

		public FacilityTypeViewModel(FacilityType model) : base(model) { }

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
