/*
 * Drives the lobby screen: it finds the main hero model in the scene, applies the account's visual
 * upgrades to it, and plays a one-time queue of character dialog lines set per mission. Prepare
 * compares the current last mission with the one stored in PlayerPrefs and clears the seen flag
 * when it changes, so the dialog returns for each new mission. On the first activation that finds
 * the hero, PrepareScene indexes the character buttons, spawns an optional NPC, parses the
 * mission's lobbyDialogs into the messages queue and reveals the speaking character's button. Each
 * character click then shows and removes the front message until the queue is empty, which sets
 * the seen flag and hides the buttons and the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SelroVan.GameData;
using Assets._Scripts.Camera;

public class MainLobbyScreen : SwitchableScreen
{
    public string mainHeroObjectName;
    public UIGrid offerButtonsGrid;

    public GameMessageUI messageDialog;

    /// <summary>
    /// Pending dialog lines, consumed from the front by ShowNextMessage; filled only by
    /// PrepareScene, and only when the seen flag is not set.
    /// </summary>
    private List<CharacterMessage> messages = new List<CharacterMessage>();

    private MissionData _currentMission;
    
    private GameObject _mainHero;

    /// <summary>
    /// Character buttons indexed by the integer value of each LobbyCharacter; the array is sized by
    /// the enum's member count, so every component's type value must be below that count.
    /// </summary>
    private GameObject[] _charactersButtons;

    /// <summary>
    /// One queued dialog line: portrait and name come from CharactersDB, and textId is the
    /// localization key shown as the text.
    /// </summary>
    private class CharacterMessage
    {
        public string portrait;
        public string name;
        public string textId;
    }

    protected override void Prepare()
    {
        // A result of 0 means no mission was found; an empty MissionData is used then so
        // PrepareScene can still read its fields.
        int lastMission = Utils.FindLastMission(ServerRequest.account);
        _currentMission = lastMission != 0
            ? AbstractDB<MissionsDB, MissionData>.Get(lastMission)
            : new MissionData();

        var lastMissionForDialog = PlayerPrefs.GetInt("last_current_mission_id", 0);
        // When the current mission differs from the one recorded last time, the seen flag is
        // cleared so the new mission's lobby dialog plays again, and the new id is stored for the
        // next comparison.
        if (lastMissionForDialog != lastMission)
        {
            PlayerPrefs.SetInt("lobby_character_dialog_seen_", 0);
            PlayerPrefs.SetInt("last_current_mission_id", lastMission);
            PlayerPrefs.Save();
        }
    }

    protected override void OnActivated()
    {
        // Scene setup runs once the hero is found; if the lookup fails, _mainHero stays null and
        // the setup is tried again on the next activation.
        if (_mainHero == null)
        {
            PrepareScene();
        }
        UpdateMainHeroVisualUpgrades();
    }

    public void OnLobbyCharacterClick()
    {
        ShowNextMessage();
    }

    private void ShowNextMessage()
    {
        // An empty queue means the dialog is finished: it is recorded as seen so PrepareScene
        // skips it on later loads, and every character button and the dialog are hidden.
        if (messages.Count == 0)
        {
            PlayerPrefs.SetInt("lobby_character_dialog_seen_", 1);
            PlayerPrefs.Save();
            
            for (int i = 0; i < _charactersButtons.Length; i++)
                UIUtils.SetActive(_charactersButtons[i], false);

            UIUtils.SetActive(messageDialog.gameObject, false);
            return;
        }
        // Shows the front message, then drops it so the next click moves to the following line.
        var message = messages[0];
        messageDialog.SetPortrait(message.portrait);
        messageDialog.SetNameAndText(message.name, message.textId);
        messageDialog.SetEnabled(true, true);
        UIUtils.SetActive(messageDialog.gameObject, true);
        messages.RemoveAt(0);
    }

    private void PrepareScene()
    {
        _mainHero = GameObject.Find(mainHeroObjectName);
        if (_mainHero == null)
        {
            Debug.LogError("MainHero not found in scene, searched for: " + mainHeroObjectName);
            return;
        }

        _charactersButtons = new GameObject[Enum.GetValues(typeof(LobbyCharacter)).Length];
        LobbyCharacterUI[] comps = this.gameObject.GetComponentsInChildren<LobbyCharacterUI>();
        // Every character button starts hidden; at most one is turned on again below, once the
        // dialog is known to have lines.
        foreach (LobbyCharacterUI comp in this.gameObject.GetComponentsInChildren<LobbyCharacterUI>())
        {
            var type = (int)comp.type;
            _charactersButtons[type] = comp.gameObject;
            UIUtils.SetActive(_charactersButtons[type], false);
        }

        // Already seen for this mission: all buttons stay hidden and the queue stays empty.
        if (PlayerPrefs.GetInt("lobby_character_dialog_seen_", 0) == 1)
            return;

        //reset
        messages.Clear();

        // Character placeholders under the hero's parent; only the OptionalNpc one is acted on
        // here.
        LobbyCharacterUI[] characterUIs = _mainHero.transform.parent.gameObject
                    .GetComponentsInChildren<LobbyCharacterUI>();
        foreach (LobbyCharacterUI comp in characterUIs)
        {
            var type = (int)comp.type;
            GameObject go = comp.gameObject;
            if (comp.type == LobbyCharacter.OptionalNpc)
            {
                // A non-zero optionalNpcDataId replaces the placeholder with a model on the hero's
                // layer, at the placeholder's local pose under the same parent; the placeholder's
                // animator controller is copied with Instantiate, so the model gets its own
                // instance instead of sharing the asset.
                if (_currentMission.optionalNpcDataId != 0)
                {
                    go = SingletonOneScene<CharactersModelsManager>.Instance().GetModel(_currentMission.optionalNpcDataId, _mainHero.layer);
                    go.transform.parent = comp.transform.parent;
                    go.transform.localPosition = comp.transform.localPosition;
                    go.transform.localRotation = comp.transform.localRotation;
                    UIUtils.SetActive(go.gameObject, true);
                    go.GetComponentInChildren<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)GameObject.Instantiate(comp.GetComponentInChildren<Animator>().runtimeAnimatorController);
                }
                else
                {
                    go = null;
                }
                // The placeholder itself is hidden whether or not a model was spawned.
                UIUtils.SetActive(comp.gameObject, false);
            }
        }

        // lobbyDialogs is a comma-separated list: entry 0 names the LobbyCharacter whose button
        // starts the dialog, and each later entry is a localization key whose suffix after the
        // last '_' is a CharactersDB dataId. For example, key "dlg_intro_42" gives suffix "42" and
        // dataId 42. Entries that fail a check are logged and skipped, and the rest keep their
        // order.
        string[] dialogs = _currentMission.lobbyDialogs.Split(',');
        for (int i = 1, size = dialogs.Length; i < size; ++i)
        {
            string textId = dialogs[i].Trim();
            if (!Localization.Exists(textId))
            {
                Debug.LogError("Localization not found: " + textId);
                continue;
            }

            int dataId = 0;
             // With no '_' in the key, LastIndexOf gives -1, so the whole key is parsed as the
             // number.
             String lastWordAfterUnderline = textId.Substring(textId.LastIndexOf('_') + 1);
             if (!Int32.TryParse(lastWordAfterUnderline, out dataId))
             {
                 Debug.LogError("Lobby dialog in wrong format: " + lastWordAfterUnderline + " must be int.");
                 continue;
             }

             var characterData = AbstractDB<CharactersDB, CharacterData>.Get(dataId);
             if(characterData == null)
             {
                 Debug.LogError(string.Format("Character with dataId {0} not found in CharactersDB!", dataId.ToString()));
                 continue;
             }

            CharacterMessage msg = new CharacterMessage();
            msg.textId = textId;
            msg.portrait = characterData.portrait;
            msg.name = characterData.name;
            messages.Add(msg);
        }

        // No usable line: no button is turned on, so the dialog never starts.
        if (messages.Count == 0)
        {
            return;
        }

        // Enum.Parse also accepts numeric strings, which can give a value with no named member;
        // IsDefined rejects those before the value is used as an index.
        LobbyCharacter lobbyCharacter = (LobbyCharacter) (int) Enum.Parse(typeof(LobbyCharacter), dialogs[0].Trim());
        if (!Enum.IsDefined(typeof (LobbyCharacter), lobbyCharacter))
        {
            Debug.LogError("Lobby dialog in wrong format: " + dialogs[0] + " must be LobbyCharacter.");
            return;
        }

        UIUtils.SetActive(_charactersButtons[(int) lobbyCharacter], true);
    }

    public void UpdateMainHeroVisualUpgrades()
    {
        // The hero must be found and active; otherwise only a warning is logged and no upgrades
        // are applied.
        if (_mainHero == null || !_mainHero.activeSelf)
        {
            Debug.LogWarning("No main hero found to apply upgrades! Searched for: " + mainHeroObjectName);
            return;
        }
        Utils.UpdateUnitsVisualUpgrades(ServerRequest.account, _mainHero, UpgradeData.TargetType.HeroPowerArmor);
    }

    public void UpdateOfferButtons()
    {
        // Lays out the offer buttons' grid again; does nothing when no grid is assigned.
        if (offerButtonsGrid != null)
        {
            offerButtonsGrid.Reposition();
        }
    }
}
