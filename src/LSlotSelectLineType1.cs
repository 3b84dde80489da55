/*
 * Lets the player toggle pay lines one by one or through preset tabs for odd, even, all or none.
 * The chosen line numbers are kept in a list shared with the caller. Each change recolours the
 * affected items, updates which tab is greyed out, and passes the list to the select callback.
 * HideLayer runs the close callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#region MODEL

#endregion

public class LSlotSelectLineType1 : UILayer
{
    [Header("--------------------------------------------------")]
    [Space(40)]
    public List<UILSlotSelectLineType1Item> itemLines;
    public XOButton[] btTabs;

    //NORMAL                                //SPECIAL
    public Color cBGNormal, cBGSpecial;     // BG
    public Color cBG2Normal, cBG2Special;   // BG2
    public Color cLineNormal, cLineSpecial; // LINE AND TEXT

    [HideInInspector]
    public List<int> lines;

    private Action<List<int>> SelectAction;
    Action CloseAction;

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
        if (CloseAction != null)
        {
            CloseAction();
        }
    }

    public void ButtonSelectedItem(UILSlotSelectLineType1Item item)
    {
        item.SetSelect(!item.isSelected, this);
        if (item.isSelected)
        {
            lines.Add(item.line);
        }
        else
        {
            // Remove drops only the first matching entry.
            lines.Remove(item.line);
        }
        CheckTabSelected(-1);
        ReturnAction();
    }

    public void ButtonLeClickListener()
    {
        lines.Clear();
        foreach (UILSlotSelectLineType1Item item in itemLines)
        {
            // Odd line numbers map to tab 0; the next handler selects even ones as tab 1.
            item.SetSelect((item.line % 2 == 1), this);
            if (item.isSelected)
            {
                lines.Add(item.line);
            }
        }
        CheckTabSelected(0);
        ReturnAction();
    }

    public void ButtonChanClickListener()
    {
        lines.Clear();
        foreach (UILSlotSelectLineType1Item item in itemLines)
        {
            item.SetSelect((item.line % 2 == 0), this);
            if (item.isSelected)
            {
                lines.Add(item.line);
            }
        }
        CheckTabSelected(1);
        ReturnAction();
    }

    public void ButtonTatCaClickListener()
    {
        lines.Clear();
        foreach (UILSlotSelectLineType1Item item in itemLines)
        {
            item.SetSelect(true, this);
            // Adds every line, checking none against the list first.
            lines.Add(item.line);
        }
        CheckTabSelected(2);
        ReturnAction();
    }

    public void ButtonHuyBoClickListener()
    {
        itemLines.ForEach(a => a.SetSelect(false, this));
        this.lines.Clear();
        // 99 matches no tab index, so every tab stays interactable.
        CheckTabSelected(99);
        ReturnAction();
    }


    public void Init(List<int> lineSelecteds, Action<List<int>> action, Action closeAction)
    {
        this.SelectAction = action;
        this.CloseAction = closeAction;
        lines = lineSelecteds;
        foreach (UILSlotSelectLineType1Item item in itemLines)
        {
            item.SetSelect(this.lines.Contains(item.line), this);
        }
        CheckTabSelected(-1);
    }

    public void CheckTabSelected(int index)
    {
        // A negative index means the tab is inferred from the current selection.
        if (index < 0)
        {
            int count = this.lines.Count;
            if (count == itemLines.Count)
            {
                index = 2;
            }
            else
            {
                int half = itemLines.Count / 2;
                // halfLe counts the odd half: 25 items give half 12 and halfLe 13, so 12 even
                // lines pick tab 1 and 13 odd lines pick tab 0.
                int halfLe = half + (itemLines.Count % 2);

                // If no preset fits, index stays negative and every tab stays interactable.
                if (lines.All(a => a % 2 == 0) && count == half)
                {
                    index = 1;
                }
                else if (lines.All(a => a % 2 == 1) && count == halfLe)
                {
                    index = 0;
                }
            }
        }

        for (int i = 0; i < btTabs.Length; i++)
        {
            // The matching tab is made non-interactable and the others clickable.
            btTabs[i].XOInteractable = i != index;
        }
    }

    public void ReturnAction()
    {
        if (SelectAction != null)
        {
            SelectAction(this.lines);
        }
    }
}

public class UILSlotSelectLineType1Item : MonoBehaviour
{
    public Image imgBG;
    public Image imgBG2;
    public Image imgLine;
    public Text txtLine;

    public int line;
    public bool isSelected;

    /// <summary>
    /// Colours come from the layer: the Special set when selected, the Normal set otherwise.
    /// </summary>
    public void SetSelect(bool isSelected, LSlotSelectLineType1 layer)
    {
        this.isSelected = isSelected;
        if (isSelected)
        {
            imgBG.color = layer.cBGSpecial;
            imgBG2.color = layer.cBG2Special;
            imgLine.color = layer.cLineSpecial;
            txtLine.color = layer.cLineSpecial;
        }
        else
        {
            imgBG.color = layer.cBGNormal;
            imgBG2.color = layer.cBG2Normal;
            imgLine.color = layer.cLineNormal;
            txtLine.color = layer.cLineNormal;
        }
    }


}
