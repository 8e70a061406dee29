// Replacement for the Modern UI Pack asset's PieChart (Michsky.UI.ModernUIPack): named, valued slices and
// one indicator label per slice (nothing is drawn here).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class PieChart : MonoBehaviour
    {
        [Serializable]
        public class PieChartData
        {
            public string name = "";
            public float value;
            public Color color = Color.white;
        }

        public List<PieChartData> chartData = new List<PieChartData>();
        /// <summary>Indicator labels, one per slice in chartData order.</summary>
        public List<TextMeshProUGUI> indicators = new List<TextMeshProUGUI>();

        /// <summary>Writes each slice's name into its indicator label.</summary>
        public void UpdateIndicators()
        {
            for (int i = 0; i < chartData.Count && i < indicators.Count; i++)
            {
                if (indicators[i] != null) indicators[i].text = chartData[i].name;
            }
        }

        public void SetData(List<PieChartData> data)
        {
            if (!ReferenceEquals(data, chartData)) chartData = new List<PieChartData>(data);
            UpdateIndicators();
        }
    }
}
