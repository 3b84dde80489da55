// Stands in for the SmartFoxServer 2X client API (Sfs2X.Entities.Invitation): invitations.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Invitation
{
    public interface Invitation
    {
        int Id { get; set; }
        User Inviter { get; }
        User Invitee { get; }
        int SecondsForAnswer { get; }
        ISFSObject Params { get; }
    }

    public class SFSInvitation : Invitation
    {
        private readonly User inviter;
        private readonly User invitee;
        private readonly int secondsForAnswer;
        private readonly ISFSObject parameters;

        public SFSInvitation(User inviter, User invitee, int secondsForAnswer, ISFSObject parameters)
        {
            this.inviter = inviter;
            this.invitee = invitee;
            this.secondsForAnswer = secondsForAnswer;
            this.parameters = parameters;
        }

        public int Id { get; set; }
        public User Inviter { get { return inviter; } }
        public User Invitee { get { return invitee; } }
        public int SecondsForAnswer { get { return secondsForAnswer; } }
        public ISFSObject Params { get { return parameters; } }
    }
}
