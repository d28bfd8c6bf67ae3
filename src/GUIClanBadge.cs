/*
 * Fills a clan badge with the clan's tag and name, its honor badge, and its flag's banner colour
 * and icon. The badge can be built from UI Images and TextMeshProUGUI, or from SpriteRenderers and
 * world TextMeshPro, depending on _isGUI. setUp builds the text once and hands it to the branch
 * that matches. When there is no clan, the icon and its parent object are hidden. The getters
 * expose the world-space renderers and the tag text to other code.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;

public class GUIClanBadge : MonoBehaviour 
{
    /// <summary>
    /// When true, the combined text puts the name before the tag instead of the tag before the
    /// name.
    /// </summary>
    public bool _reverseNameAndTag = false;
    [Header("GUI")]
	public TextMeshProUGUI _clanNameText;
    public TextMeshProUGUI _clanTagText;
	public GameObject _clanIcon;
	public Image _clanHonorImage;
	public Image _clanBannerImage;
	public Image _clanIconImage;
    [Header("World")]
    public TextMeshPro _clanNameMeshText;
    public TextMeshPro _clanTagMeshText;
    public SpriteRenderer _clanHonorSpriteRenderer;
    public SpriteRenderer _clanBannerSpriteRenderer;
    public SpriteRenderer _clanIconSpriteRenderer;

    /// <summary>
    /// When true, both the name field and the tag field get the full combined text; when false,
    /// each field gets only its own part.
    /// </summary>
    public bool _nameAndTagInName = true;
    /// <summary>
    /// Picks which set of fields is filled: the UI fields under the "GUI" header when true, the
    /// world fields under "World" when false.
    /// </summary>
    public bool _isGUI = true;

	public void setUp(ClanInfo clanInfo) {
		// If no icon was assigned, it is looked up under "ClanIcon"; that object's parent is what
		// gets shown or hidden.
		if (_clanIcon == null) {
			_clanIcon = transform.Find("ClanIcon").gameObject;
		}

		// A null clan, or one with an empty id, counts as having no clan, and the whole badge
		// group is hidden.
		if (clanInfo == null || string.IsNullOrEmpty(clanInfo.id)) {
			_clanIcon.transform.parent.gameObject.SetActive(false);
			_clanIcon.SetActive(false);
		} else {
			_clanIcon.transform.parent.gameObject.SetActive(true);
			_clanIcon.SetActive(true);

            string tagTogetherText = string.Empty;
            string nameText = string.Empty;
            string togetherText = string.Empty;

            tagTogetherText += "<color=#B77AC9FF>";
            // The tag is placed into the localized TID_TAG_TEXT template by replacing its
            // "<current>" placeholder. The result is wrapped in a rich-text color tag so it
            // renders in a different colour from the name.
            tagTogetherText += TextModel.findByNameAndReplaceLbs(TID.TID_TAG_TEXT, new KeyValuePair<string, string>("<current>", clanInfo.tag));
            tagTogetherText += "</color>";

            nameText += clanInfo.name;

            // With tag text T and name N, the default order gives "T N" and the reversed order
            // gives "N T".
            if (!_reverseNameAndTag) {
                togetherText = tagTogetherText + " " + nameText;
            } else {
                togetherText = nameText + " " + tagTogetherText;
            }

            if (_isGUI) {
                setUpWithGUI(clanInfo, nameText, tagTogetherText, togetherText);
            } else {
                setUpWithSpriteRenderer(clanInfo, nameText, tagTogetherText, togetherText);
            }
		}
	}

    private void setUpWithGUI(ClanInfo clanInfo, string nameText, string tagText, string togetherText) {
        if (_nameAndTagInName) {
            // Each text field is optional and skipped when null. The image fields below have no
            // null checks and must be assigned on the GUI path.
            if (_clanNameText != null) {
                _clanNameText.text = togetherText;
            }

            if (_clanTagText != null) {
                _clanTagText.text = togetherText;
            }
        } else {
            if (_clanNameText != null) {
                _clanNameText.text = nameText;
            }

            if (_clanTagText != null) {
                _clanTagText.text = tagText;
            }
        }


        // If no honor model exists for the clan's honor value, the honor image is hidden.
        // Otherwise it shows that level's badge sprite.
        ClanHonorModel honorModel = ClanHonorModel.getHonorModel(clanInfo.honor);
        if (honorModel != null) {
            _clanHonorImage.gameObject.SetActive(true);
            _clanHonorImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(honorModel.LevelBadgeExportName);
            // Each image is set to its sprite's native size and then doubled; a 40x40 sprite ends
            // up 80x80.
            _clanHonorImage.SetNativeSize();
            _clanHonorImage.rectTransform.sizeDelta *= 2;
            // Each honor level sets its own vertical offset, and any earlier local position is
            // replaced.
            _clanHonorImage.transform.localPosition = Vector3.up * honorModel.OffsetY;
        } else {
            _clanHonorImage.gameObject.SetActive(false);
        }

        _clanBannerImage.color = ClanFlagModel.getColor(clanInfo.iconBannerColor);
        _clanBannerImage.SetNativeSize();
        _clanBannerImage.rectTransform.sizeDelta *= 2;

        _clanIconImage.sprite = ClanFlagModel.getIconUI(clanInfo.iconSymbol);
        _clanIconImage.color = ClanFlagModel.getColor(clanInfo.iconSymbolColor);
        _clanIconImage.SetNativeSize();
        _clanIconImage.rectTransform.sizeDelta *= 2;
    }

    /// <summary>
    /// Same text and honor rules as the GUI path, but it uses big-map sprites and sets no sizes.
    /// The banner keeps its current sprite and only its colour changes.
    /// </summary>
    private void setUpWithSpriteRenderer(ClanInfo clanInfo, string nameText, string tagText, string togetherText) {
        if (_nameAndTagInName) {
            if (_clanNameMeshText != null) {
                _clanNameMeshText.text = togetherText;
            }

            if (_clanTagMeshText != null) {
                _clanTagMeshText.text = togetherText;
            }
        } else {
            if (_clanNameMeshText != null) {
                _clanNameMeshText.text = nameText;
            }

            if (_clanTagMeshText != null) {
                _clanTagMeshText.text = tagText;
            }
        }


        ClanHonorModel honorModel = ClanHonorModel.getHonorModel(clanInfo.honor);
        if (honorModel != null) {
            _clanHonorSpriteRenderer.gameObject.SetActive(true);
            _clanHonorSpriteRenderer.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getBigMapSprite(honorModel.LevelBadgeExportName);
            // The offset is scaled by the honor renderer's world y-scale divided by the icon
            // parent's local y-scale. An OffsetY of 10, with a world scale of 0.5 and a parent
            // scale of 2, gives 2.5. This needs the icon renderer to have a parent.
            _clanHonorSpriteRenderer.transform.localPosition = Vector3.up * honorModel.OffsetY * _clanHonorSpriteRenderer.transform.lossyScale.y / _clanIconSpriteRenderer.transform.parent.localScale.y;
        } else {
            _clanHonorSpriteRenderer.gameObject.SetActive(false);
        }

        _clanBannerSpriteRenderer.color = ClanFlagModel.getColor(clanInfo.iconBannerColor);

        // The icon sprite is found through the flag entry for the clan's symbol. In the GUI path
        // it comes from getIconUI instead.
        _clanIconSpriteRenderer.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getBigMapSprite(ClanFlagModel.getByIcon(clanInfo.iconSymbol).ExportName);
        _clanIconSpriteRenderer.color = ClanFlagModel.getColor(clanInfo.iconSymbolColor);
    }

    public SpriteRenderer getClanHonorSpriteRenderer() {
        return _clanHonorSpriteRenderer;
    }

    public SpriteRenderer getClanBannerSpriteRenderer() {
        return _clanBannerSpriteRenderer;
    }

    public SpriteRenderer getClanIconSpriteRenderer() {

        return _clanIconSpriteRenderer;
    }

    public TextMeshPro getClanTagMeshText() {
        return _clanTagMeshText;
    }
}
