/*
 * Wraps a TransitTimeOverride entity, which pairs two sites with a time, for binding; each setter
 * writes the model, then raises a change notification.
 */
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels
{
    public class TransitTimeOverrideViewModel : EntityViewModelBase<TransitTimeOverride>
    {
        public TransitTimeOverrideViewModel() : base() { }

        public TransitTimeOverrideViewModel(TransitTimeOverride model) : base(model) { }

        public Site Site1
        {
            get { return Model.Site1; }
            set
            {
                // Nothing checks that Site1 and Site2 differ or come in a given order.
                Model.Site1 = value;
                RaisePropertyChanged(() => Site1);
            }
        }

        public Site Site2
        {
			get { return Model.Site2; }
			set
			{
                Model.Site2 = value;
                RaisePropertyChanged(() => Site2);
			}
        }

        public string Time
        {
			get { return Model.Time; }
			set
			{
                // The time stays a string here and is not parsed, unlike the tick counts that
                // Calculations.GetTime returns.
                Model.Time = value;
                RaisePropertyChanged(() => Time);
			}
        }
	}
}
