/*
 * Turns game input on or off, either at once or for, or after, a delay, by toggling the
 * TouchController and this object's active flag. Timed states schedule a Msg_GameInputTransition
 * telegram to itself through MessageDispatcher, and handleMessage then settles into Active or
 * Inactive. Every setState first cancels any pending telegram, so at most one transition is
 * scheduled. The class also wraps the EventSystem on the same object, and its input-module toggles
 * are compiled only in editor or standalone builds.
 */
using C5;
using Cocos2D;
using EvtaDor.Messages;
using SimpleJSON;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Diagnostics;

namespace EvtaDor {
	[RequireComponent(typeof(EventSystem))]
	public class GameInput : SingletonEntity<GameInput> {

		private const string UNITY_EDITOR_SYMBOL = "UNITY_EDITOR";
		private const string UNITY_STANDALONE = "UNITY_STANDALONE";
		private InputState state;
		/// <summary>
		/// Handle of the pending transition telegram; set only while in one of the four timed
		/// states.
		/// </summary>
		private IPriorityQueueHandle<Telegram> telegramHandler;
		
		public GameInput() {
		}

		/// <summary>
		/// The id from init is used below as both sender and receiver of the transition telegram.
		/// </summary>
		protected override void Awake() {
			SingletonEntity<GameInput>.instance = this;
			base.Awake();
			this.init(AdminID.getNextValidID());
			Singleton<EntityManager>.Instance.registerEntity(this);
		}

		public void setActive(bool active) {
			if(active) {
				this.setState(InputState.Active);
			}else {
				this.setState(InputState.Inactive);
			}
		}
		
		public void setState(InputState newState) {
			this.setState(newState, 0.0f);
		}
		
		public void setState(InputState newState, float timeSec) {
			// Leaving a timed state cancels its telegram, so the telegram cannot fire later and
			// override the new state.
			switch(this.state) {
			case InputState.Active:
			case InputState.Inactive:
				break;
			case InputState.DelayToActive:
			case InputState.DelayToInative:
			case InputState.ActiveDuration:
			case InputState.InactiveDuration:
				SingletonMono<MessageDispatcher>.Instance.DeleteMsg(this.telegramHandler, false);
				this.telegramHandler = null;
				break;
			default:
				break;
			}
			
			this.state = newState;
			switch(this.state) {
			case InputState.Active:
			// Immediate states return before the timer code, so timeSec is ignored; only this path
			// tolerates a missing TouchController.
			case InputState.Inactive: {
				bool activeState = this.state == InputState.Active;
				if(SingletonMono<TouchController>.Instance != null) {
					SingletonMono<TouchController>.Instance.setEnabled(activeState);
				}
				this.gameObject.SetActive(activeState);
				return;
			}
			// These two turn input off now and on when the timer fires; the next pair do the
			// reverse.
			case InputState.DelayToActive:
			case InputState.InactiveDuration: {
				SingletonMono<TouchController>.Instance.setEnabled(false);
				this.gameObject.SetActive(false);
				break;
			}
			case InputState.DelayToInative:
			case InputState.ActiveDuration: {
				SingletonMono<TouchController>.Instance.setEnabled(true);
				this.gameObject.SetActive(true);
				break; 
			}
			}
			
			// Timed states need a positive duration, so setState(newState) with its 0 suits only
			// Active and Inactive.
			if(timeSec <= 0.0f) {
				throw new Exception("Can't do a transition of less than 0 or 0 seconds");
			}
			
			// For example, setState(DelayToActive, 2f) turns input off now, and this telegram
			// turns it on 2s later.
			this.telegramHandler = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(timeSec, this.id, this.id, MessageType.Msg_GameInputTransition, null, false, true);
		}
		
