// Stands in for the SmartFoxServer 2X game server: evaluates the match expressions of
// FindRoomsRequest / FindUsersRequest. A link is {v: name, t: 0 bool | 1 number | 2 string, s: symbol,
// x: value, o: "AND"/"OR"}; links are joined left to right. A name is a room/user property (${..})
// or a variable, with dot syntax into SFSObject variables ("roomDetails.roomBet", "userInfo.coin").
// A number match also reads numeric strings (userInfo.coin is one).
using System;
using System.Globalization;
using Server.Sfs.Data;

namespace Server.Sfs
{
    public static class SfsMatch
    {
        public static bool Matches(ISFSArray expr, SfsRoom room)
        {
            return Evaluate(expr, name => ResolveRoom(room, name));
        }

        public static bool Matches(ISFSArray expr, SfsUser user)
        {
            return Evaluate(expr, name => ResolveUser(user, name));
        }

        private static bool Evaluate(ISFSArray expr, Func<string, object> resolve)
        {
            if (expr == null || expr.Count == 0)
            {
                return true;
            }
            bool result = true;
            for (int i = 0; i < expr.Count; i++)
            {
                ISFSObject link = expr.GetSFSObject(i);
                SFSDataWrapper expected = link.GetData("x");
                bool current = Compare(resolve(link.GetUtfString("v")), link.GetInt("t"), link.GetUtfString("s"), expected == null ? null : expected.Data);
                if (i == 0)
                {
                    result = current;
                }
                else if (link.GetUtfString("o") == "OR")
                {
                    result = result || current;
                }
                else
                {
                    result = result && current;
                }
            }
            return result;
        }

        private static bool Compare(object actual, int type, string symbol, object expected)
        {
            if (actual == null)
            {
                return false;
            }
            switch (type)
            {
                case 0:
                    if (!(actual is bool) || !(expected is bool))
                    {
                        return false;
                    }
                    return symbol == "!=" ? (bool)actual != (bool)expected : (bool)actual == (bool)expected;
                case 1:
                    double a, b;
                    if (!ToNumber(actual, out a) || !ToNumber(expected, out b))
                    {
                        return false;
                    }
                    switch (symbol)
                    {
                        case "==": return a == b;
                        case "!=": return a != b;
                        case ">": return a > b;
                        case ">=": return a >= b;
                        case "<": return a < b;
                        case "<=": return a <= b;
                    }
                    return false;
                default:
                    string s = actual as string;
                    string e = expected as string;
                    if (s == null || e == null)
                    {
                        return false;
                    }
                    switch (symbol)
                    {
                        case "==": return s == e;
                        case "!=": return s != e;
                        case "contains": return s.Contains(e);
                        case "startsWith": return s.StartsWith(e, StringComparison.Ordinal);
                        case "endsWith": return s.EndsWith(e, StringComparison.Ordinal);
                    }
                    return false;
            }
        }

        private static bool ToNumber(object value, out double number)
        {
            number = 0;
            if (value is string)
            {
                return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            }
            if (value is byte || value is short || value is int || value is long || value is float || value is double)
            {
                number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return true;
            }
            return false;
        }

        private static object ResolveRoom(SfsRoom room, string name)
        {
            switch (name)
            {
                case "${N}": return room.Name;
                case "${G}": return room.GroupId;
                case "${MXU}": return room.MaxUsers;
                case "${MXS}": return room.MaxSpectators;
                case "${UC}": return room.Users.Count;
                // ${SC} is always 0 in this stub, whereas SmartFoxServer 2X gives the room's
                // current spectator count.
                case "${SC}": return 0;
                case "${ISG}": return room.IsGame;
                case "${ISP}": return !string.IsNullOrEmpty(room.Password);
                case "${HFP}": return room.Users.Count < room.MaxUsers;
                // ${IST} is always false here, whereas SmartFoxServer 2X gives true for rooms of
                // its SFSGame type.
                case "${IST}": return false;
            }
            return ResolveVariable(name, n => { SfsVariable v; return room.Variables.TryGetValue(n, out v) ? v : null; });
        }

        private static object ResolveUser(SfsUser user, string name)
        {
            switch (name)
            {
                case "${N}": return user.Name;
                // ${ISP}, ${ISS}, ${ISN} and ${PRID} are fixed in this stub (player, not
                // spectator, not NPC, privilege 0), whereas SmartFoxServer 2X reads each from the
                // user's actual state and privilege id.
                case "${ISP}": return true;
                case "${ISS}": return false;
                case "${ISN}": return false;
                case "${PRID}": return 0;
                case "${IAR}": return user.Rooms.Count > 0;
            }
            return ResolveVariable(name, n => { SfsVariable v; return user.Variables.TryGetValue(n, out v) ? v : null; });
        }

        private static object ResolveVariable(string name, Func<string, SfsVariable> find)
        {
            string[] path = name.Split('.');
            SfsVariable variable = find(path[0]);
            if (variable == null || variable.Value == null)
            {
                return null;
            }
            object value = variable.Value.Data;
            for (int i = 1; i < path.Length; i++)
            {
                ISFSObject obj = value as ISFSObject;
                if (obj == null || !obj.ContainsKey(path[i]))
                {
                    return null;
                }
                value = obj.GetData(path[i]).Data;
            }
            return value;
        }
    }
}
