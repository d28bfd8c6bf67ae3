/*
 * The global and clan chats of GUIChat, over the server's event socket (Client.Socket):
 *   game -> server: "ChatMessage" <message> to everyone, "ClanChatMessage" <message> to the sender's clan (the
 *     message is the JSON GUIChat builds; see ChatMessageInfo).
 *   server -> game: "ChatHistory" {"m":[last messages]} when the socket opens, "ClanChatHistory" {"ci":clanId,
 *     "m":[last messages]} when it opens and when the player's clan changes, and every message sent to a chat the
 *     player is in, the player's own included, under its event name.
 * A history replaces the list and raises OnChatConnected / OnClanChatConnected; a message is appended (the oldest
 * dropped past MAX_MESSAGES) and raises OnChatMessageReceived / OnClanChatMessageReceived. Handlers run on the main
 * thread (the socket hands its events over in its Update).
 */
using System;
using System.Collections.Generic;
using Prot2D.Game;
using SimpleJSON;
using SocketIO;
using UnityEngine;

public class ChatSystem
{
	public const string EVENT_MESSAGE = "ChatMessage";
	public const string EVENT_CLAN_MESSAGE = "ClanChatMessage";
	public const string EVENT_HISTORY = "ChatHistory";
	public const string EVENT_CLAN_HISTORY = "ClanChatHistory";

	// Messages kept per chat (the server keeps as many)
	public const int MAX_MESSAGES = 50;

	public event Action<List<ChatMessageInfo>> OnChatConnected;
	public event Action<ChatMessageInfo> OnChatMessageReceived;
	public event Action<List<ChatMessageInfo>> OnClanChatConnected;
	public event Action<ChatMessageInfo> OnClanChatMessageReceived;

	private List<ChatMessageInfo> _messages = new List<ChatMessageInfo>();
	private List<ChatMessageInfo> _clanMessages = new List<ChatMessageInfo>();
	private string _clanId = string.Empty;
	private bool _disposed;

	public ChatSystem()
	{
		SocketIOComponent socket = Client.Socket;
		socket.On(EVENT_HISTORY, onHistory);
		socket.On(EVENT_CLAN_HISTORY, onClanHistory);
		socket.On(EVENT_MESSAGE, onMessage);
		socket.On(EVENT_CLAN_MESSAGE, onClanMessage);

		// Without credentials the server would refuse the socket; it connects once they exist
		if (Client.hasCredentials())
		{
			socket.Connect();
		}
	}

	//---------------------------------------------------------------------------------------------

	// Sends the message to the global chat, or to the player's clan chat when clanMsg is true
	public void sendMessage(JSONNode message, bool clanMsg)
	{
		if (_disposed || message == null)
		{
			return;
		}

		SocketIOComponent socket = Client.Socket;
		if (!socket.IsConnected && Client.hasCredentials())
		{
			socket.Connect();
		}
		socket.Emit(clanMsg ? EVENT_CLAN_MESSAGE : EVENT_MESSAGE, message);
	}

	public List<ChatMessageInfo> getAllMessages()
	{
		return _messages;
	}

	public List<ChatMessageInfo> getAllClanMessages()
	{
		return _clanMessages;
	}

	// The clan whose chat the clan messages are ("" when the player has none)
	public string getClanId()
	{
		return _clanId;
	}

	public void dispose()
	{
		if (_disposed)
		{
			return;
		}
		_disposed = true;

		SocketIOComponent socket = Client.Socket;
		socket.Off(EVENT_HISTORY, onHistory);
		socket.Off(EVENT_CLAN_HISTORY, onClanHistory);
		socket.Off(EVENT_MESSAGE, onMessage);
		socket.Off(EVENT_CLAN_MESSAGE, onClanMessage);

		OnChatConnected = null;
		OnChatMessageReceived = null;
		OnClanChatConnected = null;
		OnClanChatMessageReceived = null;
	}

	//---------------------------------------------------------------------------------------------
	// Socket events

	private void onHistory(SocketIOEvent ev)
	{
		readHistory(ev.dataNode, _messages);
		if (OnChatConnected != null)
		{
			OnChatConnected(_messages);
		}
	}

	private void onClanHistory(SocketIOEvent ev)
	{
		JSONNode data = ev.dataNode;
		_clanId = data == null ? string.Empty : data["ci"].Value;
		readHistory(data, _clanMessages);
		if (OnClanChatConnected != null)
		{
			OnClanChatConnected(_clanMessages);
		}
	}

	private void onMessage(SocketIOEvent ev)
	{
		ChatMessageInfo message = read(ev.dataNode);
		if (message == null)
		{
			return;
		}
		add(_messages, message);
		if (OnChatMessageReceived != null)
		{
			OnChatMessageReceived(message);
		}
	}

	private void onClanMessage(SocketIOEvent ev)
	{
		ChatMessageInfo message = read(ev.dataNode);
		if (message == null)
		{
			return;
		}
		add(_clanMessages, message);
		if (OnClanChatMessageReceived != null)
		{
			OnClanChatMessageReceived(message);
		}
	}

	//---------------------------------------------------------------------------------------------

	private static void readHistory(JSONNode data, List<ChatMessageInfo> list)
	{
		list.Clear();
		if (data == null)
		{
			return;
		}
		JSONArray messages = data["m"].AsArray;
		if (messages == null)
		{
			return;
		}
		for (int i = 0; i < messages.Count; i++)
		{
			ChatMessageInfo message = read(messages[i]);
			if (message != null)
			{
				add(list, message);
			}
		}
	}

	private static ChatMessageInfo read(JSONNode node)
	{
		if (node == null || ReferenceEquals(node.AsObject, null))
		{
			return null;
		}
		try
		{
			return new ChatMessageInfo(node);
		}
		catch (Exception e)
		{
			Debug.LogWarning("ChatSystem: unreadable message " + node + ": " + e.Message);
			return null;
		}
	}

	private static void add(List<ChatMessageInfo> list, ChatMessageInfo message)
	{
		list.Add(message);
		while (list.Count > MAX_MESSAGES)
		{
			list.RemoveAt(0);
		}
	}
}
