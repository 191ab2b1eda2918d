/*
 * Shared base for the special-ranking screens. It caches its transform in Awake, switches
 * sub-menus through Menu.MenuSubRoot, keeps a string-keyed parameter dictionary that callers fill
 * with SetParameters and read back with GetParameter, keeps a stack of cached objects, and formats
 * server timestamps as month/day. SetBackgroundAspect uses the transform captured in Awake, so it
 * must run after Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MenuSpecialRanking
{
    public class MenuSpecialRankingBase : MonoBehaviour, IScreenTransition
    {
        public const string GROUP_RANKING_DETAIL = "GroupRankingDetail";

        //## SharedPreferenceKeys ##########################
        protected const string RANKING_TYPE = "RankingType";

        //## Inspector ##########################
        [SerializeField] protected ButtonObject buttonBack;

        //## 内部変数 ##########################
        protected Transform myTransform;
        /// <summary>
        /// Created lazily by PushChache or PopChache, so it stays null until one of them runs.
        /// </summary>
        protected Stack<System.Object> cachedData;
        protected Dictionary<string, System.Object> parameters = new Dictionary<string, System.Object>();

        //## MonoBehaviour ##########################
        private void Awake()
        {
            myTransform = this.transform;
        }
        private void Start() { }
        private void Update() { }

        protected void ChangeScreen(SUB_MENU subMenu, Dictionary<string, System.Object> parameters = null, bool isTopMenu = false)
        { 
            // The parameter hides the field of the same name. A null argument becomes a new empty
            // dictionary, so the sub-root never receives null.
            parameters = parameters ?? new Dictionary<string, System.Object>();
            Menu.MenuSubRoot.ChangeMenu(
                (int)subMenu,
                isTopMenu,
                20, parameters);
        }

        public void SetParameters(Dictionary<string, System.Object> parameters)
        {
            // This compares references only. Passing null clears the field, after which every
            // GetParameter call returns default(T).
            if(this.parameters == parameters) { return; }
            this.parameters = parameters;
        }

        public T GetParameter<T>(string key)
        {
            System.Object result = null;
            if(parameters != null && parameters.ContainsKey(key)) {
                result = parameters[key];
            }

            // A missing key, a null dictionary or a null stored value all give default(T). A
            // stored value of another type makes the cast throw InvalidCastException, and a boxed
            // number must match T exactly.
            return (result != null)
                ? (T)result
                : default(T);
        }

        protected string UnixTime2MD(long unixTimestamp)
        {
            var dateTime = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(unixTimestamp);
            // Month and day are not zero-padded, so March 7 gives "3/7".
            return string.Format("{0}/{1}", dateTime.Month, dateTime.Day);
        }

        protected void PushChache(System.Object chache)
        {
            //キャッシュをスタックします
            cachedData = cachedData ?? new Stack<System.Object>();
            cachedData.Push(chache);
        }
        protected void PopChache()
        {
            cachedData = cachedData ?? new Stack<System.Object>();
            // Pops must match earlier pushes, because Stack.Pop on an empty stack throws
            // InvalidOperationException.
            cachedData.Pop();
        }

        protected void SetBackgroundAspect()
        {
            //## Aspect 5:8 ##########################
            if(RootViewController.aspect5x8) {
                // Only on 5:8 screens is the child "bg/bg_img" resized to the root controller's fw
                // by fh.
                MenuUtil.WidgetSize(
                    myTransform.gameObject,
                    "bg/bg_img",
                    RootViewController.fw, RootViewController.fh
                );
            }
        }
    }
}
