/*
 * Moves an attack station's HUD element between a resting local position and an offset one as the
 * building's upgrade starts and finishes. The offset is applied at once, while the return to rest
 * is delayed through GlobalTimePlanner. The pending planner id is kept so that any later move or
 * destroy cancels it first.
 */
using UnityEngine;

public class BHUDAttackStationParent : BHUD {
  private Vector3 _position = new Vector3();
  /// <summary>
  /// Added along Vector3.up, so the default -10.2 moves the element down: a rest position of (0, 5,
  /// 0) becomes (0, -5.2, 0).
  /// </summary>
  public float _movingOffsetY = -10.2f;
  private int _invokeIdName;

  public override void init() {
    base.init();
    // Must run before checkUpgrading, which places the element relative to this stored value.
    _position = transform.localPosition;
    checkUpgrading();
  }

  public override void setPositionInMiddleTop() {
  }

  protected override void registerAllListeners() {
    IListener listener = _bmEntity.getListenersInterface();
    listener.addStartUpgradeListener(moveUp);
    listener.addFinishUpgradeListener(moveDown);
  }

  public override void unRegisterAllListeners() {
    base.unRegisterAllListeners();

    if (_bmEntity != null) {
      IListener listener = _bmEntity.getListenersInterface();
      listener.removeStartUpgradeListener(moveUp);
      listener.removeFinishUpgradeListener(moveDown);
    }
  }

  private void checkUpgrading() {
    if (_bmEntity.getController().isUpgrading()) {
      moveUp();
    } else {
      moveDown();
    }
  }

  private void moveUp() {
    SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
    setUp();
  }

  private void setUp() {
    transform.localPosition = _position + Vector3.up * _movingOffsetY;
  }

  private void moveDownSingle() {
    moveDown(false);
  }

  private void moveDown(bool ok = true) {
    SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);
    // Both timing arguments come from getTimeShowAndHide(). Keeping the id lets moveUp cancel a
    // return that is still pending if a new upgrade starts.
    _invokeIdName = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), getTimeShowAndHide(), () => {
      setDown();
    }, getTimeShowAndHide()).id;
  }

  private void setDown() {
    transform.localPosition = _position;
  }

  public void setMovingOffset(float movingOffsetY) {
    _movingOffsetY = movingOffsetY;
  }

  protected override void OnDestroy() {
    // During a reload or quit, planner cancellation and listener removal are skipped entirely.
    if (GameApplication.reLoading || GameApplication.quitting) {
      return;
    }

    base.OnDestroy();
    SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeIdName);

    IListener listener = _bmEntity.getListenersInterface();
    listener.removeStartUpgradeListener(moveUp);
    listener.removeFinishUpgradeListener(moveDown);
  }
}
