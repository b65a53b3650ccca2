using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene holder of the battle grid's cell materials, the unit highlight materials and the card
/// picture cache.
/// </summary>
public class MaterialManager : SingletonOneScene<MaterialManager>
{
    public Material cellGrid;
    public Material cellMoveNormal;
    public Material cellMoveSelected;
    public Material cellMoveEnd;
    public Material cellTargetNormal;
    public Material cellTargetSelected;
    public Material cellTargetSelectedFriend;
    public Material cellTargetRadius;
    public Material cellTargetRadiusFriend;
    public Material cellTargetRange;
    public Material cellExtendedRange;
    public Material cellArrowUp;
    public Material cellArrowUpSelected;
    public Material cellArrowRight;
    public Material cellArrowRightSelected;
    public Material cellArrowDown;
    public Material cellArrowDownSelected;
    public Material cellArrowLeft;
    public Material cellArrowLeftSelected;
    public Material highlightAlly;
    public Material highlightEnemy;

    /// <summary>Folder under Resources that holds the card pictures.</summary>
    public string cardTexturesPath = "Cards/";

    private readonly Dictionary<string, Texture> _cardTextures = new Dictionary<string, Texture>();

    /// <summary>
    /// Loads a card picture once and hands out the same texture afterwards; a missing picture is
    /// null and is looked up again next time.
    /// </summary>
    public Texture GetCardTexture(string imageName)
    {
        Texture texture;
        if (!_cardTextures.TryGetValue(imageName, out texture) || texture == null)
        {
            texture = Resources.Load<Texture>(cardTexturesPath + imageName);
            if (texture != null)
            {
                _cardTextures[imageName] = texture;
            }
        }
        return texture;
    }
}
