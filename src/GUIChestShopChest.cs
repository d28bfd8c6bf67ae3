/*
 * Shows one chest in the chest shop, priced in gems or magic dust, and forwards its click to the
 * shop. init caches the widgets, and updataData stores the model and payment kind and fills in the
 * image, name, price and currency icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIChestShopChest : MonoBehaviour {

    Image _chestImage;
    TextMeshProUGUI _nameChestText;
    TextMeshProUGUI _chestPriceText;
    Image _chestPriceSymbol;

    GUIChestShop _guiChestShop;
    ChestProbabilityModel _model;
    EChestGetBy _chestGetBy;

    public void init(GUIChestShop guiChestShop)
    {
        _guiChestShop = guiChestShop;
        _chestImage = gameObject.transform.Find("Image").GetComponent<Image>();
        _nameChestText = gameObject.transform.Find("ChestName").GetComponent<TextMeshProUGUI>();
        _chestPriceText = gameObject.transform.Find("Button/Text").GetComponent<TextMeshProUGUI>();
        _chestPriceSymbol = gameObject.transform.Find("Button/Symbol").GetComponent<Image>();

    }


    public void updataData(ChestProbabilityModel model, string paymentChest)
    {
        _model = model;
        // Only the exact string "GemCost" selects gems; any other value, null included, means
        // magic dust. The same choice picks the price and the currency icon below.
        _chestGetBy = paymentChest == "GemCost" ? EChestGetBy.BoughtGems : EChestGetBy.MagicDust;
        _chestImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.ExportName);
        _nameChestText.text = ChestProbabilityModel.getChestName(model);
        _chestPriceText.text = (_chestGetBy == EChestGetBy.BoughtGems ? model.GemCost : model.MagicDustCost).ToString();
        TID tid = _chestGetBy == EChestGetBy.BoughtGems ? TID.TID_GEMS : TID.TID_MAGIC_DUST;
        // The currency icon comes from the resource model looked up at level 1.
        string resourceIconExportName = ResourceModel.getByTID(tid, 1).ResourceIconExportName;
        _chestPriceSymbol.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(resourceIconExportName);
    }

    public void click()
    {
        _guiChestShop.clickInChest(this);
    }

    public EChestGetBy getChestGetBy()
    {
        return _chestGetBy;
    }

    public ChestProbabilityModel getModel()
    {
        return _model;
    }
}
