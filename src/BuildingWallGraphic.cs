/*
 * Extends BuildingGraphic for walls and stone walls with four connector sprites, created as hidden
 * children and shown individually through the show methods. Connector sprites are picked by level
 * from the name tables, horizontal for top and bottom and vertical for right and left, and are
 * reloaded after a successful upgrade. Selection, sorting order, resting positions, destroyed
 * state and tint are mirrored onto the connectors.
 */
using UnityEngine;
using Cocos2D;

public class BuildingWallGraphic : BuildingGraphic {
	
	
	/// <summary>
	/// Connector offsets in the wall sprite's local space: right and top sit at positive x, bottom
	/// and left at negative x; right and bottom share the lower y, top and left the higher one.
	/// </summary>
	public const float RIGHT_WALL_CON_LP_X = 0.18333334f;
	public const float TOP_WALL_CON_LP_X = 0.18333334f;
	public const float BOTTOM_WALL_CON_LP_X = -0.18333334f;
	public const float LEFT_WALL_CON_LP_X = -0.18333334f;
	public const float RRIGHT_WALL_CON_LP_Y = -0.027291665f;
	public const float TOP_WALL_CON_LP_Y = 0.16375f;
	public const float BOTTOM_WALL_CON_LP_Y = -0.027291665f;
	public const float LEFT_WALL_CON_LP_Y = 0.16375f;
	
	private SpriteRenderer topWallConnector;
	private SpriteRenderer rightWallConnector;
	private SpriteRenderer bottomWallConnector;
	private SpriteRenderer leftWallConnector;

	/// <summary>
	/// Indexed by the model level, so levels 0 to 9 are covered and any other level throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static readonly string[] defense_wall_ver_connector_lvl = new string[] {"defense_wall_ver_connector_lvl0","defense_wall_ver_connector_lvl1","defense_wall_ver_connector_lvl2", "defense_wall_ver_connector_lvl3", "defense_wall_ver_connector_lvl4", "defense_wall_ver_connector_lvl5", "defense_wall_ver_connector_lvl6", "defense_wall_ver_connector_lvl7", "defense_wall_ver_connector_lvl8", "defense_wall_ver_connector_lvl9"   };
	public static readonly string[] defense_wall_hor_connector_lvl = new string[] {"defense_wall_hor_connector_lvl0","defense_wall_hor_connector_lvl1","defense_wall_hor_connector_lvl2", "defense_wall_hor_connector_lvl3", "defense_wall_hor_connector_lvl4", "defense_wall_hor_connector_lvl5", "defense_wall_hor_connector_lvl6", "defense_wall_hor_connector_lvl7", "defense_wall_hor_connector_lvl8", "defense_wall_hor_connector_lvl9"   };
	
