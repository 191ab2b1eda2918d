/*
 * Runs the sort and filter popup for the diver inventory. Awake wires the close, filter and sort
 * buttons, copies the filter strings, order flag and sort type from the MenuDiverInventory
 * singleton, and shows them on the toggle objects. It then registers itself on the inventory. Each
 * filter is a string of single-digit codes: "1" means all, and any other digit is a button's list
 * position plus one. Each toggle's own on/off state is kept in its GameObject name. Edits stay
 * local until onConfirm writes them back, has the inventory rebuild callBackList and reports to
 * callBackSortBack. The order flag is static, so all instances and the static SortName share it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class MenuDiverSort : MonoBehaviour
{
    // 子クラス.

    public delegate void callbackSort(int idx, int param, List<int> lists);

    private delegate int compareCallback(int a, int b);


    // public 変数
    [HideInInspector]
    public int						callBackParam;
    /// <summary>
    /// onConfirm saves the settings and rebuilds the list only when this list is set; otherwise
    /// only the callback runs.
    /// </summary>
    [HideInInspector]
    public List<int>				callBackList;
    [HideInInspector]
    public callbackSort	callBackSortBack;

    [HideInInspector]
    public bool bFormation;

    [SerializeField]
    ButtonObject _closeButtonObject;

    [SerializeField]
    ButtonsObject _elementButtons;

    [SerializeField]
    ButtonsObject _rarityButtons;

    [SerializeField]
    ButtonsObject _categoryButtons;

    [SerializeField]
    ButtonsObject _sortButtons;

    [SerializeField]
    List<GameObject> _elementList;

    [SerializeField]
    List<GameObject> _rarityList;

    [SerializeField]
    List<GameObject> _categoryList;

    [SerializeField]
    List<GameObject> _sortButtonList;

    [SerializeField]
    GameObject _ascObject;

    [SerializeField]
    GameObject _descObject;

    // CSskill.
    [SerializeField]
    GameObject _csskillObject;


    /// <summary>
    /// Codes are appended to these strings in the order they are toggled. For example, "42" means
    /// the buttons at positions 3 and 1 are on.
    /// </summary>
    string _elementSortFilter;
    string _raritySortFilter;
    string _categorySortFilter;
    /// <summary>
    /// Its numeric value minus one picks the entry of _sortButtonList to show.
    /// </summary>
    SORT_TYPE _sortType;


    /// <summary>
    /// The "all" code, which belongs to position 0 in each filter list.
    /// </summary>
    const string StrFilterAll = "1";
    /// <summary>
    /// Written into a toggle's GameObject name as its on state; setFilter reads the name back to
    /// decide which way to toggle.
    /// </summary>
    const string StrFilterOn = "ON";
    const string StrFilterOff = "off";


    void Awake()
    {
        // The init steps read the inventory singleton, so MenuDiverInventory must already exist
        // when this Awake runs.
        initCloseButton();

        initFilter();
        initOrder();
        initSort();

        // Registers this popup with the inventory so the inventory can reach it.
        SingletonMonoBehaviour<MenuDiverInventory>.Instance.mDiverSort = this;
    }


    public void initCloseButton()
    {
        if (null != _closeButtonObject)
        {
            // The close button only closes the popup; nothing is written back to the inventory.
            _closeButtonObject.callBack = callbackCloseButton;
            _closeButtonObject.enableBack();
        }
    }

    private void initFilter()
    {
        _elementButtons.callBack = onFilterElement;
        _rarityButtons.callBack = onFilterRarity;
        _categoryButtons.callBack = onFilterCategory;
        _sortButtons.callBack = onSortButtons;

        _elementSortFilter = SingletonMonoBehaviour<MenuDiverInventory>.Instance.ElementSortFilter;
        _raritySortFilter = SingletonMonoBehaviour<MenuDiverInventory>.Instance.RaritySortFilter;
        _categorySortFilter = SingletonMonoBehaviour<MenuDiverInventory>.Instance.CategorySortFilter;

        initFilterObjects();
    }

    private void initFilterObjects()
    {
        initFilterList(_elementList, _elementSortFilter);
        initFilterList(_rarityList, _raritySortFilter);
        initFilterList(_categoryList, _categorySortFilter);
    }

    /// <summary>
    /// A null or empty string leaves the objects as authored. Matching is by substring: position i
    /// is on when the digit i+1 appears anywhere in the string. For example, "24" turns on
    /// positions 1 and 3 and turns off 0 and 2. Each setFilterObject call also plays a sound, so
    /// this plays one per toggle.
    /// </summary>
    private void initFilterList(List<GameObject> list, string str)
    {
        if (!string.IsNullOrEmpty(str))
        {
            if (str.Contains(StrFilterAll))
            {
                setDefaultFilterObject(list);
            }
            else
            {
                setFilterObject(list[0], false);
                for (int i = 1; i < list.Count; i++)
                {
                    if (str.Contains((i + 1).ToString()))
                    {
                        setFilterObject(list[i], true);
                    }
                    else
                    {
                        setFilterObject(list[i], false);
                    }
                }
            }
        }
    }

    private void initOrder()
    {
        // The static flag is overwritten from the inventory each time a popup wakes.
        _bSortOrder = SingletonMonoBehaviour<MenuDiverInventory>.Instance.bSortOrder;
        updateOrder();
    }

    private void initSort()
    {
        _sortType = SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType;
        updateSortButton();
    }

    private static List<compareCallback> compareLists = new List<compareCallback>();

    /// <summary>
    /// true means ascending, with the asc object shown. SortName also reads this flag.
    /// </summary>
    static bool _bSortOrder = false;

    //-------------------------------------------------------.

    private void onFilterElement(int idx, int param)
    {
        // Button 1 is "all". Any other button idx toggles position idx-1, whose code is idx;
        // button 3, for example, toggles position 2 and code "3".
        if (idx == 1)
        {
            setDefaultFilter(FILTER_TYPE.ELEMENT);
        }
        else
        {
            setFilter(FILTER_TYPE.ELEMENT, idx - 1);
            // Must follow setFilter: it repairs the string after the toggle, either falling back
            // to "all" or dropping the "all" code.
            checkFilter(FILTER_TYPE.ELEMENT);
        }
    }

    private void onFilterRarity(int idx, int param)
    {
        if (idx == 1)
        {
            setDefaultFilter(FILTER_TYPE.RARITY);
        }
        else
        {
            setFilter(FILTER_TYPE.RARITY, idx - 1);
            checkFilter(FILTER_TYPE.RARITY);
        }
    }

    private void onFilterCategory(int idx, int param)
    {
        if (idx == 1)
        {
            setDefaultFilter(FILTER_TYPE.CATEGORY);
        }
        else
        {
            setFilter(FILTER_TYPE.CATEGORY, idx - 1);
            checkFilter(FILTER_TYPE.CATEGORY);
        }
    }


    /// <summary>
    /// Resets one filter to "all": the first object on, the rest off, and the string set to "1".
    /// </summary>
    private void setDefaultFilter(FILTER_TYPE type)
    {
        switch (type)
        {
            case FILTER_TYPE.ELEMENT:
                setDefaultFilterObject(_elementList);
                _elementSortFilter = StrFilterAll;
                break;

            case FILTER_TYPE.RARITY:
                setDefaultFilterObject(_rarityList);
                _raritySortFilter = StrFilterAll;
                break;

            case FILTER_TYPE.CATEGORY:
                setDefaultFilterObject(_categoryList);
                _categorySortFilter = StrFilterAll;
                break;
        }
    }

    private void setDefaultFilterObject(List<GameObject> list)
    {
        setFilterObject(list[0], true);
        for (int i = 1; i < list.Count; i++)
        {
            setFilterObject(list[i], false);
        }
    }

    private void setFilter(FILTER_TYPE type, int index)
    {
        switch (type)
        {
            case FILTER_TYPE.ELEMENT:
                // The toggle direction comes from the object's name, not from the string. Turning
                // off replaces the code with a space and Trims, which only strips the ends: "234"
                // without 3 becomes "2 4". Turning on appends: "1" plus 3 gives "13", which
                // checkFilter then reduces to "3".
                if (_elementList[index].name.Contains(StrFilterOn))
                {
                    _elementSortFilter = _elementSortFilter.Replace((index + 1).ToString(), " ").Trim();
                    setFilterObject(_elementList[index], false);
                }
                else
                {
                    _elementSortFilter = (_elementSortFilter + (index + 1).ToString()).Trim();
                    setFilterObject(_elementList[index], true);
                }
                break;

            case FILTER_TYPE.RARITY:
                if (_rarityList[index].name.Contains(StrFilterOn))
                {
                    _raritySortFilter = _raritySortFilter.Replace((index + 1).ToString(), " ").Trim();
                    setFilterObject(_rarityList[index], false);
                }
                else
                {
                    _raritySortFilter = (_raritySortFilter + (index + 1).ToString()).Trim();
                    setFilterObject(_rarityList[index], true);
                }
                break;

            case FILTER_TYPE.CATEGORY:
                if (_categoryList[index].name.Contains(StrFilterOn))
                {
                    _categorySortFilter = _categorySortFilter.Replace((index + 1).ToString(), " ").Trim();
                    setFilterObject(_categoryList[index], false);
                }
                else
                {
                    _categorySortFilter = (_categorySortFilter + (index + 1).ToString()).Trim();
                    setFilterObject(_categoryList[index], true);
                }
                break;
        }
    }

    private void setFilterObject(GameObject go, bool flag)
    {
        // Every call plays the "Result" sound, with 0 for on and 1 for off, so a reset to "all"
        // plays one sound per object.
        go.name = flag ? StrFilterOn : StrFilterOff;
        toggleAnimationFilter(go, flag);

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", flag ? 0 : 1); // common.
    }

    /// <summary>
    /// After a toggle, an empty string (for example, "3" with 3 turned off, which becomes " " and
    /// then "") falls back to "all". A string that still holds "1" loses it, and the "all" button
    /// turns off, so "13" becomes "3".
    /// </summary>
    private void checkFilter(FILTER_TYPE type)
    {
        switch (type)
        {
            case FILTER_TYPE.ELEMENT:
                if (string.IsNullOrEmpty(_elementSortFilter))
                {
                    setDefaultFilter(type);
                }
                else if (_elementSortFilter.Contains(StrFilterAll))
                {
                    _elementSortFilter = _elementSortFilter.Replace(StrFilterAll, " ").Trim();
                    setFilterObject(_elementList[0], false);
                }
                break;

            case FILTER_TYPE.RARITY:
                if (string.IsNullOrEmpty(_raritySortFilter))
                {
                    setDefaultFilter(type);
                }
                else if (_raritySortFilter.Contains(StrFilterAll))
                {
                    _raritySortFilter = _raritySortFilter.Replace(StrFilterAll, " ").Trim();
                    setFilterObject(_rarityList[0], false);
                }
                break;

            case FILTER_TYPE.CATEGORY:
                if (string.IsNullOrEmpty(_categorySortFilter))
                {
                    setDefaultFilter(type);
                }
                else if (_categorySortFilter.Contains(StrFilterAll))
                {
                    _categorySortFilter = _categorySortFilter.Replace(StrFilterAll, " ").Trim();
                    setFilterObject(_categoryList[0], false);
                }
                break;
        }
    }

    //-------------------------------------------------------.

    public void updateOrder()
    {
        if (null != _ascObject)
        {
            // Fades over 0.15 s: the asc object shows when _bSortOrder is true, the desc object
            // otherwise.
            TweenAlpha.Begin(_ascObject, 0.15f, (_bSortOrder) ? 1.0f : 0.0f);
        }
        if (null != _descObject)
        {
            TweenAlpha.Begin(_descObject, 0.15f, (_bSortOrder) ? 0.0f : 1.0f);
        }
    }

    private void updateSortButton()
    {
        // Turns off only the first active button, which assumes at most one is active. It then
        // turns on entry (sort type value - 1), so a value of 1 shows entry 0.
        for (int i = 0; i < _sortButtonList.Count; i++)
        {
            if (_sortButtonList[i].activeSelf)
            {
                _sortButtonList[i].SetActive(false);
                break;
            }
        }

        int index = (int)(_sortType) - 1;
        _sortButtonList[index].SetActive(true);
    }

    /// <summary>
    /// Copies the local filter, order and sort type to the inventory; onConfirm calls it just
    /// before the inventory rebuild.
    /// </summary>
    private void updateParameters()
    {
        MenuDiverInventory inventory = SingletonMonoBehaviour<MenuDiverInventory>.Instance;

        inventory.ElementSortFilter = _elementSortFilter;
        inventory.RaritySortFilter = _raritySortFilter;
        inventory.CategorySortFilter = _categorySortFilter;

        inventory.bSortOrder = _bSortOrder;
        inventory.SortType = _sortType;
    }

    //-------------------------------------------------------.

    public void callbackCloseButton(int idx, int param)
    {
        // Closing does not call updateParameters, so edits not confirmed are not written to the
        // inventory.
        Menu.MenuSubRoot.ClosePopup();
    }

    public void onSortButtons(int idx, int param)
    {
        // The button index becomes the sort type as is, so button indices must match SORT_TYPE
        // values, and the list lookup subtracts one.
        _sortType = (SORT_TYPE)idx;
        updateSortButton();
    }

    public void onConfirm()
    {
        // Saves first, so the inventory rebuilds callBackList with the new filters and order.
        if (callBackList != null)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0); // common.
            updateParameters();
            SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(callBackList);
        }

        if (null != callBackSortBack)
        {
            // Code 2 is sent even when callBackList is null and nothing was saved.
            callBackSortBack(2, callBackParam, callBackList);
        }
    }

    public void onCSSkill()
    {
        if (null != callBackSortBack)
        {
            callBackSortBack(3, callBackParam, null);
        }
    }

    public void setAscending()
    {
        // Only the shared flag and the arrows change; the inventory receives the flag on confirm.
        _bSortOrder = true;
        updateOrder();
    }

    public void setDescending()
    {
        _bSortOrder = false;
        updateOrder();
    }

    //-------------------------------------------------------.

    public static void SortDivers(int sortID, List<int> slists, bool isAttribute = false)
    {
        // Only slists is passed on to the inventory's update; sortID and isAttribute do not change
        // the result.
        SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(slists);
    }

    public static string SortName(SORT_TYPE type)
    {
        // The order text follows the shared flag, so it reflects the latest asc or desc choice
        // even before confirm.
        string strOrder = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", _bSortOrder ? "ms_order_asc_txt" : "ms_order_desc_txt");

        switch (type)
        {
            case SORT_TYPE.GETORDER:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_getorder"), strOrder);
            case SORT_TYPE.USE:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_use"), strOrder);
            case SORT_TYPE.ATTRIBUTE:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_attribute"), strOrder);
            case SORT_TYPE.LEVEL:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_level"), strOrder);
            case SORT_TYPE.RARITY:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_rarity"), strOrder);
            case SORT_TYPE.OVERDIVE:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_overdive"), strOrder);
            case SORT_TYPE.ATK:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_atk"), strOrder); // 攻撃力順
            case SORT_TYPE.HEAL:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_heal"), strOrder); // 回復力順
            case SORT_TYPE.HP:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_hp"), strOrder); // 体力順
            case SORT_TYPE.TYPE:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_type"), strOrder); // タイプ順
            case SORT_TYPE.EXPT:
                return String.Format("{0}{1}", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_expoint"), strOrder); // 育成ポイント順
        }
        // A type not listed above gives a single space.
        return " ";
    }

    /// <summary>
    /// Appends the diverList positions of occupied entries whose master category lacks
    /// "grow_param". The list is not cleared first.
    /// </summary>
    static void setDiversIndex(List<int> slists)   // SelectIDList.
    {
        for (int i = 0; i < SaveData.Data.diverList.Count; i++)
        {
            if (SaveData.Data.diverList[i].DiverID > 0) // 0: No diver selected
            {
                var diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[SaveData.Data.diverList[i].DiverID];
                if (!diverData.category.Contains("grow_param"))
                {
                    slists.Add(i);
                }
            }
        }
    }

    /// <summary>
    /// The opposite of setDiversIndex: appends only occupied entries whose category contains
    /// "grow_param".
    /// </summary>
    static void setDiversIndexParam(List<int> slists)
    {
        for (int i = 0; i < SaveData.Data.diverList.Count; i++)
        {
            if (SaveData.Data.diverList[i].DiverID > 0) // 0: No diver selected
            {
                var diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[SaveData.Data.diverList[i].DiverID];
                if (diverData.category.Contains("grow_param"))
                {
                    slists.Add(i);
                }
            }
        }
    }

    /// <summary>
    /// Appends every occupied position, whatever its category.
    /// </summary>
    static void setDiversIndexAll(List<int> slists)
    {
        for (int i = 0; i < SaveData.Data.diverList.Count; i++)
        {
            if (SaveData.Data.diverList[i].DiverID > 0) // 0: No diver selected
            {
                slists.Add(i);
            }
        }
    }

    private void setDiverValues(int cnt)
    {
        // Does nothing if no object named "have_diver" exists. Otherwise it writes the count into
        // its "value" child.
        GameObject divers = GameObject.Find("have_diver");
        if (divers)
        {
            GameObject Count = divers.transform.FindChild("value").gameObject;
            UILabel countValue = Count.GetComponent<UILabel>();
            countValue.text = cnt.ToString();

            if (cnt == 0)
            {
                // The "(Clone)" name that Instantiate gives the prefab copy is used to add the "no
                // results" prefab only once.
                GameObject nonetext = GameObject.Find("sort_none(Clone)");
                if (null == nonetext)
                {
                    GameObject Offset = GameObject.Find("scroll_offset");
                    NGUITools.AddChild(Offset, Resources.Load("menu/menu_common/sort_none") as GameObject);
                }
            }
            else
            {
                GameObject nonetext = GameObject.Find("sort_none(Clone)");
                if (null != nonetext)
                {
                    // Unity's Destroy takes effect at the end of the frame, so the object is still
                    // present during this frame.
                    Destroy(nonetext);
                }
            }
        }
    }

    private void toggleAnimationFilter(GameObject g, bool on)
    {
        if (null != g)
        {
            if (on)
            {
                // The on state becomes fully opaque at 110% scale; the off state becomes half
                // transparent at 90%. Both tweens take 0.15 s.
                TweenAlpha.Begin(g, 0.15f, 1.0f);
                TweenScale.Begin(g, 0.15f, new Vector3(1.1f, 1.1f, 1.1f));
            }
            else
            {
                TweenAlpha.Begin(g, 0.15f, 0.5f);
                TweenScale.Begin(g, 0.15f, new Vector3(0.9f, 0.9f, 0.9f));
            }
        }
    }


    // Sample.
    static void debugLogDiverList(List<int> slists)   // SelectIDList.
    {
        int cnt = 0;
        foreach (int num in slists)
        {
            cnt++;
        }
    }
}
