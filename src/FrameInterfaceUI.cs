/// <summary>Places of a lobby frame (Frame.corners order) for what screens attach to it.</summary>
public class FrameInterfaceUI
{
    public static class PosType
    {
        public const int LeftTop = 0, RightTop = 1, LeftBottom = 2, RightBottom = 3;
    }
}
