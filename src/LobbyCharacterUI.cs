/*
 * Marks a lobby object with the LobbyCharacter value held in type.
 */
using UnityEngine;
using Assets._Scripts.Camera;

public class LobbyCharacterUI : MonoBehaviour
{
    public LobbyCharacter type;
}
