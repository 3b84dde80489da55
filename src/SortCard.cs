/*
 * Holds TypeSord, the sort mode CardItem.CompareTo accepts: Type sorts by idSortType and Value
 * sorts by idSortValue.
 */
using System;
using UnityEngine;

public class SortCard
{
    public enum TypeSord
    {
        Type,
        Value
    }
}
