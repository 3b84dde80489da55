/// <summary>
/// Three slot actions: digging, fast digging and going to the next spin.
/// </summary>
public enum SlotType2Action
{
	DIGGING,
	DIGGING_FAST,
    NEXT_SPIN,
}
