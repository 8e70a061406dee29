/*
 * Starts tutorials by name. StartTutorial also calls TempCloseConnectionFirst(true), and on
 * completion it unsubscribes, opens the home page panel and calls TempCloseConnectionFirst(false).
 */
using Exoa.TutorialEngine;
using UnityEngine;

public class MetaviewTutorials : MonoBehaviour
{

    [ContextMenu("MetaviewStarter")]
    public void MetaviewStarter()
    {
        // Loads without the completion handler, so finishing this tutorial neither reopens the
        // home page nor calls TempCloseConnectionFirst(false).
        TutorialLoader.instance.Load("MV_UltraSimple");
    }

    public void StartTutorial (string tutorial){
        Exoa.TutorialEngine.TutorialController.IsSkippable = true;
		TutorialEvents.OnTutorialComplete += OnTutorialCompleted;
		TutorialLoader.instance.Load(tutorial);
        LidarController.Instance.TempCloseConnectionFirst(true);
	}

	void OnTutorialCompleted()
	{
		TutorialEvents.OnTutorialComplete -= OnTutorialCompleted;
        PanelState.Instance.OpenTopPanel(PanelState.TopPanels.Homepage);
        LidarController.Instance.TempCloseConnectionFirst(false);
    }

}
