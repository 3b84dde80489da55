/*
 * Shows a player's avatar, display name, coin balance and level on a UI layer. The lifecycle
 * overrides only call UILayer, and Init fills the fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class LUserPlayingInfo : UILayer
{
    public Image imgAvt;
    public Text txtName;
    public Text txtMoney;
    public Text txtLevel;

    public override void StartLayer()
    {
        base.StartLayer();
    }
    
    public override void ShowLayer()
    {
        base.ShowLayer(); 
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
    }
      
    public void Init(Image avt, UserPlayingInfo data)
    {
        // The sprite reference is copied from the given Image rather than loaded, so the avatar
        // matches whatever that Image currently shows.
        imgAvt.sprite = avt.sprite;
        txtName.text = "Tên: " + data.displayName;
        txtMoney.text = "Tiền GO: " + Common.ConvertStringMoney(data.coin);
        txtLevel.text = "Cấp độ: " + data.level;
    }

}
