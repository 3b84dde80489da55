// Stands in for the SmartFoxServer 2X client API (Sfs2X.Requests.Game): InviteUsersRequest.
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests.Game
{
    public class InviteUsersRequest : BaseRequest
    {
        private readonly List<object> invitedUsers;
        private readonly int secondsForAnswer;
        private readonly ISFSObject parameters;

        public InviteUsersRequest(List<object> invitedUsers, int secondsForAnswer, ISFSObject parameters)
        {
            this.invitedUsers = invitedUsers;
            this.secondsForAnswer = secondsForAnswer;
            this.parameters = parameters;
        }

        internal override string Command { get { return "invite"; } }

        internal override SFSObject Build(SmartFox sfs)
        {
            List<int> ids = new List<int>();
            foreach (object item in invitedUsers)
            {
                // Only User items become ids here; the client library also accepts Buddy objects
                // as invitees, and those are dropped here.
                if (item is User)
                {
                    ids.Add(((User)item).Id);
                }
            }
            SFSObject obj = new SFSObject();
            obj.PutIntArray("users", ids.ToArray());
            obj.PutInt("secs", secondsForAnswer);
            obj.PutSFSObject("params", parameters ?? new SFSObject());
            return obj;
        }
    }
}
