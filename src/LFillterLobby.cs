/*
 * Edits the lobby room filter held in a DLobbyFillter. Init takes in the filter and the game's
 * features, and LoadFillter shows the saved values as a bet dropdown and toggles. dMenu offers
 * every filter not yet shown, and the remove buttons hide filters again.
 * ButtonFillterClickListener writes the visible state back, saves local data, closes the layer and
 * runs the Init callback. Menu entries map to controls by position in strMenus: entry 0 is dBet
 * and entry i is toggleFillters[i - 1].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LFillterLobby : UILayer
{
    [Space(20)]
    public List<Toggle> toggleFillters;

    public Dropdown dBet;
    public Dropdown dMenu;
    public GameObject gNone;

    private DLobbyFillter loobyFillter;
    private MGameData gameData;

    Action OnActionDone;

    private List<string> strMenus;

    /// <summary>
    /// Per-game copy of strMenus without the entries this game does not support; LoadDMenu builds
    /// the menu from it.
    /// </summary>
    List<string> strGameMenus;    

    public override void StartLayer()
    {
        base.StartLayer();

        // This order is the control mapping used by OnDropdownMenuChange, so each entry must line
        // up with its toggle position.
        strMenus = new List<string>() { "Mức cược", "Xóc đĩa", "Solo", "Ẩn bài", "Mật khẩu", "Phòng khóa", "Phòng đầy" };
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

    /// <summary>
    /// A hidden bet dropdown stores roomBet 0, which LoadFillter reads back as no bet filter; a
    /// visible one stores the number parsed from its caption text.
    /// </summary>
    public void ButtonFillterClickListener()
    {
        //save fillter
        if (!dBet.gameObject.activeSelf)
            loobyFillter.roomBet = 0;
        else
            loobyFillter.roomBet = Common.ConvertStringMoneyToNumber(dBet.captionText.text);

        // Each filter is stored as 0 (toggle shown and on), 1 (shown and off) or 2 (hidden, not
        // applied), the inverse of LoadToggle.
        loobyFillter.dice = GetFillter(0);
        loobyFillter.solo = GetFillter(1);
        loobyFillter.hide = GetFillter(2);
        loobyFillter.pass = GetFillter(3);
        loobyFillter.roomLock = GetFillter(4);
        loobyFillter.full = GetFillter(5);

        Database.Instance.SaveLocalData();

        Close();

        OnActionDone();
    }

    public void ButtonClearFillterClickListener()
    {
        dBet.gameObject.SetActive(false);
        dBet.captionText.text = dBet.options[0].text;

        toggleFillters.ForEach(a => a.gameObject.SetActive(false));
        toggleFillters.ForEach(a => a.isOn = false);

        LoadDMenu();
        // Applying right away saves roomBet 0 and every toggle as 2, then closes the layer.
        ButtonFillterClickListener();
    }

    public void ButtonRemoveItemClickListener(int index)
    {
        //0 la toggleSelBet
        //from 1 la fillters

        if (index == 0)
        {
            dBet.gameObject.SetActive(false);
            dBet.captionText.text = dBet.options[0].text;
        }
        else
        {
            toggleFillters[index - 1].gameObject.SetActive(false);
            toggleFillters[index - 1].isOn = false;
        }

        // Only the controls and the menu change; loobyFillter keeps its old values until
        // ButtonFillterClickListener runs.
        LoadDMenu();        
    }

    public void Init(DLobbyFillter loobyFillter, GameClientData gameClientData, Action actionDone)
    {
        this.loobyFillter = loobyFillter;

        gameData = Database.Instance.gameData;
        
        //init menu fillter
        strGameMenus = new List<string>();

        // Copied so the removals below leave strMenus intact for the index lookups in
        // OnDropdownMenuChange.
        strMenus.ForEach(a => strGameMenus.Add(a));

        if (!gameClientData.haveDice)
            strGameMenus.Remove("Xóc đĩa");

        if (!gameClientData.roomSolo)
            strGameMenus.Remove("Solo");

        if (!gameClientData.haveHideCard)
            strGameMenus.Remove("Ẩn bài");

        OnActionDone = actionDone;

        LoadFillter(gameClientData);        
    }

    void LoadFillter(GameClientData gameClientData)
    {        
        toggleFillters.ForEach(a => a.gameObject.SetActive(false));
        toggleFillters.ForEach(a => a.isOn = false);

        //set bet
        dBet.options.Clear();
        foreach (var a in gameData.datas[0].bet)
        {
            dBet.options.Add(new Dropdown.OptionData(Common.ConvertStringMoney(a.ToString())));
        }

        // Example: with bets [100, 500, 1000], a saved roomBet of 500 gives index 1 and that
        // caption. A saved 700 gives -1, so the caption falls back to option 0, roomBet becomes 0
        // and the dropdown below stays hidden.
        var indexOfBet = gameData.datas[0].bet.IndexOf(loobyFillter.roomBet);
        if (indexOfBet < 0)
        {
            dBet.captionText.text = dBet.options[0].text;
            loobyFillter.roomBet = 0;
        }
        else
        {
            dBet.captionText.text = dBet.options[indexOfBet].text;
        }

        dBet.gameObject.SetActive(loobyFillter.roomBet != 0);

        // Toggles for features the game lacks are skipped and stay hidden from the reset at the
        // top; strGameMenus also lacks their entries, so they cannot be added back.
        if (gameClientData.haveDice)
            LoadToggle(loobyFillter.dice, 0);

        if (gameClientData.roomSolo)
            LoadToggle(loobyFillter.solo, 1);

        if (gameClientData.haveHideCard)
            LoadToggle(loobyFillter.hide, 2);

        LoadToggle(loobyFillter.pass, 3);
        LoadToggle(loobyFillter.roomLock, 4);
        LoadToggle(loobyFillter.full, 5);

        //load dMenu
        LoadDMenu();
    }

    void LoadDMenu()
    {
        List<string> strTemps = new List<string>();

        strGameMenus.ForEach(a => strTemps.Add(a));

        // List.Remove drops the first match and does nothing when the entry is absent, so entries
        // already removed for this game cause no trouble here.
        if (dBet.gameObject.activeSelf)
            strTemps.Remove("Mức cược");

        if (toggleFillters[0].gameObject.activeSelf)
            strTemps.Remove("Xóc đĩa");


        if (toggleFillters[1].gameObject.activeSelf)
            strTemps.Remove("Solo");

        if (toggleFillters[2].gameObject.activeSelf)
            strTemps.Remove("Ẩn bài");

        if (toggleFillters[3].gameObject.activeSelf)
            strTemps.Remove("Mật khẩu");

        if (toggleFillters[4].gameObject.activeSelf)
            strTemps.Remove("Phòng khóa");

        if (toggleFillters[5].gameObject.activeSelf)
            strTemps.Remove("Phòng đầy");

        dMenu.options.Clear();
        foreach (var a in strTemps)
        {
            dMenu.options.Add(new Dropdown.OptionData(a));
        }
        // A blank last option is selected so the dropdown shows no caption. OnDropdownMenuChange
        // ignores a selection at that index, including any change event raised by setting value
        // here.
        dMenu.options.Add(new Dropdown.OptionData(String.Empty));
        dMenu.value = dMenu.options.Count - 1;

        gNone.SetActive(IsNone());
    }

    void LoadToggle(int fillter, int indexToggle)
    {
        Toggle toggle = toggleFillters[indexToggle];

        toggle.gameObject.SetActive(fillter != 2);
        toggle.isOn = fillter == 0;
    }

    bool IsNone()
    {
        if (dBet.gameObject.activeSelf)
            return false;

        return toggleFillters.FirstOrDefault(a => a.gameObject.activeSelf) == null;
    }

    int GetFillter(int indexToggle)
    {
        Toggle toggle = toggleFillters[indexToggle];
        if (toggle.gameObject.activeSelf)
        {
            return toggle.isOn ? 0 : 1;
        }
        else
            return 2;
    }

    public void OnDropdownMenuChange(Dropdown dropDown)
    {
        if (dMenu.value == dMenu.options.Count - 1)
            return;

        string selectedKey = dropDown.captionText.text;
        // Looked up in the full strMenus, not strGameMenus, so the position still matches the
        // controls; the entry at position 2 shows toggleFillters[1].
        int index = strMenus.IndexOf(selectedKey);

        if (index == 0)
            dBet.gameObject.SetActive(true);
        else
            toggleFillters[index - 1].gameObject.SetActive(true);

        // Removes the chosen entry; the blank is still last, so resetting the value to the final
        // index selects it, and the caption is refreshed even when the value was already there.
        dropDown.options.RemoveAt(dropDown.value);
        gNone.SetActive(IsNone());
        dMenu.value = dMenu.options.Count - 1;
        dMenu.RefreshShownValue();
    }
}
