/*
 * Holds a list of game server entries, each with host, port, player limits and bet and chip lists.
 * Both constructors create empty lists, so a fresh object has empty lists rather than null ones.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MGameData
{
    public List<MGameDataItem> datas;

    public MGameData()
    {
        this.datas = new List<MGameDataItem>();
    }
}

[Serializable]
public class MGameDataItem
{
    public int tt;
    public int gid;
    public int grid;
    public String name;
    public String host;
    public int port;
    public String desc;
    public int type;
    public String strees;
    public int max_player;
    public int min_ciao;
    public List<int> bet;

    public int online;

    public List<int> betArray;
    public List<int> chipArray;

    public MGameDataItem()
    {
        this.bet = new List<int>();
        this.betArray = new List<int>();
        this.chipArray = new List<int>();
    }
}
