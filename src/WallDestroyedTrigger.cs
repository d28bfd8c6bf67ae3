using EvtaDor.Messages;

public class WallDestroyedTrigger : LimitedLifeTimeTrigger {
    public WallDestroyedTrigger() :base(){
    }

    public override void render() {
        if(SingletonMono<DebugConstants>.Instance.drawWallDestroyed) {
            base.render();
        }
    }

    public override void tryTrigger(BattleMapGameEntity entity) {
        //we have to know that the world here is the World of the Fortres
        //a fortress is in the same grid and should be of the same size
        //yeah hopefully less than 1080 size
        //change to world space so you do not encounter any invarians with grid space sizes
        Point worldCell = GridExtensions.worldSpaceToGridSpace(entity.getPos(), Constants.BATTLE_MAP_GRID_SPACE);
        bool sthInTheNetWoow = isTouchingGameTrigger(worldCell, entity.cellsCollW, entity.cellsCollH);
        if(sthInTheNetWoow) {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, entity.getID(), MessageType.Msg_WallDestroyedHasLowDensity, null);
        }
    }
}
