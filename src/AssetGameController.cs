using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared art of the "assetgame" asset bundle; its prefab is instantiated once after the bundle
/// downloads (LLogin.CheckUpdate). Icons are looked up by the jackpot GameType.
/// </summary>
public class AssetGameController : MonoBehaviour
{
    public static AssetGameController Instance;

    public List<int> idIconGames;
    public List<Sprite> sprIconGames;
    /// <summary>
    /// Placeholder for a game with no icon of its own.
    /// </summary>
    public Sprite sprIconDefault;

    void Awake()
    {
        Instance = this;
    }

    public Sprite GetIconGameById(int id)
    {
        int index = idIconGames == null ? -1 : idIconGames.IndexOf(id);
        if (index >= 0 && sprIconGames != null && index < sprIconGames.Count)
        {
            return sprIconGames[index];
        }
        return sprIconDefault;
    }
}
