/// <summary>
/// Names two ways a pool can inflate: by increment or by doubling.
/// </summary>
public enum PoolInflationType
{
	INCREMENT,
	DOUBLE
}
