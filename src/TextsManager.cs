using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The label texts in the scene, so that a new label font size applies to the labels already
/// shown (Global.Label_ChangeFontSize); new labels take Global.FontSize themselves.
/// </summary>
public class TextsManager : MonoBehaviour
{
    public static TextsManager Instance;

    /// <summary>
    /// The labels shown.
    /// </summary>
    public List<TMP_Text> Texts = new List<TMP_Text>();

    private void Awake()
    {
        Instance = this;
    }

    public void UpdateTextsSize(int size)
    {
        foreach (TMP_Text text in Texts)
        {
            if (text != null)
            {
                text.fontSize = size;
            }
        }
    }
}
