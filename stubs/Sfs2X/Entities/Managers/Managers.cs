// Stands in for the SmartFoxServer 2X client API (Sfs2X.Entities.Managers): the client's view of the
// zone's rooms and of the users it has seen.
using System.Collections.Generic;

namespace Sfs2X.Entities.Managers
{
    public interface IRoomManager
    {
        Room GetRoomById(int id);
        Room GetRoomByName(string name);
        List<Room> GetRoomList();
        int GetRoomCount();
        List<string> GetRoomGroups();
        List<Room> GetRoomListFromGroup(string groupId);
        List<Room> GetJoinedRooms();
        bool ContainsRoom(object idOrName);
    }

    public class SFSRoomManager : IRoomManager
    {
        private readonly List<Room> rooms = new List<Room>();

        public Room GetRoomById(int id)
        {
            return rooms.Find(r => r.Id == id);
        }

        public Room GetRoomByName(string name)
        {
            return rooms.Find(r => r.Name == name);
        }

        public List<Room> GetRoomList()
        {
            return new List<Room>(rooms);
        }

        public int GetRoomCount()
        {
            return rooms.Count;
        }

        /// <summary>
        /// Builds the group list from the rooms it holds, in the order each group is first seen, so
        /// a group with no rooms never appears; the real client manager instead returns the names
        /// of the Room Groups the client has subscribed to.
        /// </summary>
        public List<string> GetRoomGroups()
        {
            List<string> groups = new List<string>();
            foreach (Room room in rooms)
            {
                if (!groups.Contains(room.GroupId))
                {
                    groups.Add(room.GroupId);
                }
            }
            return groups;
        }

        public List<Room> GetRoomListFromGroup(string groupId)
        {
            return rooms.FindAll(r => r.GroupId == groupId);
        }

        public List<Room> GetJoinedRooms()
        {
            return rooms.FindAll(r => r.IsJoined);
        }

        public bool ContainsRoom(object idOrName)
        {
            return idOrName is int ? GetRoomById((int)idOrName) != null : GetRoomByName(idOrName as string) != null;
        }

        public void AddRoom(Room room)
        {
            rooms.RemoveAll(r => r.Id == room.Id);
            rooms.Add(room);
        }

        public void RemoveRoom(Room room)
        {
            rooms.RemoveAll(r => r.Id == room.Id);
        }

        public void Clear()
        {
            rooms.Clear();
        }
    }

    public interface IUserManager
    {
        User GetUserById(int id);
        User GetUserByName(string name);
        List<User> GetUserList();
        int UserCount { get; }
        bool ContainsUser(User user);
    }

    public class SFSUserManager : IUserManager
    {
        private readonly Dictionary<int, User> users = new Dictionary<int, User>();

        public User GetUserById(int id)
        {
            User user;
            users.TryGetValue(id, out user);
            return user;
        }

        public User GetUserByName(string name)
        {
            foreach (User user in users.Values)
            {
                if (user.Name == name)
                {
                    return user;
                }
            }
            return null;
        }

        public List<User> GetUserList()
        {
            return new List<User>(users.Values);
        }

        public int UserCount
        {
            get { return users.Count; }
        }

        public bool ContainsUser(User user)
        {
            return user != null && users.ContainsKey(user.Id);
        }

        public void AddUser(User user)
        {
            users[user.Id] = user;
        }

        public void Clear()
        {
            users.Clear();
        }
    }
}
