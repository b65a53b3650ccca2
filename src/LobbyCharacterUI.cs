using UnityEngine;

public class LobbyCharacterUI : MonoBehaviour
{
    public LobbyCharacter type;
}
