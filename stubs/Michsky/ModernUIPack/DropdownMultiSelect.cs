// Replacement for the Modern UI Pack asset's DropdownMultiSelect (Michsky.UI.ModernUIPack): a dropdown of
// named items that can each be on or off.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class DropdownMultiSelect : MonoBehaviour
    {
        [Serializable]
        public class Item
        {
            public string itemName = "";
            public bool isOn;
        }

        public List<Item> dropdownItems = new List<Item>();
    }
}
