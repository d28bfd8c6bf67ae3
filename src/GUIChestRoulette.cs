/*
 * Spins a horizontal strip of chest items so that it lands on a chest chosen beforehand.
 * updateData shows the panel, picks a random stop point inside the chosen slot, fills in the
 * chance texts, copies a random window of the chest sequence table, spawns the strip and offsets
 * it. After a timed delay, one coroutine scrolls the strip along an animation curve and a second
 * slides it so the chosen slot is centred. After another delay, the dialog receives the chosen
 * item. hide fades out and deactivates the panel, and deactivation destroys the spawned items so
 * the next spin starts from an empty list.
 */
using Cocos2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GUIChestRoulette : MonoBehaviour
{
    private GUIChestDialog _dialog;
    private CanvasGroup _canvasGroup;

    private bool _rouletteFinised;
    private UIList _list;
    private RectTransform _listTransform;
    
    [Header("times")]
    public float _delayStartRoulette;
    public float _rouletteTime;        
    public float _delayFinishRoulette;
    public float _timeFadeOutWhenFinishRoulette;

    [Header("Properties")]
    public AnimationCurve _rouletteCurve;
    /// <summary>
    /// One-based slot number: slot 27 is child index 26, and generateRouletteElements fills that
    /// child with the opened chest.
    /// </summary>
    public int _choosenPos = 27;
    /// <summary>
    /// Number of element widths the strip is shifted left before it starts moving.
    /// </summary>
    private int _elementsBefore = 6;
    private int _numElements = 35;

    [Header("Center When Finish")]
    public float _delayGoToCenter;
    public float _timeToGoCenter;

    [Header("DEBUG stop in range")]
    private float _initialOffset;

    /// <summary>
    /// Stop point in element units: _choosenPos plus a random fraction, so the landing spot varies
    /// inside the slot before goToCenter corrects it.
    /// </summary>
    private float _choosen;
    private float _elementSize;
    private int indexStart;
    private int indexEnd;

    private ChestProbabilityModel[] _listChestToShow;
    TextMeshProUGUI _smallChestText;
    TextMeshProUGUI _medChestText;
    TextMeshProUGUI _largeChestText;
    TextMeshProUGUI _fantasyChestText;

    private int _effectID;

    public void init(GUIChestDialog dialog)
    {
        _dialog = dialog;

        _canvasGroup = this.GetComponent<CanvasGroup>();
        _list = transform.Find("Scroll/ScrollCenter/List").GetComponent<UIList>();
        _listTransform = _list.GetComponent<RectTransform>();

        this.gameObject.SetActive(false);

        _smallChestText = transform.Find("Chances/Chests/Chest01/Text").GetComponent<TextMeshProUGUI>();
        _medChestText = transform.Find("Chances/Chests/Chest02/Text").GetComponent<TextMeshProUGUI>();
        _largeChestText = transform.Find("Chances/Chests/Chest03/Text").GetComponent<TextMeshProUGUI>();
        _fantasyChestText = transform.Find("Chances/Chests/Chest04/Text").GetComponent<TextMeshProUGUI>();
    }

    public void updateData(ChestProperties openendChest)
    {
        _canvasGroup.alpha = 1;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // For example, 27 + 0.4 gives 27.4.
        _choosen = _choosenPos + Random.value;

        updateSequenceProbabilitiesTexts(openendChest);

        getSequence(openendChest);
        
        generateRouletteElements(openendChest);
        startRoulette();
    }

    private void updateSequenceProbabilitiesTexts(ChestProperties openendChest)
    {
        bool isDaily = openendChest.chestQuality == ChestSequenceQuality.dailyChest;

        Dictionary<string, int> counters = new Dictionary<string, int>();
        counters.Add(EChestSizeType.Small.ToString(), 0);
        counters.Add(EChestSizeType.Med.ToString(), 0);
        counters.Add(EChestSizeType.Large.ToString(), 0);
        counters.Add(EChestSizeType.Fantasy.ToString(), 0);

        var models = ChestSequenceModel.getAllExcelRows();
        int TOTAL = models.Length;

        // Counts are gathered only for daily chests; for any other quality all four counters stay
        // at 0.
        for (int i = models.Length - 1; i >= 0; i--)
        {
            if (isDaily)
            {
                // DailyChest must be one of the four size names, because the dictionary indexer
                // throws KeyNotFoundException for any other key.
                counters[models[i].DailyChest]++;
            }
        }
        // Each value is that chest type's share of all sequence rows. For example, 7 Small in 40
        // rows gives 17.5, shown as "17.5%", and the "00.0" format turns 2 in 40 into "05.0%".
        _smallChestText.text = (counters[EChestSizeType.Small.ToString()] * 100 / (float)TOTAL).ToString("00.0") + "%";
        _medChestText.text = (counters[EChestSizeType.Med.ToString()] * 100 / (float)TOTAL).ToString("00.0") + "%";
        _largeChestText.text = (counters[EChestSizeType.Large.ToString()] * 100 / (float)TOTAL).ToString("00.0") + "%";
        _fantasyChestText.text = (counters[EChestSizeType.Fantasy.ToString()] * 100 / (float)TOTAL).ToString("00.0") + "%";
    }

    private void getSequence(ChestProperties openendChest)
    {
        string nameLeague = DataPersistent.Instance.getMainPlayer().getLeagues().getCurrent().Name;

        Dictionary<string, ChestProbabilityModel> chestsSequence = new Dictionary<string, ChestProbabilityModel>();
        var model = ChestProbabilityModel.getAllExcelRows();
        for (int i = 0; i < model.Length; i++)
        {
            if (model[i].League == nameLeague)
            {
                // Rows are keyed by chest type, so a later row for the same type replaces an
                // earlier one.
                chestsSequence[model[i].ChestType] = model[i];
            }
        }

        bool isDaily = openendChest.chestQuality == ChestSequenceQuality.dailyChest;

        var modelSequence = ChestSequenceModel.getAllExcelRows();

        // randomStart is chosen so that a window of _numElements rows fits in the table. With 100
        // rows it ranges from 0 to 65, so i + randomStart stays within 0 to 99.
        int randomStart = Mathf.FloorToInt(Random.value * (modelSequence.Length - _numElements));

        _listChestToShow = new ChestProbabilityModel[_numElements];

        for (int i = 0; i < _numElements; i++)
        {
            if (isDaily)
            {
                // Turns the chest-type string in each sequence row into this league's probability
                // model for that type.
                _listChestToShow[i] = chestsSequence[modelSequence[i + randomStart].DailyChest];
            }
        }
    }

    private void generateRouletteElements(ChestProperties modelChoosen)
    {
        GUIChestItem newitem;

        Vector3 vectorOne = Vector3.one;
        
        for (int i = 0; i < _numElements; i++)
        {
            newitem = GameObject.Instantiate(_dialog.getPrefab()) ;
            newitem.transform.SetParent(_list.transform);
            newitem.transform.localScale = vectorOne;
            
            newitem.init();
            // Children are named "1" to "35" to match the one-based slot numbers.
            newitem.name = (1 + i).ToString();

            // The chosen slot shows the chest that was actually opened, with its properties; every
            // other slot shows filler taken from the sequence window.
            if (i == _choosenPos - 1)
            {
                newitem.updateData(modelChoosen.model, modelChoosen);
            }
            else
            {
                newitem.updateData(_listChestToShow[i]);
            }
        }

        _list.Reposition();
        _list.resize(0, 0);
    }

    private void startRoulette()
    {
        // Element width is read from the prefab's LayoutElement minWidth; all the position math
        // treats every item as exactly this width.
        _elementSize = _dialog.getPrefab().GetComponentInChildren<LayoutElement>().minWidth;
        _initialOffset = _elementSize * _elementsBefore;
        
        // The strip starts shifted left by _elementsBefore widths; with a width of 100, x is -600.
        _listTransform.anchoredPosition = Vector2.right * -_initialOffset;

        GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayStartRoulette, startRouletteDelayed, _delayStartRoulette);
    }

    private void startRouletteDelayed()
    {
        _effectID = Locator.getEffectSys().playEffect("Chest Roulette");
        StartCoroutine(startRouletteMovementCo());
    }

    IEnumerator startRouletteMovementCo()
    {
        // Distance the curve covers. With width 100 and _choosen 27.4, this is 2740 - 600 - 100 =
        // 2040, so the last frame sets x to -(2040 + 600) = -2640, which is -(_choosen - 1)
        // widths, provided the curve reaches 1 at its end.
        float choosenTotalSize = _elementSize * _choosen - _initialOffset - _elementSize;
        float currentTime = 0;

        Vector2 rightVector = -Vector2.right;
        while (currentTime < _rouletteTime)
        {
            currentTime += Time.deltaTime;

            // The factor is clamped so the final frame evaluates the curve at exactly 1, even when
            // deltaTime overshoots _rouletteTime.
            float factor = Mathf.Clamp(currentTime / _rouletteTime, 0, 1);
            float newPos = choosenTotalSize * _rouletteCurve.Evaluate(factor);

            _listTransform.anchoredPosition = rightVector * (newPos + _initialOffset);

            yield return 0;
        }

        StartCoroutine(goToCenter());
    }

    IEnumerator goToCenter()
    {
        float currentTime = 0;
        // Shift that centres the landing slot: width × (fraction - 0.5). For 27.4 this is -10,
        // taking x from -2640 to -2650, which is -26.5 widths and the middle of slot 27.
        float distance = _elementSize * (_choosen - Mathf.FloorToInt(_choosen) - 0.5f);
        Vector2 rightVector = Vector2.right;
        Vector2 initialPos = _listTransform.anchoredPosition;
        while (currentTime < _timeToGoCenter)
        {
            currentTime += Time.deltaTime;
            Vector2 newPos = rightVector * distance * currentTime / _timeToGoCenter;
            _listTransform.anchoredPosition = initialPos + newPos;
            yield return 0;
        }
        
        finishRoulette();
    }


    private void finishRoulette()
    {
        // Stops the looping spin effect started in startRouletteDelayed before playing the finish
        // effect.
        Locator.getEffectSys().removeEffect(_effectID);
        Locator.getEffectSys().playEffect("Chest Roulette Finished");

        GlobalTimePlanner.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delayFinishRoulette, finishRouletteDelayed, _delayFinishRoulette);
    }

    private void finishRouletteDelayed()
    {
        // Floor(_choosen) - 1 is the child index of the slot holding the opened chest; for 27.4
        // that is index 26.
        _dialog.showOpenChestScreen(_listTransform.GetChild(Mathf.FloorToInt(_choosen) - 1).GetComponent<GUIChestItem>());
    }

    public void hide()
    {
        // The fade runs first and the deactivation after it; deactivation triggers OnDisable,
        // which clears the strip.
        CCFiniteTimeAction nextaction = new CCActionFadeOutCanvasGroup(_timeFadeOutWhenFinishRoulette);
        CCFiniteTimeAction invoke = new CCCallFunc(disable);
        CCSequence sequence = new CCSequence(nextaction, invoke);
        CCActionManager.Instance.AddAction(sequence, _canvasGroup);
    }

    private void disable()
    {
        this.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        // Destroying every spawned item means the next updateData builds a fresh 35-item strip
        // instead of adding to the old one.
        foreach (Transform child in _list.transform)
        {
            Destroy(child.gameObject);
        }
    }
}
