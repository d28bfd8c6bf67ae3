/*
 * Represents an environment object on the battle map, such as a water tile, and works out which
 * quarters of its footprint block. init places it from an EnvironmentModel and a cell. The
 * entityState, written separately through setEntityState, decides blocking per quadrant in
 * needToBlockArea. getBlockArea turns a quadrant into a rectangle of cells: a lower-left corner
 * plus a size, each half the model's Width and Height.
 */
using UnityEngine;

public class EnvironmentEntity : BattleMapGameEntity
{
    /// <summary>
    /// Quadrants of the entity's footprint. Len is only a count, and neither needToBlockArea nor
    /// getBlockArea has a case for it.
    /// </summary>
    public enum EnvEntityArea
    {
        BottomLeft = 0,
        BottomRight,
        TopLeft,
        TopRight,
        Len
    }

    public const int INITIAL_SMALL_FOREST = 0;
    public const int INITIAL_BIG_FOREST = 58;

    public EnvironmentModel envModel;
    /// <summary>
    /// Holds whatever setEntityState last wrote. needToBlockArea reads it on every call, so set it
    /// before querying blocking.
    /// </summary>
    public EntityProcessor.EntityState entityState;
    public SpriteRenderer[] envEntityAreaSprites;

    public EnvironmentEntity()
        : base()
    { }

    /// <summary>
    /// Each quadrant has its own list of states that block it: for example, Bottom blocks
    /// BottomLeft and BottomRight but not the top two. The result is then OR-ed with a set that
    /// blocks every quadrant. So a water model blocks all four whatever its state, while Middle,
    /// being in no list, blocks nothing on a non-water model.
    /// </summary>
    public bool needToBlockArea(EnvEntityArea area)
    {
        bool needToBlock = false;
        switch (area)
        {
            case EnvEntityArea.BottomLeft:
                needToBlock = (entityState == EntityProcessor.EntityState.Bottom ||
                               entityState == EntityProcessor.EntityState.Left ||
                               entityState == EntityProcessor.EntityState.Top_Left_Corner ||
                               entityState == EntityProcessor.EntityState.Bottom_Left_Corner ||
                               entityState == EntityProcessor.EntityState.Bottom_Left_Diagonal_Corner ||
                               entityState == EntityProcessor.EntityState.Bottom_Left_Point_Corner ||
                               entityState == EntityProcessor.EntityState.Bottom_Right_Corner);
                break;
            case EnvEntityArea.TopLeft:
                needToBlock = (entityState == EntityProcessor.EntityState.Top ||
                               entityState == EntityProcessor.EntityState.Left ||
                               entityState == EntityProcessor.EntityState.Bottom_Left_Corner ||
                               entityState == EntityProcessor.EntityState.Top_Left_Corner ||
                               entityState == EntityProcessor.EntityState.Top_Left_Diagonal_Corner ||
                               entityState == EntityProcessor.EntityState.Top_Left_Point_Corner ||
                               entityState == EntityProcessor.EntityState.Top_Right_Corner);
                break;
            case EnvEntityArea.BottomRight:
                needToBlock = (entityState == EntityProcessor.EntityState.Bottom ||
                               entityState == EntityProcessor.EntityState.Right ||
                               entityState == EntityProcessor.EntityState.Top_Right_Corner ||
                               entityState == EntityProcessor.EntityState.Bottom_Right_Corner ||
                               entityState == EntityProcessor.EntityState.Bottom_Right_Diagonal_Corner ||
                               entityState == EntityProcessor.EntityState.Bottom_Right_Point_Corner ||
                               entityState == EntityProcessor.EntityState.Bottom_Left_Corner);
                break;
            case EnvEntityArea.TopRight:
                needToBlock = (entityState == EntityProcessor.EntityState.Top ||
                               entityState == EntityProcessor.EntityState.Right ||
                               entityState == EntityProcessor.EntityState.Bottom_Right_Corner ||
                               entityState == EntityProcessor.EntityState.Top_Right_Corner ||
                               entityState == EntityProcessor.EntityState.Top_Right_Diagonal_Corner ||
                               entityState == EntityProcessor.EntityState.Top_Right_Point_Corner ||
                               entityState == EntityProcessor.EntityState.Top_Left_Corner);
                break;
        }

        // For other cases (Default Blocking )
        needToBlock      |= (envModel.TID == TID.TID_ENV_WATER ||
                             entityState == EntityProcessor.EntityState.O ||
                             entityState == EntityProcessor.EntityState.Top_Bottom ||
                             entityState == EntityProcessor.EntityState.Left_Right ||                             
                             entityState == EntityProcessor.EntityState.Top_U ||
                             entityState == EntityProcessor.EntityState.Bottom_U ||
                             entityState == EntityProcessor.EntityState.Left_U ||                             
                             entityState == EntityProcessor.EntityState.Right_U);
        
        return needToBlock;
    }

    /// <summary>
    /// Returns the quadrant's rectangle through the two ref Points. Example: cell (10,20) with
    /// Width 4 and Height 6 gives size (2,3), and TopRight starts at (12,23). Integer halving drops
    /// the remainder, so Width 5 yields quadrants 2 wide. For Len only size is written and
    /// lowerLeft is left as passed in.
    /// </summary>
    public void getBlockArea(EnvEntityArea area, ref Point lowerLeft, ref Point size)
    {
        int oX = cell.x;
        int oY = cell.y;
        int eW = envModel.Width;
        int eH = envModel.Height;
        int halfEW = eW/2;
        int halfEH = eH/2;

        size.set(halfEW, halfEH);

        switch (area)
        {
            case EnvEntityArea.BottomLeft:
                lowerLeft.set(oX,oY);
                break;
            case EnvEntityArea.TopLeft:
                lowerLeft.set(oX,oY+halfEH);
                break;
            case EnvEntityArea.BottomRight:
                lowerLeft.set(oX+halfEW,oY);
                break;
            case EnvEntityArea.TopRight:
                lowerLeft.set(oX+halfEW,oY+halfEH);
                break;
        }
    }

	/// <summary>
	/// Sets identity and owner through the base class, footprint bounds from the model, then cell
	/// and position, then the three offset calculations. It has no failure path and always returns
	/// true.
	/// </summary>
	public bool init(BattleMap world, EnvironmentModel envModel, Player p, Point cell, int id)
    {
        base.init(id, world);
		base.setPlayer(p);
        setBounds(envModel.EnvWidth, envModel.EnvHeight, envModel.Width, envModel.Height);        
        // The parameter shadows the field, so the this. prefix is what stores the model for the
        // getters and blocking checks.
        this.envModel = envModel;        
		setCell(cell);
		updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);

		calculateBlockingCellOffset();
        calculateDefaultBottomCenterOffset();
        calculateDefaultBlockingOffset();

        // The radius is a quarter of the larger side in tile units: Width 4 and Height 2 give 4 *
        // TILE_SIZE_X * 0.25, one tile width.
        boundingRadius = Mathf.Max(envModel.Width, envModel.Height) * Constants.TILE_SIZE_X * 0.25f;

        state = Status.alive;
        
        return true;
    }

    public void setEntityState(EntityProcessor.EntityState entityState)
    {
        this.entityState = entityState;
    }

	/// <summary>
	/// Both model getters return the same EnvironmentModel, which therefore serves as both the
	/// common model and the effect model.
	/// </summary>
	public override ICommonModel getCommonModel()
    {
        return envModel;
    }
	
    public override ICommonEffectModel getCommonEffectModel ()
	{
		return envModel;
	}

}
