/// <summary>Corners of a window frame, in Frame.corners order.</summary>
public class UIWindowFrame
{
    public static class LocationCorner
    {
        public const int TopLeft = FrameInterfaceUI.PosType.LeftTop, TopRight = FrameInterfaceUI.PosType.RightTop,
            BottomLeft = FrameInterfaceUI.PosType.LeftBottom, BottomRight = FrameInterfaceUI.PosType.RightBottom;
    }
}
