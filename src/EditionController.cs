using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The product edition and the parts of the UI that depend on it: the UI complexity level and
/// the groups of items that are switched on and off as a whole (AI functions, marketing
/// functions). The terminal commands Set_Complexity, Set_AIFunctions and
/// Set_MarketingFunctions call it.
/// </summary>
public class EditionController : MonoBehaviour
{
    public static EditionController Instance;

    public enum Edition
    {
        Standard,
        Zalvitix
    }

    public Edition CurrentEdition = Edition.Standard;

    /// <summary>
    /// UI complexity level, 0 to 3 (the terminal command checks the range).
    /// </summary>
    public int CurrentComplexity;

    /// <summary>
    /// Items that exist only for the AI functions.
    /// </summary>
    public List<GameObject> IndependentItems_AI = new List<GameObject>();
    /// <summary>
    /// Items that exist only for the marketing functions.
    /// </summary>
    public List<GameObject> IndependentItems_Marketing = new List<GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Sets the UI complexity level.
    /// </summary>
    public void UISwitchComplexity(int complexityIndex)
    {
        CurrentComplexity = complexityIndex;
    }

    public void SwitchIndependentItems_AI(bool isOn)
    {
        SwitchItems(IndependentItems_AI, isOn);
    }

    public void SwitchIndependentItems_Marketing(bool isOn)
    {
        SwitchItems(IndependentItems_Marketing, isOn);
    }

    private static void SwitchItems(List<GameObject> items, bool isOn)
    {
        foreach (GameObject item in items)
        {
            if (item != null)
            {
                item.SetActive(isOn);
            }
        }
    }
}
