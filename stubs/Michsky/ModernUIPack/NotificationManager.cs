// Replacement for the Modern UI Pack asset's NotificationManager (Michsky.UI.ModernUIPack): a pop-up
// notification with a title and description. It keeps what it shows, whether it is open, and (stand-in
// only) the list of every notification opened, so the state can be read back. With enableTimer it closes
// itself after timer seconds.
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class NotificationManager : MonoBehaviour
    {
        public string title = "";
        public string description = "";
        public TextMeshProUGUI titleObj;
        public TextMeshProUGUI descriptionObj;
        public bool enableTimer = true;
        public float timer = 3f;

        /// <summary>True while the notification is shown.</summary>
        public bool isOn;
        /// <summary>Stand-in only: (title, description) of every notification opened, oldest first.</summary>
        public readonly List<(string title, string description)> History = new List<(string title, string description)>();

        private Coroutine closeTimer;

        /// <summary>Writes title and description into the labels.</summary>
        public void UpdateUI()
        {
            if (titleObj != null) titleObj.text = title;
            if (descriptionObj != null) descriptionObj.text = description;
        }

        public void OpenNotification()
        {
            isOn = true;
            History.Add((title, description));
            if (closeTimer != null) StopCoroutine(closeTimer);
            closeTimer = null;
            if (enableTimer && isActiveAndEnabled) closeTimer = StartCoroutine(CloseAfterTimer());
        }

        public void CloseNotification()
        {
            isOn = false;
        }

        private IEnumerator CloseAfterTimer()
        {
            yield return new WaitForSeconds(timer);
            closeTimer = null;
            CloseNotification();
        }
    }
}
