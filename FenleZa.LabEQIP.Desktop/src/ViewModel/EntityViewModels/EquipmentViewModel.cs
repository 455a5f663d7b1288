/*
 * Wraps an Equipment entity for data binding: each setter writes the wrapped model first, then
 * raises a change notification, and Id only reads the model's key.
 */
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels
{
    public class EquipmentViewModel : EntityViewModelBase<Equipment>
    {
        public EquipmentViewModel() : base() { }

        public EquipmentViewModel(Equipment model) : base(model) { }

        public long Id
        {
            get { return Model.Id; }
        }

        public TestType TestType
        {
			get { return Model.TestType; }
			set
			{
                // The model is written before the notification so that views re-reading the getter
                // see the new value.
                Model.TestType = value;
                RaisePropertyChanged(() => TestType);
			}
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

        /// <summary>
        /// The daily capacity. Yearly capacity is MaxThroughput * monthUsage * 12, so 50 at 10
        /// testing days a month gives 6000.
        /// </summary>
        public double MaxThroughput
        {
			get { return Model.MaxThroughput; }
			set
			{
                // Calculations.GetMaxThroughputPerYear reads this model value, so a change affects
                // capacity and utilization computed afterwards.
                Model.MaxThroughput = value;
                RaisePropertyChanged(() => MaxThroughput);
			}
        }
	}
}
