/*
 * Keeps a read-only HasValidationErrors flag on the attached WPF element. The flag is true when
 * the element, or any element below it in the logical tree, reports a validation error. It is
 * computed once on attach and then recomputed in full whenever a Validation.Error event reaches
 * the element.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace FenleZa.LabEQIP.Desktop.Core.Behaviors
{
	public class ErrorStateBehavior : Behavior<FrameworkElement>
	{
		/// <summary>
		/// The key stays private, so only this behavior can set the value, while bindings read it
		/// through HasValidationErrorsProperty.
		/// </summary>
		private static readonly DependencyPropertyKey HasValidationErrorsPropertyKey =
			DependencyProperty.RegisterReadOnly("HasValidationErrors", typeof(bool), typeof(ErrorStateBehavior),
				new PropertyMetadata(default(bool)));

		public static readonly DependencyProperty HasValidationErrorsProperty =
			HasValidationErrorsPropertyKey.DependencyProperty;

		public bool HasValidationErrors
		{
			get { return (bool)GetValue(HasValidationErrorsProperty); }
			private set { SetValue(HasValidationErrorsPropertyKey, value); }
		}

		/// <summary>
		/// These accessors forward handlers to the routed Validation.ErrorEvent on
		/// AssociatedObject, so subscribing works only while an element is attached.
		/// </summary>
		private event EventHandler<ValidationErrorEventArgs> Error
		{
			add { AssociatedObject.AddHandler(Validation.ErrorEvent, value); }
			remove { AssociatedObject.RemoveHandler(Validation.ErrorEvent, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			HasValidationErrors = !IsValid(AssociatedObject);
			Error += ErrorHandler;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			Error -= ErrorHandler;
		}

		/// <summary>
		/// The event args are ignored and the whole tree is scanned again, because one removed
		/// error does not tell whether other errors remain.
		/// </summary>
		private void ErrorHandler(object sender, ValidationErrorEventArgs e)
		{
			HasValidationErrors = !IsValid(AssociatedObject);
		}

		/// <summary>
		/// Recursive check: an object counts as valid only if it has no error and every
		/// DependencyObject child in its logical tree is valid. All stops at the first invalid
		/// child, and OfType skips children that are not DependencyObjects.
		/// </summary>
		private bool IsValid(DependencyObject obj)
		{
			return !Validation.GetHasError(obj) &&
				   LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid);
		}
	}
}
