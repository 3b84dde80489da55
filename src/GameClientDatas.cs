using System;
using System.Collections.Generic;

/// <summary>
/// Root of Resources Data/GameClientDatas. cardTimeOut is the seconds Mau Binh gives to arrange
/// the hand.
/// </summary>
[Serializable]
public class GameClientDatas
{
    public List<GameClientData> datas;
    public int cardTimeOut;
}
