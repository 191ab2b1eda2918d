/*
 * Keeps a named set of immediate-mode labels and buttons and draws them with Unity's GUI whenever
 * its OnGUI is called, invoking a button's callback on the frame it is clicked. Items are keyed by
 * name and can be hidden one at a time or all at once. RemoveItem replaces the dictionary with a
 * copy and raises m_bLock while it does so, which makes OnGUI skip drawing.
 */
using System.Collections.Generic;
using UnityEngine;


namespace WELNORO
{
    /// <summary>
    /// One entry: name is both its key and its displayed text, and OnButtonClick is used only for
    /// buttons.
    /// </summary>
    public class DebugGUI_Item
    {
        public bool     hide;
        public Rect         rect;
        public string       name;
        public eDebugGUIType type;

        public cbDebugGUI_ButtonClick OnButtonClick;
    }

    public class DebugGUI
    {
        /// <summary>
        /// Keys are item names, and the Add methods use Dictionary.Add, so adding an existing name
        /// throws.
        /// </summary>
        public Dictionary<string, DebugGUI_Item> m_gui = new Dictionary<string, DebugGUI_Item>();

        /// <summary>
        /// While true, OnGUI draws nothing.
        /// </summary>
        public bool m_bLock = false;
        public bool m_bHide = false;

        public int m_StartX = 0;
        public int m_StartY = 0;
        public int m_EndX = 0;
        public int m_EndY = 0;

        private Rect m_LastRect = new Rect(0,0,0,0);

        public DebugGUI()
        {
        }

        /// <summary>
        /// Throws if an item with the same name exists, so a name has to be removed before it can
        /// be reused.
        /// </summary>
        public void AddLabel(string name, Rect rect)
        {
            m_LastRect = rect;

            DebugGUI_Item newItem = new DebugGUI_Item();
            newItem.hide = false;
            newItem.rect = rect;
            newItem.name = name;
            newItem.type = eDebugGUIType.kGUIType_Label;

            m_gui.Add(name, newItem);
        }

        public void AddButton(string name,  Rect rect, cbDebugGUI_ButtonClick cbEventClick)
        {
            m_LastRect = rect;

            DebugGUI_Item newItem = new DebugGUI_Item();
            newItem.hide = false;
            newItem.rect = rect;
            newItem.name = name;
            newItem.type = eDebugGUIType.kGUIType_Button;
            newItem.OnButtonClick = cbEventClick;

            m_gui.Add(name, newItem);
        }

        public void ShowItem(string name)
        {
            if (m_gui.ContainsKey(name)) 
            {
                m_gui[name].hide = false;
            }
        }

        public void HideItem(string name)
        {
            if (m_gui.ContainsKey(name)) 
            {
                m_gui[name].hide = true;
            }
        }

        /// <summary>
        /// Builds a copy without the item and swaps it in; an unknown name changes nothing.
        /// </summary>
        public void RemoveItem(string name)
        {
            if (m_gui.ContainsKey(name)) 
            {
                m_bLock = true;

                Dictionary<string, DebugGUI_Item> temp_items = new Dictionary<string, DebugGUI_Item>(m_gui);
                temp_items.Remove(name);

                m_gui = temp_items;

                m_bLock = false;
            }
        }

        /// <summary>
        /// This class is not a MonoBehaviour, so Unity never calls this itself; an owning component
        /// must call it from its own OnGUI. GUI.Button returns true on the frame the button is
        /// clicked, and only then is the callback run.
        /// </summary>
        public void OnGUI()
        {
            if (m_bLock)
            {
                return;
            }
                
            if (m_bHide)
            {
                return;
            }

            foreach (KeyValuePair<string, DebugGUI_Item> item in m_gui)
            {
                DebugGUI_Item item_obj = item.Value;

                if (item_obj.hide)
                {
                    continue;
                }

                switch (item_obj.type)
                {
                    case eDebugGUIType.kGUIType_Label:

                        GUI.Label(item_obj.rect, item_obj.name);

                        break;

                    case eDebugGUIType.kGUIType_Button:

                        if (GUI.Button(item_obj.rect, item_obj.name)) 
                        {
                            if (item_obj.OnButtonClick != null)
                            {
                                item_obj.OnButtonClick();
                            }
                        }

                        break;
                }
            }
        }

        public void Update()
        {
        }
    }
}