		/// <summary>
		/// Acts only if the base did not handle the message. The handle is cleared first because
		/// the telegram has already been delivered. In Active or Inactive the message falls through
		/// and returns false.
		/// </summary>
		public override bool handleMessage(Telegram telegram) {
			bool handle = base.handleMessage(telegram);
			if(!handle && telegram.msg == MessageType.Msg_GameInputTransition) {
				this.telegramHandler = null;
				switch(this.state) {
				case InputState.DelayToActive:
				case InputState.InactiveDuration: {
					this.state = InputState.Active;
					SingletonMono<TouchController>.Instance.setEnabled(true);
					this.gameObject.SetActive(true);
					return true;
				}
				case InputState.DelayToInative:
				case InputState.ActiveDuration: {
					this.state = InputState.Inactive;
					SingletonMono<TouchController>.Instance.setEnabled(false);
					this.gameObject.SetActive(false);
					return true;
				}
				}
			}
			return false;
		}
		
		public bool isActive() {
			return this.state == InputState.Active;
		}
		
		public InputState getGameInputState() {
			return this.state;
		}
		
		private void OnDestroy() {
			Singleton<EntityManager>.Instance.removeEntity(this);
		}

		#region Event System Handling

		/// <summary>
		/// RequireComponent keeps an EventSystem on this object, so these lookups find one.
		/// </summary>
		public UnityEngine.EventSystems.EventSystem getEventSys() {
			return this.GetComponent<UnityEngine.EventSystems.EventSystem>();
		}

		/// <summary>
		/// On builds without either symbol, such as Android, calls to these methods are removed
		/// along with their argument evaluation.
		/// </summary>
		[Conditional(UNITY_STANDALONE)]
		[Conditional(UNITY_EDITOR_SYMBOL)]
		public void setStandaloneInputModuleEnabled(bool enabled) {
			UnityEngine.EventSystems.StandaloneInputModule standaloneCp = this.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>();
			standaloneCp.enabled = enabled;
		}

		[Conditional(UNITY_STANDALONE)]
		[Conditional(UNITY_EDITOR_SYMBOL)]
		public void setTouchInputModuleEnabled(bool enabled) {
			UnityEngine.EventSystems.TouchInputModule touchCp = this.GetComponent<UnityEngine.EventSystems.TouchInputModule>();
			touchCp.enabled = enabled;
		}

		[Conditional(UNITY_EDITOR_SYMBOL)]
		[Conditional(UNITY_STANDALONE)]
		public void forceStandaloneInputModuleActive(bool active) {
			UnityEngine.EventSystems.StandaloneInputModule standaloneCp = this.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>();
			standaloneCp.forceModuleActive = active;
		}

		[Conditional(UNITY_STANDALONE)]
		[Conditional(UNITY_EDITOR_SYMBOL)]
		public void forceTouchInputModuleActive(bool active) {
			UnityEngine.EventSystems.TouchInputModule touchCp = this.GetComponent<UnityEngine.EventSystems.TouchInputModule>();
			touchCp.forceModuleActive = active;
		}

		
		public void setSelectedGameObject(GameObject go) {
			UnityEngine.EventSystems.EventSystem eventSys = this.GetComponent<UnityEngine.EventSystems.EventSystem>();
			eventSys.SetSelectedGameObject(go);
		}
		
		public bool isPointerOverGameObject() {
			UnityEngine.EventSystems.EventSystem eventSys = this.GetComponent<UnityEngine.EventSystems.EventSystem>();
			return eventSys.IsPointerOverGameObject();
		}
		
		public bool isPointerOverGameObject(int id) {
			UnityEngine.EventSystems.EventSystem eventSys = this.GetComponent<UnityEngine.EventSystems.EventSystem>();
			return eventSys.IsPointerOverGameObject(id);
		}
		
		public GameObject getCurrentSelectedGameObject() {
			UnityEngine.EventSystems.EventSystem eventSys = this.GetComponent<UnityEngine.EventSystems.EventSystem>();
			return eventSys.currentSelectedGameObject;
		}

		#endregion
	}
}
