/// <summary>
/// Groups string constants, field keys such as user_id and value plus action names such as signup,
/// purchase and click_bank, so callers share one spelling instead of repeating literals. Being
/// const, each value is compiled into the code that reads it, so callers in another assembly see a
/// changed value only after rebuilding.
/// </summary>
public class XOAnalyticsCode
{
	public const string ID = "id";

	public const string USER_ID = "user_id";

	public const string RECEIVER_ID = "receiver_id";

	public const string VALUE = "value";

	public const string CARD_NAME = "card_name";

	public const string PLATFORM = "platform";

	public const string DISPLAY_NAME = "display_name";

	public const string RECEIVER_NAME = "receiver_name";

	public const string SIGNUP = "signup";

	public const string SIGNIN = "signin";

	public const string VERSION = "version";

	public const string LOBBY_GAME = "lobby_game";

	public const string PLAY_GAME = "play_game";

	public const string PLAY_GAME_PARTNER = "play_game_partner";

	public const string PURCHASE = "purchase";

	public const string GIFTCODE = "giftcode";

	/// <summary>
	/// The value carries a _success suffix that the constant name lacks, so searching for the raw
	/// text needs the full string.
	/// </summary>
	public const string TRANS_REWARD = "trans_reward_success";

	public const string TRANS_GO_AGENT = "trans_go_agent";

	public const string TRANS_GO_USER = "trans_go_user";

	public const string CLICK_PURCHASE = "click_purchase";

	public const string CLICK_GIFTCODE = "click_giftcode";

	public const string CLICK_BANK = "click_bank";

	public const string CLICK_TRANSREWARD = "click_transreward";

	public const string CLICK_TRANSBANK = "click_transbank";

	public const string CLICK_SLOT_QUAYAN = "click_slot_quayan";
}
