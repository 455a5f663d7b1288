/*
 * Wraps a TestType entity for binding; Name, Description and PassingThreshold write the model,
 * then raise change notifications, and Id only reads the key.
 */
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels
{
    public class TestTypeViewModel : EntityViewModelBase<TestType>
    {
        public TestTypeViewModel() : base() { }

        public TestTypeViewModel(TestType model) : base(model) { }

        public long Id
        {
            get { return Model.Id; }
        }

        public string Name
        {
            get { return Model.Name; }
            set
            {
                // Only the name is changed; the IsCD4, IsViralLoad and IsEID flags that
                // Calculations reads are not exposed or touched here.
                Model.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Description
        {
            get { return Model.Description; }
            set
            {
                Model.Description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public double PassingThreshold
        {
            get { return Model.PassingThreshold; }
            set
            {
                // The threshold is stored as given, with no range check.
                Model.PassingThreshold = value;
                RaisePropertyChanged(() => PassingThreshold);
            }
        }
    }
}
