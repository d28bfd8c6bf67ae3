/*
 * Runs the clan search tab. On opening it shows a loading state, waits a short delay, then asks
 * the server for clans suggested for the player's crowns. The search button sends the typed text
 * as a search instead. Both replies go to onAnswerSuggestedClans, which parses up to 100 clans,
 * drops the player's own clan, fills a fixed pool of GUIClanInfoElement cards taken from the
 * scroll content, and sets the bottom text to a recommended, found or failed message. The create
 * button is gray when the player already has a clan, and pressing it then shows a message instead
 * of opening creation.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Prot2D;
using Prot2D.Game;
using SimpleJSON;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class GUISearchClanTab : MonoBehaviour
{
    /// <summary>
    /// Upper limit on clan entries read from one reply, counting the player's own clan if it
    /// appears.
    /// </summary>
    private const int RECOMMENDED_CLANS_CAPACITY = 100;

    private GUIClanDialog _clanDialog;

    private TMP_InputField _searchClanInput;
    private Image _searchButton;
    private Image _createClanButton;
    private TextMeshProUGUI _botText;
    /// <summary>
    /// Card pool built from the children already under the scroll content; its size is fixed at
    /// init.
    /// </summary>
    private List<GUIClanInfoElement> _allClanInfoElements;

    private UIInfiniteScroll _scroll;

    private GameObject _botData;

    private List<ClanInfo> _clanList;

    private Countries _countries;


    /// <summary>
    /// True only while the input holds text; gates clickInSearch.
    /// </summary>
    private bool _canSearch;
    private bool _openingCreateClan;
    private bool _hasClan;
    /// <summary>
    /// Picks the found text over the recommended text when a reply has clans.
    /// </summary>
    private bool _searching;

    private float _delay = 0.2f;

    public void init(GUIClanDialog clanDialog)
    {
        _clanDialog = clanDialog;

        _searchClanInput = transform.Find("Top/Data/FindClan/FindClanInput").GetComponent<TMP_InputField>();        //inputField
        _searchButton = transform.Find("Top/Data/FindClan/SearchButton").GetComponent<Image>();                     //img Button

        _createClanButton = transform.Find("Top/Data/CreateClan/CreateClanButton").GetComponent<Image>();          //img Button

        _botText = transform.Find("Bot/RecommendedText").GetComponent<TextMeshProUGUI>();

        _scroll = transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();

        _botData = transform.Find("Bot").gameObject;

        _countries = new Countries();

        initClanInfoElements();
    }

    public void initClanInfoElements()
    {
        _allClanInfoElements = new List<GUIClanInfoElement>();
        // Every child of the content needs a GUIClanInfoElement, since its init is called without
        // a check.
        foreach (Transform clanInfo in _scroll.content.transform)
        {
            GUIClanInfoElement temp = clanInfo.GetComponent<GUIClanInfoElement>();
            temp.init();
            _allClanInfoElements.Add(temp);
        }
    }

    public void updateData()
    {
        _openingCreateClan = false;

        // Clearing the input and calling onWriteSomething grays the search button and blocks
        // searching.
        _searchClanInput.text = String.Empty;
        onWriteSomething(String.Empty);
        _clanDialog.showLoading(true);
        _botData.SetActive(false);


        ClanSys clan = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys();
        if (clan.hasClan() == false)
        {
            _hasClan = false;
            _createClanButton.color = Color.white;
        }
        else
        {
            _hasClan = true;
            _createClanButton.color = Color.gray;
        }

        // The suggestion request goes out after _delay (0.2 seconds), through finishFadeIn.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay, new InvokeTimeFinish(finishFadeIn), _delay);

        _canSearch = false;
    }

    private void finishFadeIn()
    {
        searchSuggestClan();
    }

    private void searchSuggestClan()
    {
        _searching = false;

        int crow = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();

        // The player's crown count is sent as the request argument.
        Client.sendCmd(CMD.RequestSuggestedClanList, onAnswerSuggestedClans, crow.ToString());
    }

    private void searchClan()
    {
        _searching = true;

        _clanDialog.showLoading(true);
        _botData.SetActive(false);

        // With empty input no request is sent; clickInSearch only gets here when onWriteSomething
        // has seen text.
        if (!String.IsNullOrEmpty(_searchClanInput.text))
        {
            Client.sendCmd(CMD.SearchForAlliance, onAnswerSuggestedClans, _searchClanInput.text);
        }
    }

    private void onAnswerSuggestedClans(ClientAction clientAction)
    {
        if (clientAction.success())
        {
            _clanDialog.showLoading(false);
            _botData.SetActive(true);
            JSONNode jsonNode = JSONNode.Parse(clientAction.Response.Result);

            _clanList = new List<ClanInfo>();

            ClanInfo clanInfo;

            // The player's clan id, used to leave their own clan out of the list.
            string myClanId = (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan()) ?
                Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id : String.Empty;

            int count = 0;
            foreach (JSONNode clan in jsonNode["c"].AsArray)
            {
                // The counter rises before the skip below, so a reply of 101 clans whose first 100
                // include the player's clan keeps 99.
                if (count++ >= RECOMMENDED_CLANS_CAPACITY) break;

                clanInfo = new ClanInfo(clan);

                // ignore my clan
                if (clanInfo.id == myClanId) continue;

                _clanList.Add(clanInfo);
            }

            updateClanListInfo();

            // A reply with no clans other than the player's shows the failed text in red.
            if (_clanList.Count > 0)
            {
                if (_searching)
                    _botText.text = TextModel.findByNameAndReplaceLbs(TID.TID_SUCCESSFUL_CLAN_SEARCH);
                else
                    _botText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_RECOMMENDED_CLANS);

                _botText.color = Color.white;
            }
            else
            {
                _botText.text = TextModel.findByNameAndReplaceLbs(TID.TID_FAILED_CLAN_SEARCH);
                _botText.color = Color.red;
            }
        }
        else
        {
            // A failed request empties the list and shows the same failed text.
            _clanDialog.showLoading(false);
            _botData.SetActive(true);
            _clanList = new List<ClanInfo>();
            updateClanListInfo();
            _botText.text = TextModel.findByNameAndReplaceLbs(TID.TID_FAILED_CLAN_SEARCH);
            _botText.color = Color.red;
        }
    }

    private void updateClanListInfo()
    {
        // Cards beyond the list are hidden, and SetActive is called only when the state differs.
        for (int i = 0; i < _allClanInfoElements.Count; i++)
        {
            if (i < _clanList.Count)
            {
                if (_allClanInfoElements[i].gameObject.activeSelf == false) _allClanInfoElements[i].gameObject.SetActive(true);
                updateClanInfo(_allClanInfoElements[i].gameObject, i);
            }
            else if (_allClanInfoElements[i].gameObject.activeSelf == true)
            {
                _allClanInfoElements[i].gameObject.SetActive(false);
            }
        }

        int numElements = (_clanList.Count - 1);
        // The scroll gets the full clan count, which can exceed the card pool, and moves back to
        // the top.
        _scroll.SetNumElements(numElements + 1);
        _scroll.moveTop();
    }

    public void updateClanInfo(GameObject clanInfo, int posData)
    {
        // Positions past the current list are ignored.
        if (_clanList.Count > posData)
        {
            // update card content
            clanInfo.GetComponent<GUIClanInfoElement>().updateData(this, _clanList[posData]);
        }
    }


    public void hide()
    {
        // Only the loading indicator is hidden here.
        _clanDialog.showLoading(false);

    }

    public void onDisable()
    {
        _scroll.verticalNormalizedPosition = 1;
    }

    public void onWriteSomething(String input)
    {
        // Empty or null input grays the search button and blocks clickInSearch.
        if (String.IsNullOrEmpty(input))
        {
            _searchButton.color = Color.gray;
            _canSearch = false;
        }
        else
        {
            _searchButton.color = Color.white;
            _canSearch = true;
        }
    }

    public void clickInBack()
    {
        hide();
    }

    public void clickInClanInfoElements(GUIClanInfoElement clanInfo)
    {
        _clanDialog.clickInClan(clanInfo.getClanInfo().id);
    }

    public void clickInSearch()
    {
        if (!_canSearch) return;
        searchClan();
    }

    public void clickInCreateClan()
    {
        // With a clan already, the TID_TEXT_LEAVE_CLAN_FIRST message is shown in red instead of
        // opening creation.
        if (!_hasClan)
        {
            _openingCreateClan = true;
            _clanDialog.clickInCreateClan();
        }
        else
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_LEAVE_CLAN_FIRST, Color.red);
        }
    }

    public void setOpeninngCreateClan(bool value)
    {
        _openingCreateClan = value;
    }

    public Countries getCountries()
    {
        return _countries;
    }
}
