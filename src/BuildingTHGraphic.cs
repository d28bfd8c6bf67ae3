/*
 * Extends BuildingGraphic for the town hall with three decoration sprites (middle, back and top)
 * that follow the main sprite's selection animation, sorting layer, sorting order and resting
 * position. It listens to the TownHall's onChangeLifes event and shows the normal sprite when
 * lives are full and the half-destroyed image otherwise. A successful upgrade chooses between the
 * two the same way, and the destroyed graphic hides all three decorations.
 */
using UnityEngine;
using Cocos2D;

public class BuildingTHGraphic : BuildingGraphic {

	public SpriteRenderer _honorTHDecMiddleSprite;
	public SpriteRenderer _honorTHDecBackSprite;
	public SpriteRenderer _honorTHDecTopSprite;

	/// <summary>
	/// Resting local positions in the order middle, back, top; setOriginalPos reads them by those
	/// indices.
	/// </summary>
	private System.Collections.Generic.List<Vector3> _decLocalsPos;

	/// <summary>
	/// Starts at 0, so a first event reporting 0 lives causes no change.
	/// </summary>
	private int _lastLifes;

	public override void init(BattleMapGameEntity entity) {

		// Looked up before base.init because base.init can call the overridden setSelected and
		// setLayeringName, which read these fields.
		_honorTHDecMiddleSprite = entity.transform.Search<SpriteRenderer> ("HonorTHDecMiddleSprite");
		_honorTHDecBackSprite = entity.transform.Search<SpriteRenderer> ("HonorTHDecBackSprite");
		_honorTHDecTopSprite = entity.transform.Search<SpriteRenderer> ("HonorTHDecTopSprite");

		base.init (entity);

		// Recorded after the decorations are found so setOriginalPos can put them back once
		// animations have moved them.
		_decLocalsPos = new System.Collections.Generic.List<Vector3>();
		_decLocalsPos.Add(_honorTHDecMiddleSprite.transform.localPosition);
		_decLocalsPos.Add(_honorTHDecBackSprite.transform.localPosition);
		_decLocalsPos.Add(_honorTHDecTopSprite.transform.localPosition);

		setupHonor();

		(entity as TownHall).onChangeLifes += onChangeLifes;

	}

	private void onChangeLifes(int currentLifes, int maxLifes) {
		// Repeated events with an unchanged life count are ignored.
		if (_lastLifes != currentLifes) {
			_lastLifes = currentLifes;
			setupHonor();
			checkLifeGraphic ();
		}
	}

	private void checkLifeGraphic() {
		if ((_battleMapEntity as TownHall).isFullLifes()) {
			setGraphic();
		} else {
			setRepairGraphic();
		}
	}
	
	/// <summary>
	/// Does not call the base version, so a town hall without full lives keeps its repair image
	/// after an upgrade.
	/// </summary>
	public override void finishUpgrade (bool ok) {
		if (ok) {
			checkLifeGraphic();
		}
	}

	public void setRepairGraphic() {
		BattleMapGameEntity building = _battleMapEntity;
		Sprite buildingSprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName ((building.getCommonModel() as BuildingModel).HalfDestroyedImg, building.getCommonModel().getExportNameBase());
		setGraphic (buildingSprite);
	}

	public override bool setSelected (bool selected) {
		// Checked here before the base does; _oldSelected is left for base.setSelected to update,
		// so that call still sees the change.
		if (_oldSelected == selected) return true;

		if (selected) {
			CCSequence upDown = ActionAnimLibrary.selectUpDownAction();
			CCRepeatForever blackWhite = ActionAnimLibrary.selectLightDarkAction();
			CCSequence scaleUpDown = ActionAnimLibrary.selectScaleUpDownAction();
			
			// The first decoration gets the original actions and the others copies, so no instance
			// runs on two targets; a disabled decoration is not animated.
			if(_honorTHDecMiddleSprite.enabled) {
				addActionTo(_honorTHDecMiddleSprite, upDown, scaleUpDown, blackWhite);
			}
			
			if(_honorTHDecBackSprite.enabled) {
				addActionTo(_honorTHDecBackSprite, upDown.Copy(), scaleUpDown.Copy(), blackWhite.Copy());
			}
			
			if(_honorTHDecTopSprite.enabled) {
				addActionTo(_honorTHDecTopSprite, upDown.Copy(), scaleUpDown.Copy(), blackWhite.Copy());
			}
			
		} else {
			if (_honorTHDecMiddleSprite.enabled) {
				removeActionFrom(_honorTHDecMiddleSprite);
			}
			
			if (_honorTHDecBackSprite.enabled) {
				removeActionFrom(_honorTHDecBackSprite);
			}
			
			if (_honorTHDecTopSprite.enabled) {
				removeActionFrom(_honorTHDecTopSprite);
			}
		}
		
		return base.setSelected (selected);
	}

	public void setupHonor() {

	}

	protected override void setOriginalPos (Vector3 localPos) {
		base.setOriginalPos(localPos);
		_honorTHDecMiddleSprite.transform.localPosition = _decLocalsPos[0];
		_honorTHDecBackSprite.transform.localPosition = _decLocalsPos[1];
		_honorTHDecTopSprite.transform.localPosition = _decLocalsPos[2];
	}

	public override void setSoringOrder (int order) {
		base.setSoringOrder(order);
		if (_honorTHDecMiddleSprite.enabled) {
			// Middle and top draw one above the building and back one below, e.g. order 20 gives
			// 21, 19 and 21; disabled decorations keep their old order.
			_honorTHDecMiddleSprite.sortingOrder = order + 1;
		}
		
		if (_honorTHDecBackSprite.enabled) {
			_honorTHDecBackSprite.sortingOrder = order - 1;
		}
		
		if (_honorTHDecTopSprite.enabled) {
			_honorTHDecTopSprite.sortingOrder = order + 1;
		}
	}

	public override void setLayeringName (string layer) {
		base.setLayeringName(layer);
		if (_honorTHDecMiddleSprite.enabled) {
			_honorTHDecMiddleSprite.sortingLayerName = layer;
		}

		if (_honorTHDecBackSprite.enabled) {
			_honorTHDecBackSprite.sortingLayerName = layer;
		}
		
		if (_honorTHDecTopSprite.enabled) {
			_honorTHDecTopSprite.sortingLayerName = layer;
		}
	}

	public override void setDestroyedGraphic () {
		base.setDestroyedGraphic();
		// Decorations are hidden so only the destroyed sprite remains.
		_honorTHDecMiddleSprite.enabled = _honorTHDecBackSprite.enabled = _honorTHDecTopSprite.enabled = false;
	}

	protected override void OnDestroy() {
		if (GameApplication.reLoading || GameApplication.quitting) {
			return;
		} 
		if(_oldSelected) {
			if (_honorTHDecMiddleSprite.enabled) {
				removeActionFrom(_honorTHDecMiddleSprite);
			}
			
			if (_honorTHDecBackSprite.enabled) {
				removeActionFrom(_honorTHDecBackSprite);
			}
			
			if (_honorTHDecTopSprite.enabled) {
				removeActionFrom(_honorTHDecTopSprite);
			}
			(_battleMapEntity as TownHall).onChangeLifes -= onChangeLifes;
		}
		
		base.OnDestroy();
	}
	
	public override void setPosition(Vector3 finalPos) {
		base.setPosition(finalPos);
		// After the move, the first child is set to x 0 and y equal to minus this transform's
		// local y, e.g. local y 0.4 puts the child at y -0.4.
		CSTransform.setLocalPosition(base.transform.GetChild(0), 0, -base.transform.localPosition.y);
	}
}
