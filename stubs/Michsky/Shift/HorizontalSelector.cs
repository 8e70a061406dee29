// Replacement for the Shift UI asset's HorizontalSelector (Michsky.UI.Shift): a list of titled items with
// a selected index; the label shows the selected title and each item raises its event when chosen.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.UI.Shift
{
    public class HorizontalSelector : MonoBehaviour
    {
        [Serializable]
        public class Item
        {
            public string itemTitle = "";
            public UnityEvent onValueChanged = new UnityEvent();
        }

        public List<Item> itemList = new List<Item>();
        public int index;
        public int defaultIndex;
        /// <summary>The shown title; when not set, the child named "Text" is used.</summary>
        public TextMeshProUGUI label;

        private void Awake()
        {
            index = defaultIndex;
            UpdateUI();
        }

        /// <summary>The user's click on the right arrow: next item (wraps round) and its event.</summary>
        public void ForwardClick()
        {
            if (itemList.Count == 0) return;
            index = (index + 1) % itemList.Count;
            UpdateUI();
            itemList[index].onValueChanged.Invoke();
        }

        /// <summary>The user's click on the left arrow: previous item (wraps round) and its event.</summary>
        public void PreviousClick()
        {
            if (itemList.Count == 0) return;
            index = (index - 1 + itemList.Count) % itemList.Count;
            UpdateUI();
            itemList[index].onValueChanged.Invoke();
        }

        public void CreateNewItem(string title)
        {
            itemList.Add(new Item { itemTitle = title });
            if (itemList.Count == 1) UpdateUI();
        }

        /// <summary>Shows the title of the item at index.</summary>
        public void UpdateUI()
        {
            TextMeshProUGUI text = label;
            if (text == null)
            {
                Transform child = transform.Find("Text");
                if (child != null) text = child.GetComponent<TextMeshProUGUI>();
            }
            if (text == null || index < 0 || index >= itemList.Count) return;
            text.text = itemList[index].itemTitle;
        }
    }
}
