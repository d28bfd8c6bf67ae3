/// <summary>
/// Constant names for the inbound chat, attack and GUI message queues.
/// </summary>
public static class MsgQueues
{
	public const string MQ_ChatIn = "ChatIn";
	public const string MQ_AttackIn = "AttackIn";
	public const string MQ_GUIMsgIn = "GUIMsgIn";
}
