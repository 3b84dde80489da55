/// <summary>
/// Fixed room names of a SmartFox zone; ToString() gives the name, e.g. "Lobby".
/// </summary>
public enum ZoneName
{
    Lobby
}
