/*
 * Highlights one of four navigation buttons, the one matching currentScreen, once when the
 * component starts. Changing currentScreen later shows nothing until SetHighlight runs again.
 */
using UnityEngine;

public class TabSelectionUI : MonoBehaviour
{
    public SelectScreen currentScreen = SelectScreen.CraftCards;

    [Tooltip("Кнопка перехода на экран крафта")]
    public GameButtonUI craftButton;
    [Tooltip("Кнопка перехода в менеджер карт и колод")]
    public GameButtonUI managerCardsButton;
    [Tooltip("Кнопка перехода в менеджер командира")]
    public GameButtonUI armoryButton;
    [Tooltip("Кнопка перехода в менеджер команды")]
    public GameButtonUI squadButton;

    public void Start()
    {
        SetHighlight();
    }

    void SetHighlight()
    {
        // Each button is compared with its own enum value, so exactly one button is highlighted
        // and the other three are cleared.
        craftButton.SetHighlight(currentScreen == SelectScreen.CraftCards);
        managerCardsButton.SetHighlight(currentScreen == SelectScreen.ManagerCards);
        armoryButton.SetHighlight(currentScreen == SelectScreen.Armory);
        squadButton.SetHighlight(currentScreen == SelectScreen.Squard);
    }

    public enum SelectScreen
    {
        CraftCards,
        ManagerCards,
        Armory,
        Squard
    }
}
