/*
 * Holds per-player layout for the Inspector: the transforms cards are dealt to and where cards
 * show at game over.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ConfigPlayer
{
    public List<Transform> tranDealCards;
    public Transform tranShowCardsGameOver;
}
