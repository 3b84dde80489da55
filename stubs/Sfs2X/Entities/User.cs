// Stands in for the SmartFoxServer 2X client API (Sfs2X.Entities): User / SFSUser.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    /// <summary>
    /// Only part of the library's User interface is imitated here; its members such as PlayerId,
    /// IsPlayer, IsSpectator and IsGuest or IsAdmin do not exist.
    /// </summary>
    public interface User
    {
        int Id { get; }
        string Name { get; }
        int PrivilegeId { get; }
        bool IsItMe { get; }
        UserVariable GetVariable(string varName);
        List<UserVariable> GetVariables();
        bool ContainsVariable(string name);
        bool IsJoinedInRoom(Room room);
    }

    public class SFSUser : User
    {
        private readonly int id;
        private readonly string name;
        private readonly bool isItMe;
        private readonly Dictionary<string, UserVariable> variables = new Dictionary<string, UserVariable>();

        public SFSUser(int id, string name) : this(id, name, false)
        {
        }

        public SFSUser(int id, string name, bool isItMe)
        {
            this.id = id;
            this.name = name;
            this.isItMe = isItMe;
        }

        public int Id { get { return id; } }
        public string Name { get { return name; } }
        public int PrivilegeId { get; set; }
        public bool IsItMe { get { return isItMe; } }

        public UserVariable GetVariable(string varName)
        {
            UserVariable variable;
            variables.TryGetValue(varName, out variable);
            return variable;
        }

        public List<UserVariable> GetVariables()
        {
            return new List<UserVariable>(variables.Values);
        }

        public bool ContainsVariable(string name)
        {
            return variables.ContainsKey(name);
        }

        public bool IsJoinedInRoom(Room room)
        {
            return room != null && room.ContainsUser(this);
        }

        public void SetVariable(UserVariable userVariable)
        {
            if (userVariable.IsNull())
            {
                variables.Remove(userVariable.Name);
            }
            else
            {
                variables[userVariable.Name] = userVariable;
            }
        }

        public override string ToString()
        {
            return "[User: " + name + ", Id: " + id + ", isMe: " + isItMe + "]";
        }
    }
}
