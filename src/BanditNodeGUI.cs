/*
 * Draws one bandit campaign node as a flag button on a grid sized to the screen, and keeps its
 * look in step with the node's state. init must run first: it stores the node, wires the click to
 * the campaign GUI, records the flag's starting scale, positions the node and calls refresh.
 * refresh picks the flag sprite and the filled stars from the node, then clears any selection.
 * setSelected starts or stops three looping actions through the shared CCActionManager.
 */
using System.Collections;
using System.Collections.Generic;

using Cocos2D;
using EvtaDor.BanditCampaign;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bandite node[flag] representation in GUI
/// </summary>
public class BanditNodeGUI : MonoBehaviour
{
    /// <summary>
    /// Set by init and replaced by each refresh; getNodeIdx reads its index.
    /// </summary>
    private BanditNode banditNode;
	
	public UIButton button;
    public RectTransform buttonT;
    public Image flagImg;
    public TextMeshProUGUI normalName;
    public Vector2 localPos;

    public GameObject starsObject;
    public GameObject starsRequiredObject;
    public Image[] fullStars;

    /// <summary>
    /// Both scales are read from flagImg in init, so they start out equal; refresh and setSelected
    /// scale the flag relative to them.
    /// </summary>
    private Vector2 flagInititalScale;
    private Vector2 lockImgInitialScale;

    private Vector2 originScale;

    public void init(BanditNode banditNode, BanditCampaignGUI banditCampaingGUI)
    {
        this.banditNode = banditNode;
        // The lambda captures the node passed to init, so a later refresh with a different node
        // does not change the index a click sends.
        this.button.onClick.AddListener(() => { banditCampaingGUI.clickInNode(banditNode.getIndex()); });
        this.flagInititalScale = (Vector2)flagImg.transform.localScale;
        this.lockImgInitialScale = (Vector2)flagImg.transform.localScale;

        setPostition(banditCampaingGUI);
        normalName.text = TextModel.findByNameAndReplaceLbs(banditNode.getModel().NodeName);
        refresh(banditNode);

        // The requirement panel replaces the star row only when the node is locked because too few
        // campaign stars have been earned. A locked node that meets the requirement shows the star
        // row but still hides its name.
        bool showStars = banditNode.isLock() && !banditNode.meetsStarsRequired();

        if (showStars)
        {
            starsRequiredObject.transform.Search<TextMeshProUGUI>("CurrentStarsText").text = banditNode.BanditsCampaign.getStars().ToString();
            starsRequiredObject.transform.Search<TextMeshProUGUI>("StarsReqTotalText").text = "/" + banditNode.nodeModel().StarsRequired.ToString();
        }

        starsRequiredObject.SetActive(showStars);
        starsObject.SetActive(!showStars);
        normalName.gameObject.SetActive(!banditNode.isLock());
    }

    private IEnumerator WaitOneFrameThenRefresh(BanditCampaignGUI banditCampaingGUI)
    {
        yield return 0;
        setPostition(banditCampaingGUI);
    }

    /// <summary>
    /// Places the node on a grid of 15 rows across the screen height. Because worldHeight equals
    /// nativeHeight, stepX equals stepY, so cells are square. With a 1080-pixel screen, stepY is 72
    /// and factor is 1, so node (3, 5) lands at world position (216, 360).
    /// </summary>
    private void setPostition(BanditCampaignGUI banditCampaingGUI)
    {
        this.transform.SetParent(banditCampaingGUI.BanditNodesContent);
        int i = banditNode.getX();
        int j = banditNode.getY();

        RectTransform _thisT = this.GetComponent<RectTransform>();

        this.flagImg.SetNativeSize();
        float worldHeight = 72;
        float nativeHeight = 72;
        int rows = 15;

        float stepY = (float)UnityEngine.Screen.height / rows;
        float factor = stepY / nativeHeight;
        float stepX = worldHeight * factor;

        Vector2 pos = new Vector2(i * stepX, j * stepY);

        this.transform.position = pos;

        // The scale is multiplied rather than assigned, so the result depends on the root's scale
        // before the call; originScale keeps this result for removeActionFrom.
        _thisT.localScale *= factor;

        originScale = _thisT.localScale;
    }

