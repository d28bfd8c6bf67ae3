/*
 * The bandit campaign map: one flag (BanditNodeGUI, named "CampaignNode00", "CampaignNode01" ...) per
 * node of the player's campaign graph, placed by its map cell under BanditNodesContent, with its
 * stars or the stars it still needs. Clicking a flag selects that node (the campaign's selection),
 * unless it is locked; the selected node is highlighted and shown in the selected panel
 * ("BanditNodeGUIPrefabSelectedPrefab": name, gold and food left to steal, stars) whose attack button
 * plays it (BanditsCampaign.playCampaign).
 */
using System.Collections.Generic;
using EvtaDor.BanditCampaign;
using TMPro;
using UnityEngine;

public class BanditCampaignGUI : MonoBehaviour
{
	private const string NODE_PREFAB_PATH = "gui/Dialogs/PreAttackDialog/BanditNodeGUIPrefab";
	private const string SELECTED_PREFAB_PATH = "gui/Dialogs/PreAttackDialog/BanditNodeGUIPrefabSelectedPrefab";

	public Transform BanditNodesContent;
	public GameObject SelectedPanel;

	private BanditsCampaign _banditsCampaign;
	private List<BanditNodeGUI> _nodes;

	private TextMeshProUGUI _selectedName;
	private TextMeshProUGUI _selectedGold;
	private TextMeshProUGUI _selectedFood;
	private TextMeshProUGUI _selectedStars;

	//---------------------------------------------------------------------
	public void init()
	{
		if (BanditNodesContent == null)
		{
			BanditNodesContent = transform;
		}
		if (SelectedPanel == null)
		{
			SelectedPanel = Instantiate(Resources.Load<GameObject>(SELECTED_PREFAB_PATH));
			SelectedPanel.transform.SetParent(transform, false);
		}
		SelectedPanel.name = "BanditNodeGUIPrefabSelectedPrefab";
		_selectedName = SelectedPanel.transform.Find("NameText").GetComponent<TextMeshProUGUI>();
		_selectedGold = SelectedPanel.transform.Find("Gold/Text").GetComponent<TextMeshProUGUI>();
		_selectedFood = SelectedPanel.transform.Find("Food/Text").GetComponent<TextMeshProUGUI>();
		_selectedStars = SelectedPanel.transform.Find("Stars/Text").GetComponent<TextMeshProUGUI>();
		UIButton attackButton = SelectedPanel.transform.Find("AttackButton").GetComponent<UIButton>();
		attackButton.onClick.RemoveAllListeners();
		attackButton.onClick.AddListener(clickInAttack);

		bindCampaign();
	}

	/// <summary>
	/// The player's campaign and one flag a node; the dialog may be made before the player is loaded, then this waits
	/// for the first refresh.
	/// </summary>
	private void bindCampaign()
	{
		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		if (_banditsCampaign != null || player == null)
		{
			return;
		}
		_banditsCampaign = player.getBanditCampaign();
		_nodes = new List<BanditNodeGUI>();

		GameObject prefab = Resources.Load<GameObject>(NODE_PREFAB_PATH);
		List<BanditNode> nodes = _banditsCampaign.getBanditGraph().getGraph().getNodes();
		for (int i = 0; i < nodes.Count; i++)
		{
			GameObject obj = Instantiate(prefab);
			obj.name = "CampaignNode" + i.ToString("00");
			BanditNodeGUI nodeGUI = obj.GetComponent<BanditNodeGUI>();
			nodeGUI.init(nodes[i], this);
			_nodes.Add(nodeGUI);
		}

		_banditsCampaign.getBanditGraphSelection().OnBanditNodeSelChanged += onSelectionChanged;
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Draws every flag again from its node and shows the selected node.
	/// </summary>
	public void refresh()
	{
		bindCampaign();
		List<BanditNode> nodes = _banditsCampaign.getBanditGraph().getGraph().getNodes();
		for (int i = 0; i < _nodes.Count && i < nodes.Count; i++)
		{
			_nodes[i].refresh(nodes[i]);
		}
		BanditGraphSelection selection = _banditsCampaign.getBanditGraphSelection();
		if (selection.isAnySelected())
		{
			onSelectionChanged(selection.getSelectedIdx(), true);
		}
	}

	//---------------------------------------------------------------------
	private void onSelectionChanged(int nodeSel, bool isSelected)
	{
		if (nodeSel < 0 || nodeSel >= _nodes.Count)
		{
			return;
		}
		_nodes[nodeSel].setSelected(isSelected);
		if (isSelected)
		{
			updateSelectedPanel(nodeSel);
		}
	}

	private void updateSelectedPanel(int nodeIdx)
	{
		BanditNode node = (BanditNode)_banditsCampaign.getBanditGraph().getNode(nodeIdx);
		SelectedPanel.SetActive(true);
		SelectedPanel.transform.position = _nodes[nodeIdx].transform.position;
		_selectedName.text = TextModel.findByNameAndReplaceLbs(node.getModel().NodeName);
		_selectedGold.text = node.getRemainingGold().ToString();
		_selectedFood.text = node.getRemainingFood().ToString();
		_selectedStars.text = node.getStars() + "/3";
	}

	//---------------------------------------------------------------------
	public void clickInNode(int nodeIdx)
	{
		BanditNode node = (BanditNode)_banditsCampaign.getBanditGraph().getNode(nodeIdx);
		if (node.isLock())
		{
			if (!node.meetsStarsRequired())
			{
				SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_PVE_STARS_REQUIRED, Color.red, "<count>", node.nodeModel().StarsRequired.ToString());
			}
			return;
		}
		Locator.getEffectSys().playEffect("GUIButtonEffect");
		_banditsCampaign.getBanditGraphSelection().setSelected(nodeIdx);
		updateSelectedPanel(nodeIdx);
	}

	//---------------------------------------------------------------------
	public void clickInAttack()
	{
		BanditGraphSelection selection = _banditsCampaign.getBanditGraphSelection();
		if (!selection.isAnySelected() || selection.getSelected().isLock())
		{
			return;
		}
		_banditsCampaign.playCampaign();
	}

	//---------------------------------------------------------------------
	void OnDestroy()
	{
		if (_banditsCampaign != null)
		{
			_banditsCampaign.getBanditGraphSelection().OnBanditNodeSelChanged -= onSelectionChanged;
		}
	}
}
