using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvtaDor.Messages;

/// <summary>
/// Singleton class for directing messages. I know this isn' necesary but "many standards Layers or Messages dispatcher algorithms cover a significant amount of space with routing tables to get incoming traffic to the appropriate connection point or client. As the amount of traffic grows, the cost of maintaining this table may become excessive." 
/// This class serve as a message bus.
/// </summary>

public class MessageQueue : SingletonMono<MessageQueue> {

	public override void Awake(){
		messageQueues = new Dictionary<string,Queue<Telegram>>(2);
	}
	Dictionary<string,Queue<Telegram>> messageQueues;

	//first, create a message queue for a specific consumer.
	//a consumer is any object capable of taking/reading messages

	public void createMessageQueue(string queueName){
		messageQueues.Add(queueName,new Queue<Telegram>());
	}
	public void removeMessageQueue(string queueName){
		messageQueues.Remove(queueName);
	}
	//this handles the enqueuing of messages to a queue

	public void enqueueMessage(string queueName, MessageType msg, object additionalInfo=null){

		//create telegram
		Telegram telegram = new Telegram(0,0,0,msg,additionalInfo);

		//push it to the appropriate queue
		messageQueues[queueName].Enqueue(telegram);
	}

	public void enqueueMessage(string queueName, Telegram msg){
		//push it to the appropriate queue
		messageQueues[queueName].Enqueue(msg);
	}

	//returns the queue itself
	public Queue<Telegram> getMessageQueue(string queueName){
		return messageQueues[queueName];
	}

	//removes the oldest message out and returns it
	public Telegram dequeueMessage(string queueName){
		return messageQueues[queueName].Dequeue();
	}

	//for debugging purposes
	public bool containsMessages(string queueName){
		return messageQueues[queueName].Count>0;
	}

	public void clearMessages(string queueName){
		messageQueues[queueName].Clear();
	}

	public void clearQueues(string queueName){
		foreach(Queue<Telegram> queue in messageQueues.Values){
			queue.Clear();
		}
	}

}