    public void refresh(BanditNode banditNode)
    {
        this.banditNode = banditNode;
        int stars = banditNode.getStars();

        // Images fill in order: with 2 stars and 3 images, images 0 and 1 show and image 2 hides.
        for(int i = 0; i < this.fullStars.Length; ++i)
        {
            this.fullStars[i].enabled = i < stars;
        }

        bool nodeIsLock = banditNode.isLock();

        if(nodeIsLock)
        {
            flagImg.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getPVESprite(banditNode.nodeModel().InactiveExportName);
            CSTransform.setScale(flagImg.transform, flagInititalScale - new Vector2(0.1f, 0.1f));
        }
        else
        {
            // An unlocked node with no stars shows the active sprite; once it has any star it
            // shows the destroyed sprite.
            flagImg.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getPVESprite(banditNode.getStars() == 0 ? banditNode.nodeModel().ActiveExportName : banditNode.nodeModel().DestroyedExportName);
            CSTransform.setScale(flagImg.transform, flagInititalScale);
        }

        this.setSelected(false);
    }

    /// <summary>
    /// Selecting enlarges the name by 10 percent and turns it white. Deselecting returns it to
    /// normal size with a pale yellow tint.
    /// </summary>
    public void setSelected(bool selected)
    {
        normalName.transform.transform.localScale = selected ? new Vector3(1.1f, 1.1f, 1.1f) : new Vector3(1, 1, 1);
        normalName.color = selected ? Color.white : new Color(1f, 0.98f, 0.8f);

        if (selected)
        {
            CSTransform.setScale(flagImg.transform, lockImgInitialScale + new Vector2(0.1f, 0.1f));
            
            var upDownSeq = ActionAnimLibrary.selectUpDownAction();
            var blackWhiteLoop = ActionAnimLibrary.selectLightDarkAction();
            var scaleUpDown = ActionAnimLibrary.selectScaleUpDownAction();

            this.addActionTo(flagImg, upDownSeq, scaleUpDown, blackWhiteLoop);
        }
        else
        {
            CSTransform.setScale(flagImg.transform, lockImgInitialScale);
            this.removeActionFrom(flagImg);
        }
    }
    
    /// <summary>
    /// Actions still running on the image or its transform are removed first, so a repeated
    /// selection does not stack a second set. The up-down and scale actions run on the transform,
    /// and the light-dark action runs on the image.
    /// </summary>
    protected void addActionTo(Image sp, CCAction upDownSeq, CCAction scaleUpDown, CCAction blackWhite)
    {
        if (CCActionManager.Instance.NumberOfRunningActionsInTarget(sp) > 0 
            || CCActionManager.Instance.NumberOfRunningActionsInTarget(sp.transform) > 0)
        {
            this.removeActionFrom(sp);
        }

        Transform tr = sp.transform;
        CCActionManager.Instance.AddAction(upDownSeq, tr, false);
        CCActionManager.Instance.AddAction(scaleUpDown, tr, false);
        CCActionManager.Instance.AddAction(blackWhite, sp, false);
    }

    /// <summary>
    /// Clears actions from both targets that addActionTo uses. It then resets the flag colour to
    /// white, the flag's local x and y scale to defaultScale, and the node root to originScale.
    /// </summary>
    protected void removeActionFrom(Image sp, float defaultScale = 1)
    {
        Transform tr = sp.transform;
        CCActionManager.Instance.RemoveAllActionsFromTarget(sp);
        CCActionManager.Instance.RemoveAllActionsFromTarget(tr);

        sp.color = Color.white;
        CSTransform.setLocalScaleXY(tr, defaultScale);
        this.GetComponent<RectTransform>().localScale = (Vector3)originScale;
    }

    public Vector2 getLocalPos()
    {
        return localPos;
    }

    public float boundingRad()
    {
        return .5f * buttonT.sizeDelta.x;
    }

    public int getNodeIdx()
    {
        return banditNode.getIndex();
    }
}
