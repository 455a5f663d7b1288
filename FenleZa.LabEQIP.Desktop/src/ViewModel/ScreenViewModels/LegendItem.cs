/*
 * Pairs a display title with a value-type category, such as an enum value, for one map legend
 * entry.
 */
using System;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
  public class LegendItem<T> where T :struct, IConvertible
  {
    public LegendItem(string title, T category)
    {
      Title = title;
      Category = category;
    }

    public string Title { get; set; }
    public T Category { get; set; }
  }
}
