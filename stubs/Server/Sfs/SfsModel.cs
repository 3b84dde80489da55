// Stands in for the SmartFoxServer 2X game server: zones, rooms, users and their variables, and how
// each goes on the wire to the client stand-in (stubs/Sfs2X/SmartFox.cs reads the same shapes).
using System.Collections.Generic;
using Server.Sfs.Data;

namespace Server.Sfs
{
    public class SfsVariable
    {
        public string Name;
        public SFSDataWrapper Value;
        public bool IsPrivate;
        public bool IsPersistent;

        /// <summary>
        /// {n: name, v: typed value, p: private, s: persistent}
        /// </summary>
        public SFSObject ToObject()
        {
            SFSObject obj = new SFSObject();
            obj.PutUtfString("n", Name);
            obj.Put("v", Value ?? new SFSDataWrapper(SFSDataType.NULL, null));
            obj.PutBool("p", IsPrivate);
            obj.PutBool("s", IsPersistent);
            return obj;
        }

        public static SfsVariable FromObject(ISFSObject obj)
        {
            SfsVariable variable = new SfsVariable();
            variable.Name = obj.GetUtfString("n");
            variable.Value = obj.GetData("v");
            variable.IsPrivate = obj.GetBool("p");
            variable.IsPersistent = obj.GetBool("s");
            return variable;
        }
    }

    public class SfsZone
    {
        public string Name;
        public SfsRoom Lobby;
        public readonly List<SfsRoom> Rooms = new List<SfsRoom>();
        public readonly List<SfsUser> Users = new List<SfsUser>();

        public SfsRoom GetRoom(int id)
        {
            return Rooms.Find(r => r.Id == id);
        }

        public SfsRoom GetRoom(string name)
        {
            return Rooms.Find(r => r.Name == name);
        }
    }

    public class SfsRoom
    {
        public int Id;
        public string Name;
        public string GroupId = "default";
        public bool IsGame;
        public bool IsHidden;
        public string Password = "";
        public int MaxUsers = 10;
        public int MaxSpectators;
        public string ExtensionId = "";
        public string ExtensionClass = "";
        /// <summary>
        /// Rooms the server made itself (the Lobby, the default tables) stay when empty.
        /// </summary>
        public bool IsDefault;
        /// <summary>
        /// The game kind (SfsGames.KindOf) and its handler, for game rooms.
        /// </summary>
        public string Kind;
        public ISfsGame Game;
        public SfsZone Zone;
        public readonly List<SfsUser> Users = new List<SfsUser>();
        public readonly Dictionary<string, SfsVariable> Variables = new Dictionary<string, SfsVariable>();

        public ISFSObject GetObjectVariable(string name)
        {
            SfsVariable variable;
            if (Variables.TryGetValue(name, out variable) && variable.Value != null)
            {
                return variable.Value.Data as ISFSObject;
            }
            return null;
        }

        /// <summary>
        /// {id, name, group, game, hidden, pwd, max, maxSpec, uc, sc, vars[, users]}
        /// </summary>
        public SFSObject ToObject(bool withUsers)
        {
            SFSObject obj = new SFSObject();
            obj.PutInt("id", Id);
            obj.PutUtfString("name", Name);
            obj.PutUtfString("group", GroupId);
            obj.PutBool("game", IsGame);
            obj.PutBool("hidden", IsHidden);
            obj.PutBool("pwd", !string.IsNullOrEmpty(Password));
            obj.PutInt("max", MaxUsers);
            obj.PutInt("maxSpec", MaxSpectators);
            obj.PutInt("uc", Users.Count);
            obj.PutInt("sc", 0);
            SFSArray vars = new SFSArray();
            foreach (SfsVariable variable in Variables.Values)
            {
                if (!variable.IsPrivate)
                {
                    vars.AddSFSObject(variable.ToObject());
                }
            }
            obj.PutSFSArray("vars", vars);
            if (withUsers)
            {
                SFSArray users = new SFSArray();
                foreach (SfsUser user in Users)
                {
                    users.AddSFSObject(user.ToObject());
                }
                obj.PutSFSArray("users", users);
            }
            return obj;
        }
    }

    public class SfsUser
    {
        public int Id;
        /// <summary>
        /// The login name: the account's uid.
        /// </summary>
        public string Name;
        public SfsAccount Account;
        public SfsZone Zone;
        public SfsSession Session;
        /// <summary>
        /// Joined rooms, in join order.
        /// </summary>
        public readonly List<SfsRoom> Rooms = new List<SfsRoom>();
        public readonly Dictionary<string, SfsVariable> Variables = new Dictionary<string, SfsVariable>();

        /// <summary>
        /// The game room the user sits in (the last joined one), or null.
        /// </summary>
        public SfsRoom GameRoom
        {
            get
            {
                for (int i = Rooms.Count - 1; i >= 0; i--)
                {
                    if (Rooms[i].IsGame)
                    {
                        return Rooms[i];
                    }
                }
                return null;
            }
        }

        public ISFSObject GetObjectVariable(string name)
        {
            SfsVariable variable;
            if (Variables.TryGetValue(name, out variable) && variable.Value != null)
            {
                return variable.Value.Data as ISFSObject;
            }
            return null;
        }

        /// <summary>
        /// {id, name, priv, vars}
        /// </summary>
        public SFSObject ToObject()
        {
            SFSObject obj = new SFSObject();
            obj.PutInt("id", Id);
            obj.PutUtfString("name", Name);
            obj.PutInt("priv", 0);
            SFSArray vars = new SFSArray();
            foreach (SfsVariable variable in Variables.Values)
            {
                vars.AddSFSObject(variable.ToObject());
            }
            obj.PutSFSArray("vars", vars);
            return obj;
        }
    }
}
