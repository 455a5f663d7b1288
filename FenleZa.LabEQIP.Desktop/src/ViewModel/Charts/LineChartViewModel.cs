using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Charts
{
    /// <summary>
    /// Base for category-axis line charts: keeps the X range one slot before the first label and
    /// two after the last, so for 3 labels the axis spans -1..4.
    /// </summary>
    public abstract class LineChartViewModel : ViewModelBase
    {
        protected LineChartViewModel()
        {
            RefreshDataCommand = new RelayCommand(RefreshDataCommandHandler);
            Labels = new ObservableCollection<string>();
            // Every label add, remove or clear recomputes the X range, so a reload that adds N
            // labels raises the range events N+1 times.
            Labels.CollectionChanged += (sender, e) => ReloadRanges();
            ReloadRanges();
        }

        public ICommand RefreshDataCommand { get; protected set; }
        public double AbsoluteMaximumX { get; protected set; }
        public double AbsoluteMinimumX { get; protected set; }
        public double MaximumY { get; protected set; }
        public double MinimumY { get; protected set; }
        public ObservableCollection<string> Labels { get; protected set; }

        protected abstract void RefreshDataCommandHandler();

        protected void ReloadRanges()
        {
            var oldMaximumX = AbsoluteMaximumX;
            // One slot more than the label count, so the last label at index Count-1 is not drawn
            // on the axis edge.
            AbsoluteMaximumX = Labels.Count + 1;
            // Raised before the maximum unless the old maximum lay below -1, so at no point does
            // the axis see a minimum above its maximum.
            AbsoluteMinimumX = -1;
            //--- we need to update the Minimum/Maximum in the correct order for LineSeries Axes to work correctly
            if (oldMaximumX < AbsoluteMinimumX)
            {
                RaisePropertyChanged(() => AbsoluteMaximumX);
                RaisePropertyChanged(() => AbsoluteMinimumX);
            }
            else
            {
                RaisePropertyChanged(() => AbsoluteMinimumX);
                RaisePropertyChanged(() => AbsoluteMaximumX);
            }
        }
    }
}
