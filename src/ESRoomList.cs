/*
 * Wraps each Sfs2X Room in an ESRoom, which reads that room's "roomDetails" variable, and sorts
 * the list in place with ESRoom.CompareTo. Reset clears the list without replacing the list
 * instance.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

public class ESRoomList
{
	public List<ESRoom> rooms;

	public ESRoomList(List<Room> sfsRooms)
	{
		rooms = new List<ESRoom>();
		for (int i = 0; i < sfsRooms.Count; i++)
		{
			rooms.Add(new ESRoom(sfsRooms[i]));
		}
	}

	public void Reset()
	{
		if (rooms != null && rooms.Count > 0)
		{
			rooms.Clear();
		}
	}

	public void SortListRoom()
	{
		rooms.Sort(delegate(ESRoom c1, ESRoom c2)
		{
			return c1.CompareTo(c2);
		});
	}
}
