/*
 * Sets up the header and frame of a diver selection screen. Awake creates the scroll prefab under
 * the offset object and keeps its MenuDiverScroll, whose parts the getters pass on to callers.
 * After that, callers set the title sprite, the party cost readout, the sort title, the back and
 * sort button callbacks, the side profile list and the "no results" marker. The cost panel stays
 * hidden until setCostValues is called. Data comes from SaveData, RootController's diver table and
 * the MenuDiverInventory singleton.
 */
using System.Collections.Generic;
using UnityEngine;


    public class MenuDiverSelect : MonoBehaviour
    {

        /// <summary>
        /// Applied after MakePixelPerfect. For example, a native 400x80 sprite becomes 500x100
        /// (400*1.25, 80*1.25).
        /// </summary>
        private const float TITLE_LOGO_SCALE = 1.25f;


        public GameObject menuDiverScrollPrefab;


        MenuDiverScroll _menudiverScroll;


        [SerializeField]
        ButtonObject _backButton;
        [SerializeField]
        ButtonObject _sortButton;
        [SerializeField]
        GameObject _scrollOffset;
        [SerializeField]
        GameObject _costObject;
        [SerializeField]
        GameObject _sortInfoNone;
        [SerializeField]
        UISprite _titleSprite;
        [SerializeField]
        UILabel _costValueLabel;
        [SerializeField]
        UILabel _costMaxValueLabel;
        [SerializeField]
        UILabel _sortTitleLabel;

        /// <summary>
        /// Opaque red for the cost label when the party's total cost exceeds the cap.
        /// </summary>
        Color _overColor = new Color(1.0f, 0f, 0f, 1.0f);


        void Awake()
        {
            // AddChild creates the prefab as a child of _scrollOffset. If the prefab has no
            // MenuDiverScroll, _menudiverScroll stays null and every getter below returns null.
            GameObject o = NGUITools.AddChild(_scrollOffset, menuDiverScrollPrefab);
            _menudiverScroll = o.GetComponent<MenuDiverScroll>();

            // CostValue objects
            _costObject.SetActive(false);

            _sortButton.gameObject.SetActive(true);
            _sortInfoNone.SetActive(false);
        }


        void Start()
        {
            // Passes a fixed offset to the shared item resource display once this screen starts.
            Menu.MenuSubRoot.showItemResources(-365);
        }

        // Diver リストタイトルの設定.
        public void setPageTitle(MenuDiverType type)
        {
            if (null != _titleSprite)
            {
                // The sprite name comes from GetAlias for the type. MakePixelPerfect then resets
                // the widget to that sprite's native size, so the scaling below always starts from
                // native size.
                _titleSprite.spriteName = AliasAttributeExtention.GetAlias(type);
                _titleSprite.MakePixelPerfect();
                // The int casts drop fractions: a width of 101 becomes 126, from 126.25.
                _titleSprite.width = (int)((float)_titleSprite.width * TITLE_LOGO_SCALE);
                _titleSprite.height = (int)((float)_titleSprite.height * TITLE_LOGO_SCALE);
                // For Leader, the scaled result is replaced by a fixed 498x104.
                if (type == MenuDiverType.Leader)
                {
                    _titleSprite.width = 498;
                    _titleSprite.height = 104;
                }
            }
        }


        // Scroll オブジェクトの取得.
        public GameObject getScrollViewObject()
        {
            // The getters share this guard, so callers must handle null if the prefab had no
            // MenuDiverScroll component.
            if (null == _menudiverScroll)
            {
                return null;
            }
            return _menudiverScroll.scrollViewObject;
        }

        // Scroll の取得.
        public UIScrollView getScrollView()
        {
            if (null == _menudiverScroll)
            {
                return null;
            }
            return _menudiverScroll.scrollView;
        }

        // Scrollbar オブジェクトの取得.
        public GameObject getScrollBarObject()
        {
            if (null == _menudiverScroll)
            {
                return null;
            }
            return _menudiverScroll.scrollBarObject;
        }

        // Grid オブジェクトの取得.
        public GameObject getScrollGridObject()
        {
            if (null == _menudiverScroll)
            {
                return null;
            }
            return _menudiverScroll.gridObject;
        }

        public UIWidget getWidget()
        {
            if (null == _menudiverScroll)
            {
                return null;
            }
            return _menudiverScroll.widget;
        }


        // Cost 関連の設定.
        public void setCostValues(int index)
        {
            // The cost panel is switched on by each call, even if one of the labels below is
            // missing.
            if (null != _costObject)
            {
                _costObject.SetActive(true);
            }
            if (null != _costMaxValueLabel)
            {
                // The cap is shown with a leading slash, so a cap of 120 reads "/120".
                _costMaxValueLabel.text = string.Format("/{0}", SaveData.Data.partyCost);
            }
            if (null != _costValueLabel)
            {
                int cost = 0;
                // Sums the cost of the four slots of party set `index`. For example, slot values
                // 3, 0, 7, 0 add the costs of diver entries 3 and 7 and skip the empty slots.
                for (int i = 0; i < 4; i++)
                {
                    int diverIndex = SaveData.GetPartySetsIndex(index, i);
                    if (diverIndex > 0) // 0: No diver set
                    {
                        var dinfo = SaveData.GetDiverInfoIndex(diverIndex);
                        // The slot value is first turned into a saved diver entry, and that
                        // entry's DiverID then picks the cost from the master data.
                        var diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[dinfo.DiverID];
                        cost += diverData.cost;
                    }
                }

                _costValueLabel.text = cost.ToString();
                // Only a total strictly above the cap turns the label red; 120 of 120 is not over.
                bool isOver = (cost > SaveData.Data.partyCost);
                if (isOver)
                {
                    _costValueLabel.color = _overColor;
                }
            }
        }


        // ソートのタイトルを設定.
        public void setSortTitle()
        {
            if (null != _sortTitleLabel)
            {
                // SortName also adds the ascending or descending text, taken from MenuDiverSort's
                // shared order flag.
                _sortTitleLabel.text = MenuDiverSort.SortName(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
            }
        }

        // ソートボタンを非表示に.
        public void hideSortButton()
        {
            if(null != _sortButton) {
                // Hides the button with an instant tween of Y scale to 0; the object itself stays
                // active.
                TweenScale.Begin(_sortButton.gameObject, 0.0f, new Vector3(1.0f, 0.0f, 1.0f));
            }
        }


        // バックボタンコールバックの設定.
        public void setBackButton(ButtonObject.callbackButton callback, int param)
        {
            if (null != _backButton)
            {
                // Only the back button gets enableBack; setSortButton below just stores the
                // callback and its parameter.
                _backButton.callBackParam = param;
                _backButton.callBack = callback;
                _backButton.enableBack();
            }
        }

        // ソートボタンコールバックの設定.
        public void setSortButton(ButtonObject.callbackButton callback, int param)
        {
            if (null != _sortButton)
            {
                _sortButton.callBackParam = param;
                _sortButton.callBack = callback;
            }
        }

        // HelpScroll コンテンツの設定.
        public void setProfileScroll(List<int> list)
        {
            // Looks the side scroller up by its full hierarchy path; when that path is absent,
            // nothing happens.
            var objSide = GameObject.Find("menu_sub_root/scroll_side");
            if (null != objSide)
            {
                var sideScroll = objSide.GetComponent<DiverProfileScroller>();
                sideScroll.CreateList(list);
            }
        }


        // Sort Message NONE を設定.
        public void showSortNoneMessage(bool flag)
        {
            // Unlike the other setters, this one has no null check, so _sortInfoNone must be
            // assigned.
            _sortInfoNone.SetActive(flag);
        }
    }
