/*
 * Holds the data for one notification: its NotifyController type and its text.
 */
using UnityEngine;

public class NotifyItemData 
{
    public NotifyController.TypeNotify type;
    public string content;
}
