// Stands in for the SmartFoxServer 2X game server: what the SmartFox-style server needs from the
// account store (implemented by the web API part of the server stand-in).
namespace Server.Sfs
{
    /// <summary>
    /// The account of a logged-in user, as the userInfo user variable shows it.
    /// </summary>
    public class SfsAccount
    {
        public string Uid;
        public string UserName;
        public string DisplayName;
        public string Avatar;
        public long VipPoint;
        public int VipIndex;
    }

    public interface ISfsAccounts
    {
        /// <summary>
        /// true when sessionId is the live session of uid (the SmartFox login: userName = uid,
        /// password = session_id).
        /// </summary>
        bool CheckSession(string uid, string sessionId, out SfsAccount account);

        /// <summary>
        /// The user's playing balance (the coin).
        /// </summary>
        double GetMoney(string uid);

        /// <summary>
        /// Adds delta (may be negative) to the balance; false when the balance would go below zero
        /// (nothing changes then).
        /// </summary>
        bool AddMoney(string uid, double delta);
    }
}
