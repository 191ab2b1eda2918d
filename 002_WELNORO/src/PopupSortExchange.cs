/*
 * Filter popup that builds the visible exchange list from SaveData.Data.ExchangeItemList. The
 * filter buttons set _curFilter, with the chosen button tweened larger and opaque and the others
 * smaller and faded. sortItem runs checkItem on every saved entry and hands the matching list and
 * the filter to callBackSortBack. initFilter must run first, since it creates _itemList and resets
 * the filter to ALL.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupSortExchange : MonoBehaviour
{
    public delegate void callbackSort(List<ExchangeItemInfo> list, FILTER_EXCHANGE filter);
    [HideInInspector]
    public callbackSort callBackSortBack;

    [SerializeField]
    private ButtonsObject _exchangeButtons;
    [SerializeField]
    private List<GameObject> _exchangeList;

    private GameObject _curObject;
    /// <summary>
    /// The same instance is cleared and refilled on each sortItem, so a caller that keeps it sees
    /// it change.
    /// </summary>
    private List<ExchangeItemInfo> _itemList;
    private FILTER_EXCHANGE _curFilter;

	const int _iconDiver			= 4;		// SimpleItemForMenu CategoryType
    const string StrFilterAll	= "1";
    const string StrFilterOn	= "ON";
    const string StrFilterOff	= "off";

    void Awake()
    {
        // Hooked in Awake so the buttons work before initFilter runs.
        _exchangeButtons.callBack = onFilterExchange;
    }

    public void initFilter()
    {
        _itemList = new List<ExchangeItemInfo>();

        setFilterAll();

        sortItem();
    }

    private void setFilterAll()
    {
        _curFilter = FILTER_EXCHANGE.ALL;

        // Button 0 is the ALL button; every other button is faded.
        _curObject = _exchangeList[0];
        toggleAnimationFilter(_exchangeList[0], true);

        for (int i = 1; i < _exchangeList.Count; i++) {
            toggleAnimationFilter(_exchangeList[i], false);
        }
    }

    private void setFilter(int index)
    {
        // Button index 0 is ALL, so filter enum values match list indices.
        _curFilter = (FILTER_EXCHANGE)index;

        // onFilterExchange fades the previous selection before this call, so this step only
        // highlights the new one.
        toggleAnimationFilter(_exchangeList[index], true);
        _curObject = _exchangeList[index];
    }

    private void onFilterExchange(int idx, int param)
    {
        // ALL resets all buttons; another index fades the previous choice and plays a sound only
        // when there was one.
        if (idx == (int)FILTER_EXCHANGE.ALL) {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SoundManager.SE_Result.COMMON_OK);
            setFilterAll();
        } else {
            if (null != _curObject) {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SoundManager.SE_Result.COMMON_OK);
                toggleAnimationFilter(_curObject, false);
            }
            // Button idx maps to _exchangeList[idx], and the filter value is idx.
            setFilter(idx);
        }
    }

    public void OnConfirm()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SoundManager.SE_Result.COMMON_OK);
        sortItem();

		MenuUtil.SetBool(gameObject, null, "switch", false);
    }

    public void ClosePopup()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SoundManager.SE_Result.CANCEL);
		MenuUtil.SetBool(gameObject, null, "switch", false);
    }

    public void sortItem()
    {
        // The list is rebuilt in full on every call, so a changed remain or filter shows up right
        // away.
        _itemList.Clear();

        for(int i = 0;i < SaveData.Data.ExchangeItemList.Count; i++ ){
            if(checkItem(SaveData.Data.ExchangeItemList[i])) {
                _itemList.Add(SaveData.Data.ExchangeItemList[i]);
            }
        }

        if (callBackSortBack != null) {
            callBackSortBack(_itemList, _curFilter);
        }
    }

    private bool checkItem(ExchangeItemInfo info)
    {
        // Limited items with nothing left are dropped under every filter.
        if(0 < info.maximum && 0 == info.remain)		// maximum = 0: 無制限
        {
            return false;
        }

        if (_curFilter == FILTER_EXCHANGE.ALL)
        {
            return true;
        } else if (_curFilter == FILTER_EXCHANGE.LIKE) {
            // LIKE keeps items that are on sale or have a positive remain.
            return (0 < info.bSale || 0 < info.remain) ? true : false;
        }

        // Only diver items can match the remaining filters; all others are rejected. For divers,
        // an unlisted filter value keeps the item.
        if (_iconDiver == info.itemType) {
            DiversData.DiverData divers = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.diverID];
            switch (_curFilter) {
                case FILTER_EXCHANGE.RAINFORCE:
                    // Category ids are offset by one from FILTER_DIVER values.
                    return (divers.category_id + 1) == (int)FILTER_DIVER.NORMAL ? true : false;
                case FILTER_EXCHANGE.EVOLVE:
                    return (divers.category_id + 1) == (int)FILTER_DIVER.EVOLVE ? true : false;
                case FILTER_EXCHANGE.SKILL:
                    return (divers.category_id + 1) == (int)FILTER_DIVER.SKILL ? true : false;
                case FILTER_EXCHANGE.PARAM:
                    return (divers.category_id + 1) == (int)FILTER_DIVER.OVERDIVE_LIMIT ? true : false;
                default:
                    return true;
            }
        }
        return false;
    }

	private void toggleAnimationFilter(GameObject g, bool on )
	{
		if( null != g ){
			if(on){
				// The selected button fades to full alpha at 1.1x scale over 0.15 seconds;
				// deselected ones go to half alpha at 0.9x.
				TweenAlpha.Begin( g, 0.15f, 1f);
				TweenScale.Begin( g, 0.15f, new Vector3(1.1f, 1.1f, 1.1f) );
			}else{
				TweenAlpha.Begin( g, 0.15f, 0.5f);
				TweenScale.Begin( g, 0.15f, new Vector3(0.9f, 0.9f, 0.9f) );
			}
		}
	}
}
