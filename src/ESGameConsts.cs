/// <summary>
/// Holds two assignable static strings, both "command", the same text as ESConsts.COMMAND.
/// </summary>
public class ESGameConsts
{
	public static string COMMAND = "command";

	public static string LOBBY_CONST = "command";
}
