// Replacement for the Modern UI Pack asset's WindowManager (Michsky.UI.ModernUIPack): a set of named
// windows of which one is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class WindowManager : MonoBehaviour
    {
        [Serializable]
        public class WindowItem
        {
            public string windowName = "";
            public GameObject windowObject;
        }

        public List<WindowItem> windows = new List<WindowItem>();
        public int currentWindowIndex;
    }
}
