/*
 * Holds card configuration items, each with an id, carId, type and icon; the list starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MConfigCardData
{
    public List<MConfigCardItem> datas;

    public MConfigCardData()
    {
        this.datas = new List<MConfigCardItem>();
    }
}

[Serializable]
public class MConfigCardItem
{
    public int id;
    public string carId;
    public string type;
    public String icon;
}
