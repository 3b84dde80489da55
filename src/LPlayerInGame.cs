/*
 * Shows a list of players currently in a game. Init stores the list and gives it to the looping
 * vertical scroll rect, which builds its rows from it. The lifecycle overrides only call the
 * UILayer base.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LPlayerInGame : UILayer
{
    public LoopVerticalScrollRect scroll;

    public List<UserPlayingInfo> data;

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
    public override void EnableLayer(){ base.EnableLayer(); }
    public override void DisableLayer() { base.DisableLayer();}
    public override void HideLayer(){ base.HideLayer(); }

    public void Init(List<UserPlayingInfo> data)
    {
        this.data = data;
        scroll.Load<UserPlayingInfo>(data);
    }
}
