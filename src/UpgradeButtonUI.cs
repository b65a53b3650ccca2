/// <summary>
/// Upgrade slot button that sets one sprite name on all of its sprites at once.
/// </summary>
public class UpgradeButtonUI : GameButtonUI
{
    public UISprite[] sprites;

    public void SetImage(string imageName)
    {
        foreach (var sprite in sprites)
        {
            sprite.spriteName = imageName;
        }
    }
}
