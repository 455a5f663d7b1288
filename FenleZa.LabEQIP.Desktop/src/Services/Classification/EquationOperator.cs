/*
 * Comparison kinds for equations: equal, greater-or-equal and lower-or-equal.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
	public enum EquationOperator
	{
		Equal,
		GreaterEqual,
		LowerEqual
    }
}
