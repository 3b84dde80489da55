/*
 * Describes tabs that each list games with category, wallet, URLs and a lock flag;
 * MMainGame.SaveLock walks every tab to update that flag.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MGameInfo
{
    public int Id;
    public int IdImage;
    public int CateId;
    public int WalletId;
    public int Status;
    public string Name;
    public String UrlGame;
    public String UrlImage;
    public bool Lock;
}

[Serializable]
public class MGameTab
{
    public int Id;
    public string Name;

    public List<MGameInfo> ListGame;
}

[Serializable]
public class MMainGame
{
    public List<MGameTab> Tabs;

    /// <summary>
    /// Sets Lock to the inverse of isActive on every game matching both cateId and Id, in every
    /// tab; a null Tabs or ListGame throws.
    /// </summary>
    public void SaveLock(int cateId, int gameId, bool isActive)
    {
        foreach (var tab in Tabs)
        {
            foreach (var game in tab.ListGame)
            {
                if(game.CateId == cateId && game.Id == gameId)
                {
                    game.Lock = !isActive;
                }
            }
        }
    }

}
