/*
 * Shows a repair dialog for a damaged building. init caches child UI elements by hierarchy path,
 * updateData fills them from the entity's BuildingModel, and clickInRepair passes the entity to
 * BuildingManager and closes. updateData relies on the fields that only init assigns.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUIRepairDialog : GUIDialogContent
{
    private Image _destroyedTH;
    private Image _fullTH;
    private TextMeshProUGUI _timeText;
    private TextMeshProUGUI _price;
    private Image _resourceImage;

    protected override void init()
    {
        base.init();
        // These paths must match the prefab hierarchy, because Find returns null for a missing
        // child and GetComponent on it throws.
        _destroyedTH = this.transform.Find("Top/DestroyTHImage").GetComponent<Image>();
        _fullTH = this.transform.Find("Top/FullTHImage").GetComponent<Image>();
        _timeText = this.transform.Find("Bot/TimerText").GetComponent<TextMeshProUGUI>();
        _price = this.transform.Find("Bot/Button/Data/Text").GetComponent<TextMeshProUGUI>();
        _resourceImage = this.transform.Find("Bot/Button/Data/Resource").GetComponent<Image>();
    }

    protected override void updateData()
    {
        // The as cast yields null for a non-building model, which would make the next line throw.
        var model = _entity.getCommonModel() as BuildingModel;
        _destroyedTH.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getBuildingSprite(model.HalfDestroyedImg);
        _fullTH.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getBuildingSprite(model.ExportName);
        _timeText.text = TimeUtils.getTimeString(model.getRepairTotalTime(), false, 2);
        var cost = model.RepairCost;
        // The resource type is taken from the building's first-level model, not its current level.
        EResource resourceType = model.getBMFirstLevel().getResourceCost();
        // The cost is still shown when Requirements reports too little of the resource, only
        // tinted red.
        if (Requirements.Instance.haveEnoughResource(resourceType, cost))
        {
            _price.color = Color.white;
        }
        else
        {
            _price.color = Color.red;
        }
        _price.text = cost.ToString();
        _resourceImage.sprite = ResourceModel.getResourceIcon(resourceType);
    }

    public void clickInRepair()
    {
        BuildingManager.Instance.checkRepairEntity(_entity);
        // The dialog hides whatever checkRepairEntity decides.
        this.hide();
    }
}
