/// <summary>
/// Four point categories, implicitly 0 (Base) through 3 (Stone).
/// </summary>
public enum TaskPointsType
{
	Base,
    SuperType,
	Ice,
	Stone
}
