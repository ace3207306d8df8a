/// <summary>
/// None is 0, so Package1 through Package8 take values 1 to 8.
/// </summary>
public enum TransactionItem
{
    None,
	Package1,
    Package2,
    Package3,
    Package4,
    Package5,
    Package6,
    Package7,
    Package8,
}
