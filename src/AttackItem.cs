/*
 * Base for a deployable battle item in the attack bar. It tracks the item's model, the count
 * derived from housing space, selection, interactivity and a drag that can end in a spawn. A drag
 * begins by publishing this item and the BeginDrag state to GlobalAttackState; onDrag only stores
 * the position. onEndDrag asks the subclass's canSpawn, then converts the world position to a grid
 * cell and spawns there. Each state change raises OnAtkItemEvent, and spawn also records a replay
 * command unless it is itself running from a replay.
 */
using Daldevo.CompactVersion;

public abstract class AttackItem
{
    protected bool selected;
    protected ICommonModel commonModel;
    protected int itemCount;
    protected bool bspawn;
    protected int fingerId;
    protected int armyCampId;
    protected int heroSlotPos;
    protected bool interactuable;
    protected bool dragOn;
    public UnityEngine.Vector2 DragPos;

    public delegate void AtkItemEvent(AttackItem item, Daldevo.CompactVersion.WLEventType eventType);

    public abstract int calculateItemCount(int itemHousing);
    public abstract bool canSpawn(UnityEngine.Vector3 pos);
    public abstract int getBuildingLevel();
    public abstract bool IsUnitItem();
    public abstract ICommonModel getModel();
    public event AtkItemEvent OnAtkItemEvent;

    public AttackItem()
    {
        this.interactuable = true;
    }

    public void setArmyCampId(int id)
    {
        armyCampId = id;
    }

    public void setHeroSlotPos(int pos)
    {
        heroSlotPos = pos;
    }

    public void setInteractuable(bool interactuable)
    {
        this.interactuable = interactuable;
    }

    public bool isInteractuable()
    {
        return interactuable;
    }

    public virtual void setItem(ICommonModel commonModel, bool fromBox = false)
    {
        this.commonModel = commonModel;
        // calculateItemCount is overridden by subclasses, which may read their own fields, so
        // those fields must be set before this call.
        itemCount = calculateItemCount(commonModel.getHousingSpace());
        // This is the only raiser that checks for subscribers; the other methods invoke the event
        // directly and need a handler attached.
        if (OnAtkItemEvent != null)
            OnAtkItemEvent(this, WLEventType.ItemChange);
    }

    public bool hasSpawn()
    {
        return bspawn;
    }

    public TID getTID()
    {
        return commonModel.getTID();
    }

    public int getLevel()
    {
        return commonModel.getLevel();
    }

    public int getCount()
    {
        return itemCount;
    }

    public void onBeginDrag(int fingerId)
    {
        this.fingerId = fingerId;
        GlobalAttackState.Instance.AttackItem = this;
        GlobalAttackState.Instance.State = WLEventType.BeginDrag;
        OnAtkItemEvent(this, WLEventType.BeginDrag);
        dragOn = true;
    }

    public void onDrag(UnityEngine.Vector3 pos)
    {
        DragPos = pos;
    }

    public void onEndDrag(UnityEngine.Vector3 pos)
    {
        GlobalAttackState.Instance.State = WLEventType.EndDrag;
        OnAtkItemEvent(this, WLEventType.EndDrag);
        // dragOn is cleared before canSpawn, so the item stops counting as dragging even when
        // canSpawn throws on an invalid placement.
        dragOn = false;
        if (canSpawn(pos))
        {
            Point cell = ((UnityEngine.Vector2)pos).worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
            spawn(cell);
        }
    }

    public void cancelDrag()
    {
        GlobalAttackState.Instance.State = WLEventType.CancelDrag;
        OnAtkItemEvent(this, WLEventType.CancelDrag);
        dragOn = false;
    }

    public virtual void spawn(Point cell, bool isReplay = false)
    {
        // Marked as spawned first, so AttackItems.spawnOne no longer matches this item.
        bspawn = true;
        OnAtkItemEvent(this, WLEventType.Spawn);
        if (!isReplay)
        {
            // The command stores TID, level, cell, camp level and battle frame; spawnOne matches
            // the TID, level and camp level when replaying.
            Prot2D.Replay.MediaRecorder mediaRecorder = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaRecorder();
            Prot2D.Replay.BattleCMD cmd = new Prot2D.Replay.BattleCMD();
            cmd.tid = (int)commonModel.getTID();
            cmd.lvl = commonModel.getLevel();
            cmd.cell = cell;
            cmd.armyCampLevel = getBuildingLevel();
            cmd.battleFrame = SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().getBattleFrame();
            mediaRecorder.enqueueCMD(cmd);
        }
    }

    public void select()
    {
        selected = true;
        OnAtkItemEvent(this, WLEventType.Selected);
    }

    public void unselect()
    {
        selected = false;
        OnAtkItemEvent(this, WLEventType.Unselected);
    }

    public bool getSelected()
    {
        return selected;
    }

    public bool isDragging()
    {
        return dragOn;
    }

    public void dispose()
    {
        // Drops all subscribers, so afterwards only setItem can run without a new handler being
        // attached.
        OnAtkItemEvent = null;
    }
}
