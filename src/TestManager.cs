/*
 * Test controller reached through Instance: at Start both source scrolls load one cell per sprite,
 * cell buttons append sprite indices to listTop and listPlayer, and the button handlers clear
 * those lists, empty the second scrolls and hide buttonDanh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestManager : MonoBehaviour
{
    private static TestManager instance;
    public static TestManager Instance
    {
        get
        {
            // The scene is searched only while the cached field is null; if no TestManager exists,
            // Instance returns null.
            if (instance == null) instance = FindObjectOfType<TestManager>();
            return instance;
        }
    }


    public List<Sprite> sprImage;
    public LoopVerticalScrollRect rightScroll;
    public LoopVerticalScrollRect rightScroll1;

    public LoopVerticalScrollRect leftScroll;
    public LoopVerticalScrollRect leftScroll1;
    public List<int> listTop;
    public List<int> listPlayer;
    public GameObject buttonDanh;


    private void Start()
    {
        Init();
    }
    void Init ()
    {
        rightScroll.Load(sprImage.Count);
        leftScroll.Load(sprImage.Count);
    }

    public void CheckDanh ()
    {
        // Wraps each player index in a new CardItem by id, in the same order as listPlayer.
        List<CardItem> cards = new List<CardItem>();
        for (int i = 0; i < listPlayer.Count; i++)
        {
            CardItem card = new CardItem();
            card.id = listPlayer[i];
            cards.Add(card);
        }
    }

    public void ButtonNext ()
    {
        // Both sides are reset: cells are cleared along with the lists they were built from, so
        // later cell loads do not read removed indices.
        rightScroll1.ClearCells();
        leftScroll1.ClearCells();
        listPlayer.Clear();
        listTop.Clear();
        buttonDanh.SetActive(false);
    }
    /// <summary>
    /// Resets only the player side; listTop and the left second scroll stay as they are.
    /// </summary>
    public void ButtonClearPlayer()
    {
        buttonDanh.SetActive(false);
        listPlayer.Clear();
        rightScroll1.ClearCells();
    }
}
