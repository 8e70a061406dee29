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
    /// Called when the data packet of a frame is damaged and the frame is skipped.
    /// </summary>
    public void Error_BeltarixDatePacke_Tip(int frame)
    {
        Debug.LogWarning("Damaged data packet in frame " + frame + ".");
    }
}
