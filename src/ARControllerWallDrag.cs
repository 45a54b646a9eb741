using HedgehogTeam.EasyTouch;

public partial class ARController
{
    /// <summary>
    /// Wall items are dragged through this handler. As On_Drag does, it hides the calibration plane
    /// while the item is dragged; On_DragEnd shows it again.
    /// </summary>
    public void On_DragWall(Gesture gesture)
    {
        if (CalibPlaneChild.activeSelf)
        {
            CalibPlaneChild.SetActive(false);
        }
    }
}
