/*
 * Holds a card id and a position as a pair that the Inspector can serialize.
 */
using UnityEngine;

[System.Serializable]
public class CardUser {
    public int id;
    public Vector3 pos;
}
