// Stands in for the SmartFoxServer 2X client API (Sfs2X.Entities): Room / SFSRoom.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    public interface Room
    {
        int Id { get; }
        string Name { get; set; }
        string GroupId { get; }
        bool IsGame { get; set; }
        bool IsHidden { get; set; }
        bool IsJoined { get; set; }
        bool IsPasswordProtected { get; set; }
        int UserCount { get; set; }
        int MaxUsers { get; set; }
        int SpectatorCount { get; set; }
        int MaxSpectators { get; set; }
        int Capacity { get; }
        List<User> UserList { get; }
        User GetUserByName(string name);
        User GetUserById(int id);
        bool ContainsUser(User user);
        RoomVariable GetVariable(string name);
        List<RoomVariable> GetVariables();
        bool ContainsVariable(string name);
    }

    public class SFSRoom : Room
    {
        private readonly int id;
        private readonly string groupId;
        private readonly Dictionary<string, RoomVariable> variables = new Dictionary<string, RoomVariable>();
        private readonly List<User> users = new List<User>();
        private int userCount;

        public SFSRoom(int id, string name) : this(id, name, "default")
        {
        }

        public SFSRoom(int id, string name, string groupId)
        {
            this.id = id;
            this.Name = name;
            this.groupId = groupId;
        }

        public int Id { get { return id; } }
        public string Name { get; set; }
        public string GroupId { get { return groupId; } }
        public bool IsGame { get; set; }
        public bool IsHidden { get; set; }
        public bool IsJoined { get; set; }
        public bool IsPasswordProtected { get; set; }
        public int MaxUsers { get; set; }
        public int SpectatorCount { get; set; }
        public int MaxSpectators { get; set; }

        public int Capacity
        {
            get { return MaxUsers + MaxSpectators; }
        }

        /// <summary>
        /// A joined room counts its user list; any other room the count the server last sent.
        /// </summary>
        public int UserCount
        {
            get { return IsJoined ? users.Count : userCount; }
            set { userCount = value; }
        }

        public List<User> UserList
        {
            get { return new List<User>(users); }
        }

        public User GetUserByName(string name)
        {
            return users.Find(u => u.Name == name);
        }

        public User GetUserById(int id)
        {
            return users.Find(u => u.Id == id);
        }

        public bool ContainsUser(User user)
        {
            return user != null && users.Exists(u => u.Id == user.Id);
        }

        public void AddUser(User user)
        {
            if (!ContainsUser(user))
            {
                users.Add(user);
            }
        }

        public void RemoveUser(User user)
        {
            users.RemoveAll(u => u.Id == user.Id);
        }

        public void ClearUsers()
        {
            users.Clear();
        }

        public RoomVariable GetVariable(string name)
        {
            RoomVariable variable;
            variables.TryGetValue(name, out variable);
            return variable;
        }

        public List<RoomVariable> GetVariables()
        {
            return new List<RoomVariable>(variables.Values);
        }

        public bool ContainsVariable(string name)
        {
            return variables.ContainsKey(name);
        }

        public void SetVariable(RoomVariable roomVariable)
        {
            if (roomVariable.IsNull())
            {
                variables.Remove(roomVariable.Name);
            }
            else
            {
                variables[roomVariable.Name] = roomVariable;
            }
        }

        public override string ToString()
        {
            return "[Room: " + Name + ", Id: " + id + ", GroupId: " + groupId + "]";
        }
    }
}
