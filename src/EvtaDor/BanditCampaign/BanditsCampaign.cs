/*
 * Keeps a graph of bandit maps loaded from a saved JSON node, tracks which node is selected, and
 * starts attack battles against the selected node. The constructor builds the graph from the
 * node's "ar" array and wraps it in a selection object. The map getters read the selected node's
 * model, so a node must be selected before they are called; the modify methods write nothing when
 * no node is selected. After a battle, updateMapAndSave folds stolen resources and stars into the
 * selected node and sends the graph only when something changed. playCampaign checks
 * prerequisites, sets the battle flag and loads the attack scene.
 */
using Cocos2D;
using SimpleJSON;
using System;
using UnityEngine;

namespace EvtaDor.BanditCampaign {
	public class BanditsCampaign {

		/// <summary>
		/// Set true by play once the prerequisite check passes and set false when the scene
		/// transition is cancelled; outside callers can also change it through the public setter.
		/// </summary>
		private bool battleBanditCampaignOn;

		private PreAttackRequisites preReq;

		/// <summary>
		/// Records whether HandleOnTransitionCanceled is subscribed, so repeated plays add it only
		/// once and dispose removes it only when it is present.
		/// </summary>
		private bool registered;
		
		private BanditGraph banditGraph;
		private BanditGraphSelection banditSelection;

		/// <summary>
		/// Initialize the map from the saved node
		/// </summary>
		/// <param name="banditNode">Bandit node.</param>
		public BanditsCampaign(JSONNode banditNode) {
			this.banditGraph = new BanditGraph(this);


			// Reads the same "ar" key that save writes back, so a saved graph round-trips through
			// this constructor.
			this.banditGraph.load(banditNode["ar"].AsArray);
			this.banditSelection = new BanditGraphSelection(this.banditGraph);

			this.preReq = new PreAttackRequisites();
		}

		/// <summary>
		/// gfStolen holds gold at index 0 and food at index 1; zero or negative amounts are
		/// ignored. Stars only rise: with 2 stored stars a result of 1 keeps 2, while a result of 3
		/// stores 3 and triggers a save.
		/// </summary>
		public void updateMapAndSave(int[] gfStolen, int stars) {
			bool save = false;
			BanditNode banditNode = banditSelection.getSelected();

			if(gfStolen[0] > 0) {
				banditNode.addGoldStolen(gfStolen[0]);
				save = true;
			}

			if(gfStolen[1] > 0) {
				banditNode.addFoodStolen(gfStolen[1]);
				save = true;
			}

			if(banditNode.getStars() < stars) {
				banditNode.setStars(stars);
				save = true;
			}

			if(save) {
				this.save();
			}
		}

		public void save() {
			JSONNode jsonNode = new JSONClass();
			jsonNode["ar"] = this.banditGraph.asJSON();

			// Sends the whole graph as the campaign command payload, not only the node that
			// changed.
			Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.BanditCampaign, jsonNode.ToString());
		}
			
		public int getTotalMapCount() {
			return NpcsModel.getPVECount();
		}

		public TID getMapTID() {
			return (TID) this.banditSelection.getSelected().getModel().MapType;
		}
			
		public int getMapLevel() {
			return this.banditSelection.getSelected().getModel().MapLevel;
		}

		public NpcsModel getMapModel () {
			return this.banditSelection.getSelected().getModel ();
		}

		public int getMapVersion() {
			return this.banditSelection.getSelected().getModel().MapVersion;
		}

		/// This are the resources the player will receive (leaving some resources for the NPC itself)
		public void modifyMapResources(JSONNode playerInfoNode) {
			if (banditSelection.isAnySelected()) {
				playerInfoNode["g"] = this.banditSelection.getSelected().getRemainingGold().ToString();
				playerInfoNode["f"] = this.banditSelection.getSelected().getRemainingFood().ToString();
			}
		}

		public void modifyLevel(JSONNode playerInfoNode) {
			if (banditSelection.isAnySelected()) {
				// The map level indexes a prebuilt string table, so it must lie within that
				// table's range.
				playerInfoNode["l"] = Utils.stringsFrom0ToXXX[this.banditSelection.getSelected().getModel().MapLevel];
			}
		}
		
		public void modifyName(JSONNode playerInfoNode) {
			if (banditSelection.isAnySelected()) {
				playerInfoNode["pn"] = TextModel.findByNameAndReplaceLbs(banditSelection.getSelected().getModel().NodeName);
			}
		}
		
		// ----- start map ------
		
		/**
		 * The battle has started
		 **/
		public bool isBattleBanditCampaignOn() {
			return battleBanditCampaignOn;
		}
		
		public void setBattleBanditCampaignOn(bool on) {
			this.battleBanditCampaignOn = on;
		}
		
		
		/*
		 * Play the selected map
		 */
		public void playCampaign() {

			// Prerequisites are reset before each campaign play, and the Shield and ResourcesSpent
			// flags are set to false for campaign attacks.
			preReq.init(0);
			preReq.setFlag(PreAttackRequisites.Key.Shield, false);
			preReq.setFlag(PreAttackRequisites.Key.ResourcesSpent, false);

			this.play();
		}

		public BanditGraphSelection getBanditGraphSelection() {
			return this.banditSelection;
		}

		public BanditGraph getBanditGraph() {
			return this.banditGraph;
		}
		
		/*
		 * Play the map, failed requisites are handled by the attack handler
		 */
		private void play() {
			// If check throws, the battle flag stays unset and no scene loads. The exception
			// handler receives play itself as its callback.
			try {

				preReq.check ();
				setBattleBanditCampaignOn (true);
				if (!registered) {
					SingletonMono<SceneManager>.Instance.getTransition().OnTransitionCanceled += this.HandleOnTransitionCanceled;
					registered = true;
				}
				SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene("0", EScene.Attack));

			} catch (Exceptions.EvtaDorException ex) {
				new AttackAnyPlayerHandler(this.preReq, this.play).handleException(ex);
			}

		}

		/// <summary>
		/// Unsubscribes itself first, so each subscription handles one cancel. It then clears the
		/// flag and the registered mark so the next play subscribes again.
		/// </summary>
		private void HandleOnTransitionCanceled (object sender, EventArgs e) {
			SingletonMono<SceneManager>.Instance.getTransition().OnTransitionCanceled -= this.HandleOnTransitionCanceled;
			setBattleBanditCampaignOn(false);
			this.registered = false;
		}

		public int getStars () {
			return this.banditGraph.getStars ();
		}

		public int getTotalStars () {
			return this.banditGraph.getTotalStars ();
		}

		/// <summary>
		/// Removes the cancel handler only while it is still registered, because the handler
		/// unsubscribes itself after a cancel.
		/// </summary>
		public void dispose () {
			this.banditSelection.dispose ();
			if (registered) {
				SingletonMono<SceneManager>.Instance.getTransition().OnTransitionCanceled -= this.HandleOnTransitionCanceled;
			}
		}
			
	}
}
