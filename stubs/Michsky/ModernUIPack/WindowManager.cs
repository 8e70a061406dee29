// Replacement for the Modern UI Pack asset's WindowManager (Michsky.UI.ModernUIPack): a set of named
// windows of which one is shown; OpenPanel (the user's click on a tab) switches to another.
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

        public void OpenPanel(string windowName)
        {
            int newIndex = windows.FindIndex(w => w.windowName == windowName);
            if (newIndex < 0 || newIndex == currentWindowIndex) return;
            for (int i = 0; i < windows.Count; i++)
            {
                if (windows[i].windowObject != null) windows[i].windowObject.SetActive(i == newIndex);
            }
            currentWindowIndex = newIndex;
        }
    }
}
