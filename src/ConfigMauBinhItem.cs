/// <summary>
/// Serializable record of one entry's id, help slot, text and chi.
/// </summary>
[System.Serializable]
public class ConfigMauBinhItem
{
	public int id;

	public int help_index;

	public string name;

	public string info;

	public int chi;
}
