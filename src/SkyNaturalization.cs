/*
 * Keeps a scene-wide Instance set in Awake and switches the main camera between skybox and
 * solid-colour clearing; the GroundDetection coroutine waits on one cached five-second
 * WaitForSeconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SkyNaturalization : MonoBehaviour
{
    public static SkyNaturalization Instance;
    public bool EnableSN;
    WaitForSeconds WFS = new WaitForSeconds(5);

    private void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void EnableGroundDetection()
    {
        
    }

    public IEnumerator GroundDetection()
    {
        yield return WFS;
    }

    public void SwitchSky(bool Enable)
    {
        // Requires a camera tagged MainCamera, otherwise Camera.main is null.
        Camera.main.clearFlags = Enable ? CameraClearFlags.Skybox : CameraClearFlags.SolidColor;
    }


}
