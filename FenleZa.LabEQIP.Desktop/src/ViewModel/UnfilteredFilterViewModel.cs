/*
 * A filter view model whose new model is named Unfiltered and whose column restore simply empties
 * the column list.
 */
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
  public class UnfilteredFilterViewModel : FilterViewModel
  {
    public UnfilteredFilterViewModel()
    {
      Model = Filter.New();
      Model.Name = StringResources.Unfiltered;
    }
    public override void RestoreOriginalColumnsFromModel()
    {
      Columns.Clear();
    }
  }
}
