/*
 * Shows the grid cells under a building while it is placed or moved, as pooled sprites tinted by
 * whether the spot is free. initListeners must run first, because it hooks canBuildListener to the
 * entity's can-build event. On each event, the cells are created through CellsFactory if none
 * exist, or moved to the building if they do. They turn reddish when building is not allowed and
 * greenish while a building is dragged, and in any other case they go back to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class CellsController : MonoBehaviour {

	private List<SpriteRenderer> _spriteRenderers;
	private Transform pivot;
	private BattleMapEntityController battleMapEntityController;

	public Color debugColor;

	void Awake() {
		enabled = false;
		useGUILayout = false;
	}


	public void initListeners(BattleMapGameEntity entity){
		battleMapEntityController = entity.getController();
		battleMapEntityController.getListeners().addCanBuildListener(canBuildListener,1);
	}

	bool canBuildListener(bool canBuild){
		if (_spriteRenderers == null || _spriteRenderers.Count == 0) {
			loadCells();
		} else {
			CellsFactory.updateCellPos(battleMapEntityController.getBattleMapGameEntity(), this, _spriteRenderers);
		}


		if (!canBuild) {
			setColor(canBuild);
		} else if (TouchController.Instance.getState() == TouchController.TouchState.MOVING_BUILDING) {
			setColor(canBuild);
		} else {
			resetColor();
		}
		int order = battleMapEntityController.getBattleMapGameEntity().getAnimSys().getSortingOrder();

		return true;
	}

	public void setColor(bool canBuild){
		if(canBuild){
			Color okColor = new Color (0.3f, 0.7f, 0.3f);
			changeColorCells (okColor);
		}else {
			Color noOkColor = new Color (0.7f, 0.3f, 0.3f);
			changeColorCells (noOkColor);
		}
	}

	public void resetColor(){
		// Cells get debugColor back before they return to the pool, so a reused cell does not keep
		// the last tint. The list is then emptied, so the next event creates cells again.
		if(_spriteRenderers != null && _spriteRenderers.Count > 0){
			if (_spriteRenderers[0].color != debugColor)
				changeColorCells (debugColor);
			for(int i = _spriteRenderers.Count-1 ; i >= 0; i--){
				PoolSystem.buildingCellPrefabPool.free(_spriteRenderers[i].gameObject);
			}
			_spriteRenderers.Clear();
		}
	}

	public void addCellSpriteRenderer(SpriteRenderer spRenderer){
		if (_spriteRenderers == null)
			_spriteRenderers = new List<SpriteRenderer> ();
		_spriteRenderers.Add(spRenderer);
	}

	public void changeColorCells(Color color){
		// The list must already exist; only addCellSpriteRenderer creates it.
		for(int i = 0; i < _spriteRenderers.Count; i++){
			_spriteRenderers[i].color = color;
		}
	}

	public void changeLayerCells(string layer){
	}

	public void setPivot(Transform pivot){
		this.pivot = pivot;
	}

	public Vector2 getPivotPos(){
		return pivot.position;
	}

	void loadCells() {
		CellsFactory.createCells(battleMapEntityController.getBattleMapGameEntity(), this);
	}

	void OnDestroy(){
		// Cells are not returned to the pool while the game reloads or quits.
		if (GameApplication.reLoading || GameApplication.quitting)
			return;
		resetColor ();
	}

}
