using UnityEngine;
using EvtaDor.Messages;
using C5;

/// <summary>
/// This class manages telegram massages. Telegrams can be delayed but when there are not we dispatch them at present tine
/// </summary>
public class MessageDispatcher : SingletonMono<MessageDispatcher> {

	public const double SEND_MSG_IMMEDIATELY = 0.0;
	public const object  NO_ADDITIONAL_INFO = null;
	public const int SENDER_ID_IRRELEVANT = 0;
	
	//delayed messages are kept in priority queues sorted by their dispatch time.
	IPriorityQueue<Telegram> priorityQ;
    IPriorityQueue<Telegram> priorityQBattle;
    GlobalTimePlanner golbalTime;
    DataPersistent dp;

	//this class is a singleton
	public MessageDispatcher(){}
	 void Start(){
        priorityQ = new IntervalHeap<Telegram>(10, new Telegram.CompareTelegram());
		priorityQBattle = new IntervalHeap<Telegram>(10, new Telegram.CompareTelegram());
		golbalTime = GlobalTimePlanner.Instance;
		dp = Singleton<DataPersistent>.Instance;
	}
	void Update(){
		dispatchDelayedMessages(this.priorityQ ,golbalTime.nowSec());
		dispatchDelayedMessages(this.priorityQBattle ,dp.getMedia().getElapsed());
	}
	/// <summary>
	/// This function will send a specific massage to the receiver, at once or after the given delay. The hashing of messages is depending on entityID of receiver. world Id with receiver 0 doesn't exists.
	/// </summary>
	///true indicated battle massages -> priorityQBattle; This is comun, but we can use priorityQ for e.g match massages
	///true indicated massages of type BaseGameEntity->Unit; In simple teleph we can use classes without BaseGameEntity
	public IPriorityQueueHandle<Telegram> DispatchMsg(double delay,
	                         int sender,
	                         int receiver,
	                         EvtaDor.Messages.MessageType msg,
	                         object additionalInfo = null,bool battleMsg=true,bool reciverExtensMonoBeh=true){
        if (receiver == 0)
            return null;
		//just send it immediately
		Telegram telegram;
		bool dispatchNow = delay <= 0;
		if (reciverExtensMonoBeh) {
			BaseGameEntity receiverObj = Singleton<EntityManager>.Instance.getEntityFromID(receiver);
			if (receiverObj == null)
				return null;
			telegram = new Telegram(0, sender, receiver, msg, additionalInfo,reciverExtensMonoBeh);
			
			
			if(dispatchNow)
				Discharge(receiverObj,telegram);
		}
		else{
			Entity receiverObj = Singleton<EntityManager>.Instance.getEntityFromID2(receiver);
			telegram = new Telegram(0, sender, receiver, msg, additionalInfo,reciverExtensMonoBeh);
			if (receiverObj == null)
				return null;
			if(dispatchNow)
				Discharge(receiverObj,telegram);
		}

		//utilize the Priority QUEUE..
		if(!dispatchNow){
			IPriorityQueueHandle<Telegram> handler = null;
            if (battleMsg)
            {
                telegram.dispatchTime = dp.getMedia().getElapsed() + delay;
                priorityQBattle.Add(ref handler, telegram);
            }
            else
            {
                telegram.dispatchTime = golbalTime.nowSec() + delay;
                priorityQ.Add(ref handler, telegram);
            }
            return handler;
		}
        return null;
	}
	// this method is called every frame from Update; It will dispatch message that reach out time dispatch. The massages are dispatched in orrder of priority distance. 
	void dispatchDelayedMessages(IPriorityQueue<Telegram> queue,double currentTime){
		while(queue.Count>0 && (queue.FindMin().dispatchTime < currentTime && queue.FindMin().dispatchTime>0)){
			//read the telegram from the front of the priority queue
			Telegram telegram = queue.DeleteMin();

			if (telegram.reciverExtensMonoBeh) {
				BaseGameEntity receiver = Singleton<EntityManager>.Instance.getEntityFromID(telegram.receiver);
				if (receiver != null)
					//These messages can be given something indefined if the receiving gameEntity is removed in the interval [send,receive]. As this message is teleph (task time, arrive time, process time) this happend when a Unit trow these message but dies soon after that i.e. posses. Is not e problem!
					Discharge(receiver, telegram);
			}else{
				Entity receiver = Singleton<EntityManager>.Instance.getEntityFromID2(telegram.receiver);
				if (receiver != null)
					//These messages can be given something indefined if the receiving gameEntity is removed in the interval [send,receive]. 
					Discharge(receiver,telegram);
			}
            
		}
	}

	//This functions utilizes the delivery info in the telegram to call 
	//the handleMessage method of the entity
	//It sends message only to BaseGameEntity
	void Discharge(BaseGameEntity receiver,Telegram telegram){
		if (!receiver.handleMessage(telegram)){
			//telegram could not be handled
		}
	}
	void Discharge(Entity receiver,Telegram telegram){
		if (!receiver.handleMessage(telegram)){
			//telegram could not be handled
		}
	}

    public bool FindMsg(IPriorityQueueHandle<Telegram> telegramHandler,ref Telegram t,bool battleMsg)
    {
        if (battleMsg)
            return priorityQBattle.Find(telegramHandler, out t);
        else
            return priorityQ.Find(telegramHandler, out t);
        
    }
    public Telegram DeleteMsg(IPriorityQueueHandle<Telegram> telegramHandler,bool battleMsg = true)
    {
        if (battleMsg)
            return priorityQBattle.Delete(telegramHandler);
        else
        return priorityQ.Delete(telegramHandler);
    }
    public void clearBattleMsgs()
    {
        while(priorityQBattle.Count>0)
            priorityQBattle.DeleteMax();
    }
}
