/*
 * Shows an accept/decline panel above a wall being placed in the level editor. spawnWall stores
 * the wall, activates the panel, positions it, and registers updatePosition as the wall's
 * can-build listener. Each notification then re-positions the panel and tints the accept image
 * white or gray. hide unregisters that listener and clears the wall. Accept and decline both pass
 * the wall to the level editor manager, with true or false, and accept does so only when the last
 * check allowed building.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUILevelEditorConfirmationWall : MonoBehaviour
{
    public Image _acceptImage;
    public float _offsetYPosition = 0.6f;
    
    private LevelEditorManager _levelEditorManager;
    private BattleMapGameEntity _wall;
    /// <summary>
    /// Set only by checkCanBuild, so it keeps the previous result, or false at first, until the
    /// current wall sends its first can-build notification.
    /// </summary>
    private bool _canBuild;
    
    public void init(LevelEditorManager levelEditorManager)
    {
        _levelEditorManager = levelEditorManager;
    }

    public void startEdit()
    {
        hide();
    }

    public void finishEdit()
    {
        hide();
    }

    public void spawnWall(BattleMapGameEntity wall)
    {
        _wall = wall;
        this.gameObject.SetActive(true);
        setPosition();
        _wall.getListenersInterface().addCanBuildListener(updatePosition, 1);
    }

    public void hide()
    {
        if (_wall != null)
        {
            _wall.getListenersInterface().removeCanBuildListener(updatePosition);
        }
        _wall = null;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The bool argument is ignored; buildability is re-queried from the wall's controller instead.
    /// </summary>
    private bool updatePosition(bool var)
    {
        setPosition();
        checkCanBuild();

        return true;
    }

    private void checkCanBuild()
    {
        _canBuild = _wall.getController().canBuild();
        _acceptImage.color = _canBuild
            ? Color.white
            : Color.gray;
    }

    private void setPosition()
    {
        Point size = _wall.getCommonModel().getTotalSize();
        float xPos = _wall.getBlockingCenter().x;
        // Lifts the panel above the blocking center by a quarter of the total height in tiles
        // times TILE_SIZE_Y, plus the offset; for example size.y 4 gives 4 * 0.5 * TILE_SIZE_Y *
        // 0.5 = TILE_SIZE_Y, then + 0.6.
        float yPos = _wall.getBlockingCenter().y + size.y * 0.5f * Constants.TILE_SIZE_Y * 0.5f + _offsetYPosition;
        
        CSTransform.setPosition(transform, xPos, yPos);
    }

    public BattleMapGameEntity getCurrentWall()
    {
        return _wall;
    }
    
    public void clickInAccept()
    {
        // Uses the cached result from the last listener callback rather than asking the controller
        // again.
        if (_canBuild)
        {
            _levelEditorManager.buildWall(_wall, true);
        }
        else
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_CANNOT_BUILD_IN_THIS_LOCATION, Color.red);
        }
    }
    
    public void clickInDecline()
    {
        _levelEditorManager.buildWall(_wall, false);
    }
}
