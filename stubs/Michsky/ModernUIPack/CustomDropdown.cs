// Replacement for the Modern UI Pack asset's CustomDropdown (Michsky.UI.ModernUIPack): a dropdown of
// named items with icons; the label and image show the selected item, and choosing an item (SelectItem,
// the user's click) raises that item's OnItemSelection.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Michsky.UI.ModernUIPack
{
    public class CustomDropdown : MonoBehaviour
    {
        [Serializable]
        public class Item
        {
            public string itemName = "";
            public Sprite itemIcon;
            public UnityEvent OnItemSelection = new UnityEvent();
        }

        public List<Item> dropdownItems = new List<Item>();
        public int selectedItemIndex;
        public TextMeshProUGUI selectedText;
        public Image selectedImage;

        /// <summary>The selected item's index (the same value as selectedItemIndex).</summary>
        public int index
        {
            get => selectedItemIndex;
            set => selectedItemIndex = value;
        }

        private void Awake()
        {
            UpdateUI();
        }

        /// <summary>Shows item itemIndex as selected, without raising its event.</summary>
        public void ChangeDropdownInfo(int itemIndex)
        {
            selectedItemIndex = itemIndex;
            UpdateUI();
        }

        /// <summary>The user's pick of an item: selects it, shows it and raises its OnItemSelection.</summary>
        public void SelectItem(int itemIndex)
        {
            ChangeDropdownInfo(itemIndex);
            if (itemIndex >= 0 && itemIndex < dropdownItems.Count) dropdownItems[itemIndex].OnItemSelection.Invoke();
        }

        public void UpdateUI()
        {
            if (selectedItemIndex < 0 || selectedItemIndex >= dropdownItems.Count) return;
            if (selectedText != null) selectedText.text = dropdownItems[selectedItemIndex].itemName;
            if (selectedImage != null) selectedImage.sprite = dropdownItems[selectedItemIndex].itemIcon;
        }
    }
}
