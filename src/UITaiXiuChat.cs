/*
 * Runs the Tai Xiu chat over a WebSocket using hand-built text frames that start with "42[" and
 * carry an event name plus arguments. Show opens the panel and InitServer connects; on open, the
 * client sends its join, history and status requests. OnMessage parses "updatehistory" into the
 * full list and queues single "updatechat" messages, setting flags only. Update then builds the
 * rows on the main thread into a fixed set of at most 20 reused rows. Sending is allowed only
 * after history has arrived. Hide and pausing close the socket and detach every handler, and
 * resuming reconnects with a new socket.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using WebSocketSharp;

public class UITaiXiuChat : MonoBehaviour
{
    [Space(10f)]
    public InputField inputChat;

    [Space(10f)]
    public GameObject gChatGroup;

    public ScrollRect scroll;
    private WebSocket ws;
    /// <summary>
    /// Set once history has been parsed; until then the send button does nothing. InitServer clears
    /// it.
    /// </summary>
    private bool isLoadHistory;
    /// <summary>
    /// Set by OnMessage when history is parsed and cleared by Update after it builds the rows.
    /// </summary>
    private bool isInitScroll;
    /// <summary>
    /// Set by OnMessage for each new message and cleared by Update once the queue is drained.
    /// </summary>
    private bool isReloadChat;
    /// <summary>
    /// Messages added since the last reset; it picks a fresh row for the first 20 and switches to
    /// recycling after that.
    /// </summary>
    private int countChat;
    /// <summary>
    /// Computed on the first send and kept for the life of the component.
    /// </summary>
    private string md5;
    public List<UITaiXiuChatItem> uiChatItems;
    public List<ESTaiXiuWebChatItem> chatItems;
    /// <summary>
    /// Concurrent because OnMessage enqueues on the socket's thread while Update dequeues on
    /// Unity's main thread.
    /// </summary>
    private readonly ConcurrentQueue<ESTaiXiuWebChatItem> newChatItems = new ConcurrentQueue<ESTaiXiuWebChatItem>();

    private void OnApplicationQuit()
    {
        // The socket exists only after InitServer has run at least once.
        if (this.ws == null)
        {
            return;
        }
        this.ws.Close();
        this.ws.OnOpen -= new EventHandler(this.OnOpen);
        this.ws.OnMessage -= new EventHandler<MessageEventArgs>(this.OnMessage);
        this.ws.OnError -= new EventHandler<ErrorEventArgs>(this.OnError);
        this.ws.OnClose -= new EventHandler<CloseEventArgs>(this.OnClose);
    }

    private void OnApplicationPause(bool paused)
    {
        // Pausing is handled only while the panel is open; resuming builds a new socket through
        // InitServer, which also resets the counters and flags.
        if (this.gChatGroup.activeSelf)
        {
            if (paused)
            {
                this.ws.Close();
                this.ws.OnOpen -= new EventHandler(this.OnOpen);
                this.ws.OnMessage -= new EventHandler<MessageEventArgs>(this.OnMessage);
                this.ws.OnError -= new EventHandler<ErrorEventArgs>(this.OnError);
                this.ws.OnClose -= new EventHandler<CloseEventArgs>(this.OnClose);
                this.uiChatItems.ForEach(delegate (UITaiXiuChatItem a) {
                    a.gameObject.SetActive(false);
                });
            }
            else
            {
                this.InitServer();
            }
        }
    }

    /// <summary>
    /// Socket callbacks only set flags and queue new messages. The rows are built here, on Unity's
    /// main thread. Initial history wins: if both flags are set in the same frame, the new messages
    /// wait one frame.
    /// </summary>
    private void Update()
    {
        if (this.isInitScroll)
        {
            this.isInitScroll = false;
            for (int i = 0; i < this.chatItems.Count; i++)
            {
                this.AddItem(this.chatItems[i]);
            }
            // After history the view always jumps to the newest message.
            base.StartCoroutine(this.WaitScrollToEnd(false));
        }
        else if (this.isReloadChat)
        {
            this.isReloadChat = false;
            // Drains every message queued since the last frame, in arrival order.
            while (this.newChatItems.TryDequeue(out ESTaiXiuWebChatItem item))
            {
                this.AddItem(item);
            }
            // For new messages it scrolls only if the user is already near the bottom.
            base.StartCoroutine(this.WaitScrollToEnd(true));
        }
    }

    private IEnumerator WaitScrollToEnd(bool checkLast)
    {
        // Waits for the end of the frame so the layout includes the new rows before the position
        // is set.
        yield return new WaitForEndOfFrame();

        if (checkLast)
        {
            // normalizedPosition.y of 0 is the bottom, so below 0.1 means the user is already near
            // the newest messages; someone reading older lines is not moved.
            if (this.scroll.normalizedPosition.y < 0.1f)
            {
                this.scroll.normalizedPosition = new Vector2(0f, 0f);
            }
        }
        else
        {
            this.scroll.normalizedPosition = new Vector2(0f, 0f);
        }
    }

    public void OnButtonSendClickListener()
    {
        if (!this.isLoadHistory)
        {
            return;
        }
        string message = this.inputChat.text.Trim();
        if (message.Length > 0)
        {
            if (string.IsNullOrEmpty(this.md5))
            {
                MD5 md5Hash = MD5.Create();
                // A lower-case hex MD5 of the lower-cased display name followed by a fixed suffix,
                // sent with every message.
                this.md5 = GetMd5Hash(md5Hash, Database.Instance.UserInfo().displayName.ToLower() + "CHAT_SALT_PLACEHOLDER").ToLower();
            }
            this.SendRequest("sendchat", new string[]
            {
                Database.Instance.UserInfo().vipIndex + message,
                this.md5
            });
            // The input is cleared only when a non-empty message was sent.
            this.inputChat.text = string.Empty;
        }
    }

    public void OnButtonCloseClickListener()
    {
        this.Hide();
    }

    public void InitServer()
    {
        // A new socket is made on each call; pausing has already closed the previous one before
        // resume calls this.
        this.ws = new WebSocket(Database.Instance.serverSetting.all_link.chattaixiu, new string[0]);
        this.isLoadHistory = false;
        this.isInitScroll = false;
        this.isReloadChat = false;
        this.newChatItems.Clear();
        this.countChat = 0;
        // All rows are hidden and countChat is zeroed, so the next history fills rows from the
        // first one.
        this.uiChatItems.ForEach(delegate (UITaiXiuChatItem a) {
            a.gameObject.SetActive(false);
        });
        this.ws.OnOpen += new EventHandler(this.OnOpen);
        this.ws.OnMessage += new EventHandler<MessageEventArgs>(this.OnMessage);
        this.ws.OnError += new EventHandler<ErrorEventArgs>(this.OnError);
        this.ws.OnClose += new EventHandler<CloseEventArgs>(this.OnClose);
        this.ws.Connect();
    }

    public void Show()
    {
        this.gChatGroup.SetActive(true);
        this.InitServer();
    }

    public void Hide()
    {
        this.ws.Close();
        this.ws.OnOpen -= new EventHandler(this.OnOpen);
        this.ws.OnMessage -= new EventHandler<MessageEventArgs>(this.OnMessage);
        this.ws.OnError -= new EventHandler<ErrorEventArgs>(this.OnError);
        this.ws.OnClose -= new EventHandler<CloseEventArgs>(this.OnClose);
        // isLoadHistory is left as is here; InitServer clears it on the next Show.
        this.countChat = 0;
        this.isInitScroll = false;
        this.isReloadChat = false;
        this.uiChatItems.ForEach(delegate (UITaiXiuChatItem a) {
            a.gameObject.SetActive(false);
        });
        this.gChatGroup.SetActive(false);
    }

    private void OnOpen(object sender, EventArgs e)
    {
        Debug.Log("OnOpen...");
        // Joins the room first, then asks for history, then reports status with "0".
        this.SendRequest("adduser", new string[]
        {
            Database.Instance.UserInfo().displayName
        });
        this.SendRequest("history", new string[0]);
        this.SendRequest("updatestatustoserver", new string[]
        {
            Database.Instance.UserInfo().displayName,
            "0"
        });
    }

    private void OnMessage(object sender, MessageEventArgs e)
    {
        XODebug.Log("OnMessage...: " + e.Data);
        if (string.IsNullOrEmpty(e.Data))
        {
            return;
        }
        // Only event frames are handled; any other socket message is ignored.
        if (!e.Data.StartsWith("42["))
        {
            return;
        }
        string payload = e.Data.Replace("42[\"", string.Empty);
        // For 42["updatechat","a","hi","t"] the payload is updatechat","a","hi","t"], which splits
        // into updatechat, a, hi and t"].
        string[] parts = Regex.Split(payload, "\",\"");
        if (parts.Length > 0)
        {
            string eventName = parts[0];
            if (eventName != null)
            {
                if (eventName != "updatehistory")
                {
                    if (eventName == "updatechat")
                    {
                        // updatechat needs at least four parts: event, username, content and
                        // create time; the frame's closing quote and bracket are cut off the last.
                        string username = parts[1];
                        string content = parts[2];
                        string create = parts[3].Replace("\"]", string.Empty);
                        this.newChatItems.Enqueue(new ESTaiXiuWebChatItem
                        {
                            Id = 0,
                            Username = username,
                            Content = content,
                            Create = create
                        });
                        // Set after the enqueue so Update finds the item when it sees the flag.
                        this.isReloadChat = true;
                    }
                }
                else
                {
                    // History arrives as one string argument holding escaped JSON. The event name
                    // and the closing wrapper are cut off, and the escaped quotes around the
                    // fields used are turned into plain quotes so JsonMapper can read them.
                    string jsonHistory = payload.Replace("updatehistory\",\"", string.Empty).Replace("]\"]", "]");
                    // Removes three fields entirely so they are not left in escaped form.
                    jsonHistory = jsonHistory.Replace(",\\\"ChatFrom\\\":\\\"gots\\\",\\\"Room\\\":null,\\\"Bet\\\":0", string.Empty);
                    jsonHistory = jsonHistory.Replace("\\\"Id\\\":", "\"Id\":");
                    jsonHistory = jsonHistory.Replace(",\\\"Username\\\":\\\"", ",\"Username\":\"");
                    jsonHistory = jsonHistory.Replace("\\\",\\\"Content\\\":\\\"", "\",\"Content\":\"");
                    jsonHistory = jsonHistory.Replace("\\\",\\\"Create\\\":\\\"", "\",\"Create\":\"");
                    jsonHistory = jsonHistory.Replace("\\\"}", "\"}");
                    XODebug.Log("jsonHistory...: " + jsonHistory);
                    this.chatItems = JsonMapper.ToObject<List<ESTaiXiuWebChatItem>>(jsonHistory);
                    // Rows are appended downward, so reversing puts the server's first item last,
                    // at the bottom.
                    this.chatItems.Reverse();
                    this.isInitScroll = true;
                    // Set after chatItems is assigned, so history rows exist before sending is
                    // allowed.
                    this.isLoadHistory = true;
                }
            }
        }
    }

    private void OnError(object sender, WebSocketSharp.ErrorEventArgs e)
    {
        Debug.Log("Disconnect..." + e.Message);
    }

    private void OnClose(object sender, CloseEventArgs e)
    {
    }

    private void AddItem(ESTaiXiuWebChatItem item)
    {
        UITaiXiuChatItem uiTaiXiuChatItem = null;
        // From the 21st message on, the oldest row at the front is moved to the end of the list
        // and to the last sibling and then reused, so at most 20 messages stay on screen.
        if (this.countChat > 19)
        {
            uiTaiXiuChatItem = this.uiChatItems[0];
            this.uiChatItems.RemoveAt(0);
            this.uiChatItems.Add(uiTaiXiuChatItem);
            uiTaiXiuChatItem.transform.SetAsLastSibling();
        }
        else
        {
            // The first 20 messages take rows 0 to 19 in order, so uiChatItems must hold at least
            // 20 rows.
            uiTaiXiuChatItem = this.uiChatItems[this.countChat];
            uiTaiXiuChatItem.gameObject.SetActive(true);
        }
        uiTaiXiuChatItem.Load(item);
        this.countChat++;
    }

    private void SendRequest(string keyMethod, params string[] data)
    {
        // SendRequest("adduser", "x") builds 42["adduser", "x"].
        string frame = "42[\"" + keyMethod + "\"";
        for (int i = 0; i < data.Length; i++)
        {
            // Backslashes are escaped before quotes so the backslashes added for quotes are not
            // doubled.
            frame = frame + ", \"" + data[i].Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
        frame += "]";
        this.ws.Send(frame);
    }

    private static string GetMd5Hash(MD5 md5Hash, string input)
    {
        byte[] hashBytes = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Two lower-case hex digits per byte, giving 32 characters for MD5's 16 bytes.
            stringBuilder.Append(hashBytes[i].ToString("x2"));
        }
        return stringBuilder.ToString();
    }
}
