/*
 * Shows a ranked list of top jackpot wins. Init instantiates one row prefab per entry under the
 * list container and gives each row its data and zero-based position, which the row uses for
 * numbering and striping.
 */
using UnityEngine;
using UnityEngine.UI;

public class LTopJackpot : UILayer
{
    public GameObject gListContent, gItemPrefab;

    public override void ShowLayer()
    {
        base.ShowLayer();
    }

    public override void BeforeHideLayer()
    {
        base.BeforeHideLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
    }

    public void Init(WSGetAllTopJackpotResponse data)
    {
        for (int i = 0; i < data.data.Count; i++)
        {
            GameObject go = Common.CreateGameObject(gItemPrefab, gListContent);
            UILTopJackpotItem item = go.GetComponent<UILTopJackpotItem>();
            item.Load(data.data[i], i);
        }
    }
}
