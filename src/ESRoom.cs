/*
 * Wraps an Sfs2X Room together with the ESRoomDetail parsed from its "roomDetails" room variable,
 * and orders rooms for listing. CompareTo puts rooms with isGiaiDau set first, then sorts by the
 * larger bet, then by ascending room Id.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

public class ESRoom
{
	public Room room;

	public ESRoomDetail esRoomDetail;

	public ESRoom(Room room)
	{
		this.room = room;
		// The room must carry a "roomDetails" variable, which is read once here at construction.
		esRoomDetail = new ESRoomDetail((SFSObject)room.GetVariable("roomDetails").GetSFSObjectValue());
	}

	public int GetMaxPlayer()
	{
		// Hidden rooms report their current UserCount as the maximum. Other rooms get 2 when solo
		// and 4 otherwise.
		if (room.IsHidden)
		{
			return room.UserCount;
		}
		if (esRoomDetail.isSolo)
		{
			return 2;
		}
		return 4;
	}

	public int CompareTo(ESRoom esRoom)
	{
		// Each later step runs only when the earlier ones return 0, so the Id breaks every
		// remaining tie between rooms with different Ids.
		int result = CompareByGiaiDau(esRoom);
		if (result == 0)
		{
			result = CompareByRoomBet(esRoom);
		}
		if (result == 0)
		{
			result = CompareByRoomId(esRoom);
		}
		return result;
	}

	public int CompareByGiaiDau(ESRoom esRoom)
	{
		if (esRoomDetail.isGiaiDau && esRoom.esRoomDetail.isGiaiDau)
		{
			return 0;
		}
		if (!esRoomDetail.isGiaiDau && !esRoom.esRoomDetail.isGiaiDau)
		{
			return 0;
		}
		// Returning -1 places this room first, so a room with isGiaiDau sorts ahead of one
		// without.
		return esRoomDetail.isGiaiDau ? (-1) : 1;
	}

	/// <summary>
	/// A room whose roomBet is 0 or less is ranked by its maxBet instead, on both sides; the larger
	/// value sorts first.
	/// </summary>
	public int CompareByRoomBet(ESRoom esRoom)
	{
		// For example, roomBet 0 with maxBet 500 against a room with roomBet 1000 compares 500
		// with 1000 and returns 1, so the 1000 room sorts first.
		int otherBet = esRoom.esRoomDetail.roomBet <= 0 ? esRoom.esRoomDetail.maxBet : esRoom.esRoomDetail.roomBet;
		if (esRoomDetail.roomBet <= 0)
		{
			if (esRoomDetail.maxBet > otherBet)
			{
				return -1;
			}
			if (esRoomDetail.maxBet == otherBet)
			{
				return 0;
			}
			return 1;
		}
		if (esRoomDetail.roomBet > otherBet)
		{
			return -1;
		}
		if (esRoomDetail.roomBet == otherBet)
		{
			return 0;
		}
		return 1;
	}

	public int CompareByRoomId(ESRoom esRoom)
	{
		// Sorts ascending by Id, the opposite direction to the bet comparison.
		if (room.Id > esRoom.room.Id)
		{
			return 1;
		}
		if (room.Id == esRoom.room.Id)
		{
			return 0;
		}
		return -1;
	}
}
