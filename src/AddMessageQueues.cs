/*
 * Creates the ChatIn, AttackIn and GUIMsgIn queues at Awake, then removes its own object.
 */
using UnityEngine;




public class AddMessageQueues : MonoBehaviour {
	void Awake () {
        MessageQueue mq = SingletonMono<MessageQueue>.Instance;
        mq.createMessageQueue("ChatIn");
		mq.createMessageQueue("AttackIn");
		mq.createMessageQueue("GUIMsgIn");
        Destroy(gameObject);
	}
}
