using UnityEngine;

/// <summary>
/// One tracked object of a frame (a type-2 bounding box from an Apollo record): where it is, its
/// box id and its box type. LocalDataPlayer builds the list each frame and hands it to CameraRViz.
/// </summary>
public class MovingObject
{
    public Vector3 position;
    public int id;
    public int type;

    public MovingObject(Vector3 position, int id, int type)
    {
        this.position = position;
        this.id = id;
        this.type = type;
    }
}
