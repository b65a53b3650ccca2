/// <summary>A bar sprite drawn only up to clippedWidth of its width (health, progress).</summary>
public class UITiledSlicedSprite : UISprite
{
    private int _clippedWidth = -1;

    /// <summary>Drawn part, 0..width; the whole width until set.</summary>
    public int clippedWidth
    {
        get
        {
            return _clippedWidth < 0 ? width : _clippedWidth;
        }

        set
        {
            _clippedWidth = value < 0 ? 0 : value > width ? width : value;
        }
    }
}
