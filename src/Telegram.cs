/*
 * A message between entities, sent through MessageDispatcher (or kept in a MessageQueue): who
 * sends it, who receives it, what it says, its extra data and, for a delayed message, the time at
 * which it is to be dispatched. CompareTelegram orders delayed messages by that time.
 */
using System.Collections.Generic;
using EvtaDor.Messages;

public class Telegram
{
	// the entity that sent this telegram
	public int sender;
	// the entity that is to receive this telegram
	public int receiver;
	// the message itself
	public MessageType msg;
	// messages can be dispatched immediately or delayed for a time; then this is the time at
	// which it is to be dispatched (seconds on the clock of its queue)
	public double dispatchTime;
	// any additional information that may accompany the message
	public object extraInfo;
	// true: the receiver is a BaseGameEntity (a component); false: a plain Entity
	public bool reciverExtensMonoBeh;

	public Telegram(double dispatchTime, int sender, int receiver, MessageType msg, object extraInfo, bool reciverExtensMonoBeh = true) {
		this.dispatchTime = dispatchTime;
		this.sender = sender;
		this.receiver = receiver;
		this.msg = msg;
		this.extraInfo = extraInfo;
		this.reciverExtensMonoBeh = reciverExtensMonoBeh;
	}

	public override string ToString() {
		return "Telegram " + msg + " from " + sender + " to " + receiver + " at " + dispatchTime;
	}

	// Earlier dispatch time first.
	public class CompareTelegram : IComparer<Telegram>
	{
		public int Compare(Telegram t1, Telegram t2) {
			return t1.dispatchTime.CompareTo(t2.dispatchTime);
		}
	}
}
