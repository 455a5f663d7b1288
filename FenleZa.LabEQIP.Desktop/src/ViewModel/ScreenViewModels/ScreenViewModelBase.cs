/*
 * Base for screen view models, holding the title, size limits and window flags a screen is shown
 * with. The defaults give an 800×600, resizable, non-modal window with a black title brush, and
 * subclasses change them in their own constructors.
 */
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
	public abstract class ScreenViewModelBase : ViewModelBase
	{
		public string Title { get; set; }

		public double Height { get; set; }
		public double Width { get; set; }

		public double MinHeight { get; set; }
		public double MinWidth { get; set; }

		public double MaxHeight { get; set; }
		public double MaxWidth { get; set; }

		public bool CanResize { get; set; }

		public bool ShowDialog { get; set; }

		public bool SizeToContent { get; set; }

		public bool IsMaximized { get; set; }

		public Brush TitleBrush { get; set; }

		/// <summary>
		/// The base always allows closing; OptimizationScreenViewModel overrides this to cancel its
		/// run.
		/// </summary>
		public virtual bool CanClose
		{
			get { return true; }
		}

		protected ScreenViewModelBase()
		{
			Title = StringResources.Screen_DefaultTitle;
			TitleBrush = Brushes.Black;

			Height = 600;
			Width = 800;
			MinHeight = 100;
			MinWidth = 200;
			MaxHeight = int.MaxValue;
			MaxWidth = int.MaxValue;

			CanResize = true;

			ShowDialog = false;
			IsMaximized = false;
			SizeToContent = false;
		}

		public virtual void Initialize(params object[] viewModelConstructorParams)
		{
		}
	}
}
