using System.Collections.Generic;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Khung chat trong bàn chơi: shows the room's chat log and sends new lines as the room's public
/// message through the game layer. The layer keeps the log and calls AddChat while the panel is
/// open.
/// </summary>
public class UIGameChatController : MonoBehaviour
{
    public InputField inputChat;
    public Text txtChatContent;

    /// <summary>
    /// Chỉ hiện tối đa số dòng chat gần nhất.
    /// </summary>
    private const int MAX_LINE = 30;

    private UILayerSmartfox layer;
    private Room room;
    private List<string> lines = new List<string>();

    public void Init(UILayerSmartfox layer, List<ChatData> chatDatas, Room room)
    {
        this.layer = layer;
        this.room = room;

        lines.Clear();
        if (chatDatas != null)
        {
            chatDatas.ForEach(a => AddLine(a));
        }
        ShowChat();

        inputChat.text = string.Empty;
        gameObject.SetActive(true);
    }

    public void AddChat(ChatData chat)
    {
        AddLine(chat);
        ShowChat();
    }

    public void ButtonSendClickListener()
    {
        string content = inputChat.text;
        inputChat.text = string.Empty;
        if (layer == null || room == null || string.IsNullOrEmpty(content) || content.Trim().Length == 0)
        {
            return;
        }

        MUserLogin user = Database.Instance.UserInfo();
        layer.SFSSendChatInGameRequest(content.Trim(), user.uid, user.displayName);
    }

    public void ButtonCloseClickListener()
    {
        gameObject.SetActive(false);
    }

    private void AddLine(ChatData chat)
    {
        lines.Add(Common.FillColorString(chat.displayName + ": ", Common.HEX_GREEN_LIGHT) + chat.chat);
        if (lines.Count > MAX_LINE)
        {
            lines.RemoveAt(0);
        }
    }

    private void ShowChat()
    {
        txtChatContent.text = string.Join("\n", lines);
    }
}