	public static readonly string[] defense_stone_wall_ver_connector_lvl = new string[] {"stone_wall_ver_connector_lvl0","stone_wall_ver_connector_lvl1","stone_wall_ver_connector_lvl2", "stone_wall_ver_connector_lvl3", "stone_wall_ver_connector_lvl4", "stone_wall_ver_connector_lvl5", "stone_wall_ver_connector_lvl6", "stone_wall_ver_connector_lvl7", "stone_wall_ver_connector_lvl8", "stone_wall_ver_connector_lvl9"   };
	public static readonly string[] defense_stone_wall_hor_connector_lvl = new string[] {"stone_wall_hor_connector_lvl0","stone_wall_hor_connector_lvl1","stone_wall_hor_connector_lvl2", "stone_wall_hor_connector_lvl3", "stone_wall_hor_connector_lvl4", "stone_wall_hor_connector_lvl5", "stone_wall_hor_connector_lvl6", "stone_wall_hor_connector_lvl7", "stone_wall_hor_connector_lvl8", "stone_wall_hor_connector_lvl9"   };
	
	
	/// <summary>
	/// Connectors are created before base.init because base.init can call the overridden
	/// setSelected, which reads them.
	/// </summary>
	public override void init(BattleMapGameEntity entity) {
		addWallConnectors(entity);
		base.init(entity);
	}
	
	
	private void addWallConnectors(BattleMapGameEntity entity) {
		ICommonModel model = entity.getCommonModel();
		string baseExportName = model.getExportNameBase();
		int lvl = model.getLevel();
		TID wallTID = entity.getCommonModel().getTID();
		
		Sprite holder1 = null;
		Sprite holder2 = null;
		
		// Any TID other than TID_BUILDING_WALL takes the stone wall names.
		if(wallTID == TID.TID_BUILDING_WALL) {
			holder1 = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName (BuildingWallGraphic.defense_wall_hor_connector_lvl[lvl], baseExportName);
			holder2 = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName (BuildingWallGraphic.defense_wall_ver_connector_lvl[lvl], baseExportName);
		} else {
			holder1 = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName (BuildingWallGraphic.defense_stone_wall_hor_connector_lvl[lvl], baseExportName);
			holder2 = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName (BuildingWallGraphic.defense_stone_wall_ver_connector_lvl[lvl], baseExportName);
		}
		
		Transform spriteTrans = base.transform;
		
		rightWallConnector = addConnector("RightWallConnectorSprite", spriteTrans, holder2, RIGHT_WALL_CON_LP_X, RRIGHT_WALL_CON_LP_Y);
		topWallConnector = addConnector("TopWallConnectorSprite", spriteTrans, holder1, TOP_WALL_CON_LP_X, TOP_WALL_CON_LP_Y);
		bottomWallConnector = addConnector("BottomWallConnectorSprite", spriteTrans, holder1, BOTTOM_WALL_CON_LP_X, BOTTOM_WALL_CON_LP_Y);
		leftWallConnector = addConnector("LeftWallConnectorSprite", spriteTrans, holder2, LEFT_WALL_CON_LP_X, LEFT_WALL_CON_LP_Y);
	}
	
	private SpriteRenderer addConnector(string name, Transform spriteTrans, Sprite connector, float lpX, float lpY){
		GameObject go = new GameObject(name);
		SpriteRenderer sp = go.AddComponent<SpriteRenderer>();
		// Stays hidden until one of the show methods enables it.
		sp.enabled = false;
		sp.sprite = connector;
		// Parented to the wall sprite's transform so the offsets are local to it and the connector
		// moves with it.
		go.transform.SetParent(spriteTrans);
		CSTransform.setLocalPosition(go.transform , lpX , lpY);
		return sp;
	}
	
	/// <summary>
	/// For walls the base skips its change check, so each call with true restarts the effect; only
	/// connectors currently shown are animated, but deselecting clears all four.
	/// </summary>
	public override bool setSelected (bool selected) {
		if (selected) {
			CCSequence upDown = ActionAnimLibrary.selectUpDownAction();
			CCRepeatForever blackWhite = ActionAnimLibrary.selectLightDarkAction();
			CCSequence scaleUpDown = ActionAnimLibrary.selectScaleUpDownAction();
			
			if (topWallConnector.enabled) {
				addActionTo(topWallConnector, upDown, scaleUpDown, blackWhite);
			}
			
			if (rightWallConnector.enabled) {
				// Further connectors get copies so each action instance is bound to one target.
				addActionTo(rightWallConnector, upDown.Copy(), scaleUpDown.Copy(), blackWhite.Copy());
			}
			
			if (bottomWallConnector.enabled) {
				addActionTo(bottomWallConnector, upDown.Copy(), scaleUpDown.Copy(), blackWhite.Copy());
			}
			
			if (leftWallConnector.enabled) {
				addActionTo(leftWallConnector, upDown.Copy(), scaleUpDown.Copy(), blackWhite.Copy());
			}
		} else {
			removeActionFrom (topWallConnector);
			removeActionFrom (rightWallConnector);
			removeActionFrom (bottomWallConnector);
			removeActionFrom (leftWallConnector);
		}
		
		return base.setSelected (selected);
	}
	
