using System;

/// <summary>
/// The answer envelope as the layers read it from baseData (JsonUtility: public fields).
/// </summary>
[Serializable]
public class WSBaseResponse
{
    public int error;
    public string message;
    public int status;
}
