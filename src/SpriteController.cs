using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Nơi lấy các sprite dùng chung (chip, trạng thái game, icon VIP, mặt bài Cao Thấp...). Ở đây chưa
/// có ảnh, nên mỗi tên ứng với một sprite trống được tạo một lần rồi dùng lại.
/// </summary>
public class SpriteController : MonoBehaviour
{
    public static SpriteController Instance { get; private set; }

    private static readonly string[] CARD_VALUES = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
    private static readonly string[] CARD_TYPES = { "♠", "♣", "♦", "♥" };

    private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    void Awake()
    {
        Instance = this;
    }

    public Sprite GetSpriteAvataDefault()
    {
        return GetSprite("avatar_default");
    }

    public Sprite GetSpriteChipByIndex(int index)
    {
        return GetSprite("chip_" + index);
    }

    public Sprite GetSpriteGameStatusById(int status)
    {
        return GetSprite("game_status_" + status);
    }

    public Sprite GetSpriteGameStatusXHu(int multi)
    {
        return GetSprite("game_status_x" + multi);
    }

    public Sprite GetSpriteIconXHu(int multi)
    {
        return GetSprite("icon_x" + multi);
    }

    public Sprite GetSpriteStatusByName(string status)
    {
        return GetSprite("status_" + status);
    }

    public Sprite GetSpriteVipChatIcon(int vip)
    {
        return GetSprite("vip_chat_" + vip);
    }

    /// <summary>
    /// Lá bài Cao Thấp: id 1..52, (id - 1) / 4 là giá trị từ 2 đến A, (id - 1) % 4 là chất ♠ ♣ ♦ ♥.
    /// Chữ giá trị và chất được điền vào các Text, chất rô/cơ màu đỏ.
    /// </summary>
    public void GetSpriteCardById(int id, ref Text txtValue, ref Text txtTypeRight, ref Text txtTypeUnder, ref Text txtType, ref Image imgIcon, ref Image imgBg)
    {
        int index = Mathf.Clamp(id - 1, 0, 51);
        // Id ngoài 1..52 (53 ở Cao Thấp) là mặt sau: không có chữ.
        bool back = id < 1 || id > 52;
        string value = back ? string.Empty : CARD_VALUES[index / 4];
        string type = back ? string.Empty : CARD_TYPES[index % 4];
        Color color = index % 4 >= 2 ? Color.red : Color.black;

        txtValue.text = value;
        txtValue.color = color;
        foreach (Text txt in new[] { txtTypeRight, txtTypeUnder, txtType })
        {
            txt.text = type;
            txt.color = color;
        }
        imgIcon.sprite = GetSprite("card_type_" + index % 4);
        imgBg.sprite = GetSprite("card_bg");
    }

    private Sprite GetSprite(string name)
    {
        Sprite sprite;
        if (!sprites.TryGetValue(name, out sprite))
        {
            Texture2D texture = new Texture2D(2, 2);
            sprite = Sprite.Create(texture, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            sprites[name] = sprite;
        }
        return sprite;
    }
}