	public override void finishUpgrade (bool ok) {
		// The base call swaps the main sprite first; the connectors then get the sprites for the
		// new level, read from the Building model.
		base.finishUpgrade(ok);
		if (ok) {
			Building building = (Building) _battleMapEntity;
			
			TID wallTID = building.buildingModel.TID;
			string baseExportName = building.buildingModel.ExportNameBase;
			int lvl = building.buildingModel.Level;
			
			Sprite holder1 = null;
			Sprite holder2 = null;
			
			if(wallTID == TID.TID_BUILDING_WALL) {
				holder1 = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName (BuildingWallGraphic.defense_wall_hor_connector_lvl[lvl], baseExportName);
				holder2 = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName (BuildingWallGraphic.defense_wall_ver_connector_lvl[lvl], baseExportName);
			} else {
				holder1 = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName (BuildingWallGraphic.defense_stone_wall_hor_connector_lvl[lvl], baseExportName);
				holder2 = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName (BuildingWallGraphic.defense_stone_wall_ver_connector_lvl[lvl], baseExportName);
			}

			topWallConnector.sprite = holder1;
			bottomWallConnector.sprite = holder1;
			rightWallConnector.sprite = holder2;
			leftWallConnector.sprite = holder2;
		}
	}
	
	/// <summary>
	/// Connector transforms are moved by the selection animation and are put back here at their
	/// fixed offsets.
	/// </summary>
	protected override void setOriginalPos (Vector3 localPos) {
		base.setOriginalPos(localPos);
		
		CSTransform.setLocalPosition(topWallConnector.transform, TOP_WALL_CON_LP_X, TOP_WALL_CON_LP_Y);
		CSTransform.setLocalPosition(rightWallConnector.transform, RIGHT_WALL_CON_LP_X, RRIGHT_WALL_CON_LP_Y);
		CSTransform.setLocalPosition(bottomWallConnector.transform, BOTTOM_WALL_CON_LP_X, BOTTOM_WALL_CON_LP_Y);
		CSTransform.setLocalPosition(leftWallConnector.transform, LEFT_WALL_CON_LP_X, LEFT_WALL_CON_LP_Y);
	}

	public override void setSoringOrder (int order) {
		base.setSoringOrder(order);
		// Left and top draw behind the wall, bottom and right in front, e.g. order 40 gives 39,
		// 41, 39 and 41.
		leftWallConnector.sortingOrder = order - 1;
		bottomWallConnector.sortingOrder = order + 1;
		topWallConnector.sortingOrder = order - 1;
		rightWallConnector.sortingOrder = order + 1;
	}
	
	public void showTopWallConnector(bool show) {
		topWallConnector.enabled = show;
	}
	
	public void showRightWallConnector(bool show) {
		rightWallConnector.enabled = show;
	}
	
	public void showBottomWallConnector(bool show) {
		bottomWallConnector.enabled = show;
	}
	
	public void showLeftWallConnector(bool show) {
		leftWallConnector.enabled = show;
	}
	
	public void showAllWallConnectors(bool show) {
		topWallConnector.enabled = rightWallConnector.enabled = bottomWallConnector.enabled = leftWallConnector.enabled = show;
	}
	
	public override void setDestroyedGraphic () {
		base.setDestroyedGraphic();
		// Connectors are hidden so only the destroyed sprite remains.
		topWallConnector.enabled = leftWallConnector.enabled = bottomWallConnector.enabled = rightWallConnector.enabled = false;
	}

	protected override void OnDestroy() {
		if (GameApplication.reLoading || GameApplication.quitting) {
			return;
		} 
		if(_oldSelected) {
			removeActionFrom (topWallConnector);
			removeActionFrom (rightWallConnector);
			removeActionFrom (bottomWallConnector);
			removeActionFrom (leftWallConnector);
		}
		base.OnDestroy();
	}
	
	/// <summary>
	/// Tints only the connectors; the main sprite keeps its color.
	/// </summary>
	public void setColor(Color c) {
		topWallConnector.color = leftWallConnector.color = bottomWallConnector.color = rightWallConnector.color = c;
	}
}
