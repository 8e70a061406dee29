using System.Linq;
using UnityEngine;

/// <summary>
/// The converter/topic part of the local data UI: the selectors that list the point-cloud topics
/// and the image topics of a ROS bag, and the topics chosen in them. The bag reader fills the
/// selectors and reads the choice.
/// </summary>
public class LocalDataConverterUIController : MonoSingleton<LocalDataConverterUIController>
{
    /// <summary>
    /// Point-cloud topics of the opened bag.
    /// </summary>
    public Michsky.UI.Shift.HorizontalSelector bagTopicSelector;
    /// <summary>
    /// Image topics of the opened bag.
    /// </summary>
    public Michsky.UI.Shift.HorizontalSelector bagTopicSelector_img;
    /// <summary>
    /// The point-cloud topic played, "" before a bag is read.
    /// </summary>
    public string selectedTopic = "";
    /// <summary>
    /// The image topic played, "" before a bag is read.
    /// </summary>
    public string selectedTopic_img = "";

    /// <summary>
    /// Forgets the topics of the bag opened before, so that the next probe chooses the new bag's
    /// first topics and fills the selectors again.
    /// </summary>
    public void ClearBagTopics()
    {
        selectedTopic = "";
        selectedTopic_img = "";
        bagTopicSelector.itemList.Clear();
        bagTopicSelector.index = 0;
        bagTopicSelector_img.itemList.Clear();
        bagTopicSelector_img.index = 0;
    }

    /// <summary>
    /// After a bag is probed (the probe lists its topics): makes a choice in either selector count
    /// the bag's frames again.
    /// </summary>
    public void ShowBagTopics()
    {
        foreach (Michsky.UI.Shift.HorizontalSelector.Item item in bagTopicSelector.itemList.Concat(bagTopicSelector_img.itemList))
        {
            item.onValueChanged.RemoveListener(OnBagTopicChosen);
            item.onValueChanged.AddListener(OnBagTopicChosen);
        }
    }

    private void OnBagTopicChosen()
    {
        LocalDataController.Instance.Player_RecountFrames();
    }

    /// <summary>
    /// Called when the data packet of a frame is damaged and the frame is skipped: the user is told
    /// the file has a structure the player does not support.
    /// </summary>
    public void Error_BeltarixDatePacke_Tip(int frame)
    {
        Debug.LogWarning("Damaged data packet in frame " + frame + ".");
        Global.Instance.Notifications("不支持的文件", "该文件存在不支持的结构", "Unsupported files", "There is an unsupported structure in the file", "지원되지 않는 파일", "이 파일에는 지원되지 않는 구조가 있습니다.", "サポートされていないファイル", "このファイルにはサポートされていない構造があります。", true);
    }
}
