/*
 * Shows text notifications using a fixed set of message objects kept in a pool. New messages go to
 * the front of the active list, and Update ages and stacks them, returning expired ones to the
 * pool.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class UINotificationBar : UIContainer {

	public List<UINotificationMessage> messages;
	public float showMessageTime = 3;
	public Vector3 messageOffset = Vector3.down;

	private  List<UINotificationMessage> activeMessage = new List<UINotificationMessage>();
	private Queue<UINotificationMessage> messagesPool = new Queue<UINotificationMessage>();

	void Start() {
		for(int i = 0; i < messages.Count; i++) {
			var message = messages[i];
			message.Hide();
			messagesPool.Enqueue(message);
		}
	}

	void Update() {
		var deltaTime = Time.unscaledDeltaTime;
		for(int i = 0; i < activeMessage.Count; ){
			var message = activeMessage[i];
			// Slot i sits at messageOffset*i, with the newest at zero. i advances only for kept
			// messages, because RemoveAt shifts the next message into slot i.
			if (message.UpdateMessage(deltaTime, messageOffset * i)) {
				i++;
			}else {
				message.Hide();
				messagesPool.Enqueue(message);
				activeMessage.RemoveAt(i);
			}
		}
	}

	public void ShowNotification(string text) {
		var message = GetNewMessage();
		message.Show(Vector3.zero, text, showMessageTime);
		activeMessage.Insert(0, message);
	}

	private UINotificationMessage GetNewMessage() {
		if (messagesPool.Count > 0) {
			return messagesPool.Dequeue();
		}
		// With the pool empty, the oldest active message is reused; it is the last one, since new
		// messages are inserted at index 0.
		var message = activeMessage[activeMessage.Count-1];
		activeMessage.Remove(message);
		return message;
	}
}
