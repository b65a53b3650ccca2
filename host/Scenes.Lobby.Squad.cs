using System.Collections;
using System.Linq;
using System.Reflection;
using SelroVan.GameData;
using UnityEngine;

/// <summary>
/// The lobby's squad screens: the squad (mates, their rest, the armour locks), a mate's level-up and upgrades, the
/// upgrades hub with the armour and gene upgrade screens, and the squad configuration of the mission config screen;
/// with the lock prefab they instantiate and the characters' models the screens show.
/// </summary>
public static partial class Scenes
{
    const int CharactersLayer = 8;

    static partial void SquadScreens(LobbyUI ui)
    {
        Transform prefabs = New("SquadPrefabs", ui.transform.parent).transform;
        prefabs.gameObject.SetActive(false);
        GameObject armorLock = ArmorLockPrefab(prefabs);
        SharedLobbyParts(ui);

        var squad = Screen<SquadScreenUI>(ui, "SquadScreen");
        Tab(ui, squad);
        squad.upgradeScreen = SquadUpgradeScreen(ui);
        squad.mateInterfaces = Enumerable.Range(0, AccountData.MATES_COUNT).Select(i => SquadMate(squad.transform, i + 1, armorLock)).ToArray();

        var upgrades = Screen<UpgradesAndBonusesScreenUI>(ui, "UpgradesScreen");
        Tab(ui, upgrades);
        Button("ArmorUpgrade", upgrades.transform, "Armour upgrades", upgrades, "OnOpenArmorUpgrade");
        Button("GeneUpgrade", upgrades.transform, "Gene upgrades", upgrades, "OnOpenGeneUpgrade");
        var armor = Screen<ArmorUpgradeScreenUI>(ui, "ArmorUpgradeScreen");
        armor.armorButtons = ArmorButtons(armor.transform, armor, armorLock);
        armor.charactersCamera = Layered(New("CharactersCamera", armor.transform));
        armor.SkullLabel = Label("Skulls", armor.transform, "").GetComponent<UILabel>();
        UpgradeSlots(armor, "Armor", 2);
        SetSerialized(armor, "unitInfo", UnitInfo("Unit", armor.transform));
        upgrades.armorUpgradeScreen = armor;
        var gene = Screen<GeneUpgradeScreenUI>(ui, "GeneUpgradeScreen");
        UpgradeSlots(gene, "Gene", 2);
        upgrades.geneUpgradeScreen = gene;

        // the mission config screen's squad: the armour classes, the hero and the mates
        // (the skulls arena plays without a squad choice: its own Prepare sets none up)
        foreach (MissionConfigScreenUI config in ui.GetComponentsInChildren<MissionConfigScreenUI>(true).Where(c => !(c is SkullsScreen)))
        {
            SquadConfigScreen squadConfig = SquadConfig(config.transform, armorLock);
            SetSerialized(config, "squadConfig", squadConfig);
            SquadMates(squadConfig);
        }
    }

    /// <summary>The squad configuration: the hero's armour class, the two mate slots with their stats.</summary>
    static SquadConfigScreen SquadConfig(Transform parent, GameObject armorLock)
    {
        var config = New("SquadConfig", parent).AddComponent<SquadConfigScreen>();
        config.gameObject.SetActive(false);
        config.heroCamera = Layered(New("HeroCamera", config.transform));
        SetSerialized(config, "mainHeroButton", Label("Hero", config.transform, "Hero").AddComponent<GameButtonUI>());
        config.armorButtons = ArmorButtons(config.transform, config, armorLock);
        foreach (ArmorClassButtonUI button in config.armorButtons) Label("Disable", button.transform, "incomplete deck").SetActive(false);
        config.matesSlots = new SelectMateUI[2];
        var infos = new UnitInfoUI[3];
        infos[0] = UnitInfo("HeroInfo", config.transform);
        for (int i = 0; i < 2; i++)
        {
            config.matesSlots[i] = Label("Mate" + (i + 1), config.transform, "Mate").AddComponent<SelectMateUI>();
            config.matesSlots[i].gameObject.AddComponent<GameButtonUI>();
            infos[i + 1] = UnitInfo("Mate" + (i + 1) + "Info", config.transform);
        }
        SetSerialized(config, "_unitsInfoUI", infos);
        return config;
    }

    /// <summary>The squad configuration's choice of mates: the hero and each mate slot take clicks, a slot can be emptied,
    /// and the list of mates fills the slot last clicked.</summary>
    static void SquadMates(SquadConfigScreen config)
    {
        GameObject hero = ((GameButtonUI)GetSerialized(config, "mainHeroButton")).gameObject;
        MessageTo(hero, config.gameObject, "OnHeroSlotClick");
        foreach (SelectMateUI slot in config.matesSlots)
        {
            MessageTo(slot.gameObject, config.gameObject, "OnMateSlotClick");
            slot.characterCamera = config.heroCamera;
            slot.deleteBtn = Button("Remove" + slot.name, slot.transform, "Remove", slot, "OnDeleteMateClick");
        }
        SetSerialized(config, "matesList", MatesList(config.transform, config.gameObject));
    }

    /// <summary>A mate on the squad screen: name, level, rest time with the finish button, the armour lock and unlock button.</summary>
    static SquadScreenMateUI SquadMate(Transform parent, int number, GameObject armorLock)
    {
        var mate = New("SquadMate" + number, parent).AddComponent<SquadScreenMateUI>();
        Transform t = mate.transform;
        mate.mateNameLabel = Keyed("Name", t, "mate_name_0");
        mate.mateLevelLabel = Keyed("Level", t, "label_unit_level");
        mate.restTimePanel = New("Rest", t);
        mate.restTimeLabel = Label("RestTime", mate.restTimePanel.transform, "").GetComponent<UILabel>();
        mate.restTimeIcon = New("RestIcon", mate.restTimePanel.transform).AddComponent<UISprite>();
        Button("Mate" + number + "FinishRest", mate.restTimePanel.transform, "Finish rest", mate, "OnFinishClick");
        mate.unlockPanel = New("Unlock", t);
        Button("Mate" + number + "Unlock", mate.unlockPanel.transform, "Unlock armour", mate, "OnUnlockClick");
        Button("Mate" + number + "Upgrades", t, "Upgrades", mate, "OnInfoClick");
        mate.armorLock = ObjectRef("ArmorLock", t, armorLock);
        return mate;
    }

    /// <summary>A mate's upgrade screen: the mate's stats, the list of mates, the slots whose lock levels the mate up.</summary>
    static SquadUpgradeScreenUI SquadUpgradeScreen(LobbyUI ui)
    {
        var screen = Screen<SquadUpgradeScreenUI>(ui, "SquadUpgradeScreen");
        screen.charactersCamera = Layered(New("CharactersCamera", screen.transform));
        UpgradeSlots(screen, "Squad", 2);
        SetSerialized(screen, "unitInfo", UnitInfo("Unit", screen.transform));
        screen.cardsNumLabel = Label("CardsCount", screen.infoRoot.transform, "").GetComponent<UILabel>();
        screen.firstCard = UpgradeCard(screen.infoRoot.transform);
        var slot = New("MateSlot", screen.transform).AddComponent<SelectMateUI>();
        slot.characterCamera = screen.charactersCamera;
        SetSerialized(screen, "_matesSlot", slot);
        SetSerialized(screen, "_matesList", MatesList(screen.transform, screen.gameObject));
        return screen;
    }

    /// <summary>The card a mate's upgrade gives: its name, type, effort and description.</summary>
    static CardUI UpgradeCard(Transform parent)
    {
        CardUI card = New("Card", parent).AddComponent<CardUI>();
        Transform t = card.transform;
        card.nameLabel = Keyed("CardName", t, "card_name_0");
        card.secondNameLabel = Keyed("CardSecondName", t, "card_second_name_0");
        foreach (string header in new[] { "BigHeader", "Header" })
        {
            GameObject h = New(header, t);
            Keyed("LabelType", h.transform, "card_type_0");
            Label("LabelEffort", h.transform, "");
            if (header == "Header") card.normalHeader = h; else card.bigHeader = h;
        }
        card.descriptionLabel = Keyed("Description", t, "card_description_0");
        card.backsideInfo = Label("BackInfo", t, "").GetComponent<UILabel>();
        card.backsideText = Keyed("BackText", t, "card_back_0");
        card.descriptionTypeDamage = new[] { Label("Damage", t, "").GetComponent<UILabel>() };
        card.descriptionTypeDamageAndText = new[] { Label("DamageLine", t, "").GetComponent<UILabel>(), Label("DamageText", t, "").GetComponent<UILabel>() };
        card.image = New("Image", t).AddComponent<UITexture>();
        return card;
    }

    /// <summary>An upgrade screen's rows of two upgrades (a button each) with the lock that unlocks the row, the info
    /// panel of the chosen upgrade and the cash.</summary>
    static void UpgradeSlots(UpgradeScreenUI screen, string prefix, int rows)
    {
        Transform t = screen.transform;
        screen.upgradeSlots = new UpgradeContainerUI[rows];
        for (int i = 0; i < rows; i++)
        {
            var row = New(prefix + "Slot" + (i + 1), t).AddComponent<UpgradeContainerUI>();
            row.slot1 = UpgradeButton(prefix + "Slot" + (i + 1) + "A", row);
            row.slot2 = UpgradeButton(prefix + "Slot" + (i + 1) + "B", row);
            row.lockButton = Button(prefix + "Slot" + (i + 1) + "Unlock", row.transform, "Unlock", row, "OnUnlockClick");
            row.labelLevelRequirement = Label("Level", row.lockButton.transform, "").GetComponent<UILabel>();
            screen.upgradeSlots[i] = row;
        }
        screen.infoRoot = New("Info", t);
        screen.infoRoot.SetActive(false);
        screen.infoImage = New("Image", screen.infoRoot.transform).AddComponent<UISprite>();
        screen.infoHeader = Keyed("Header", screen.infoRoot.transform, "upgrade_name_0");
        screen.infoText = Keyed("Text", screen.infoRoot.transform, "upgrade_text_0");
        screen.cashLabel = Label("Credits", t, "").GetComponent<UILabel>();
    }

    static GameButtonUI UpgradeButton(string name, UpgradeContainerUI row)
    {
        GameObject go = Label(name, row.transform, name);
        MessageTo(go, row.gameObject, "OnSelectSlot");
        var button = go.AddComponent<UpgradeButtonUI>();
        button.sprites = new[] { go.AddComponent<UISprite>() };
        button.highlight = Label("Selected", go.transform, "selected");
        button.highlight.SetActive(false);
        return button;
    }

    /// <summary>The armour class buttons (power armour, terminator, scout), each with its lock.</summary>
    static ArmorClassButtonUI[] ArmorButtons(Transform parent, MonoBehaviour target, GameObject armorLock)
    {
        string[] methods = { "OnPowerArmor", "OnTerminator", "OnScout" };
        return Enumerable.Range(0, AccountData.ARMORS_COUNT).Select(i =>
        {
            var type = (AccountData.ArmorType)i;
            var button = Button(type.ToString(), parent, type.ToString(), target, methods[i]).AddComponent<ArmorClassButtonUI>();
            button.armorType = type;
            button.highlight = Label("Selected", button.transform, "selected");
            button.highlight.SetActive(false);
            button.armorLock = ObjectRef("ArmorLock", button.transform, armorLock);
            return button;
        }).ToArray();
    }

    /// <summary>The row of the five mates' buttons; a click sends the button to the listener's OnUnitButtonClick.</summary>
    static MatesListUI MatesList(Transform parent, GameObject listener)
    {
        var list = New("Mates", parent).AddComponent<MatesListUI>();
        SetSerialized(list, "unitButtons", Enumerable.Range(1, AccountData.MATES_COUNT).Select(i =>
        {
            var reference = New("ListMate" + i, list.transform).AddComponent<ButtonReference>();
            GameObject button = UnitInfo("Mate" + i + "Button", reference.transform).gameObject;
            button.AddComponent<GameButtonUI>();
            button.AddComponent<UIButton>();
            reference.target = listener;
            reference.targetFunction = "OnUnitButtonClick";
            return reference;
        }).ToArray());
        return list;
    }

    /// <summary>A unit's name, level and health (with its portrait and class icon).</summary>
    static UnitInfoUI UnitInfo(string name, Transform parent)
    {
        var info = New(name, parent).AddComponent<UnitInfoUI>();
        info.nameLabel = Label("Name", info.transform, "").GetComponent<UILabel>();
        info.levelLabel = Keyed("Level", info.transform, "label_unit_level");
        info.hpLabel = Label("Health", info.transform, "").GetComponent<UILabel>();
        info.portrait = New("Portrait", info.transform).AddComponent<UITexture>();
        info.classIcon = New("ClassIcon", info.transform).AddComponent<UISprite>();
        return info;
    }

    /// <summary>The armour lock: its picture, and (child 0) the unlock animation, which tells the lock when it ends.</summary>
    static GameObject ArmorLockPrefab(Transform prefabs)
    {
        GameObject lockObject = Label("ArmorLock", prefabs, "locked");
        lockObject.AddComponent<UISprite>();
        lockObject.AddComponent<ArmorLockUI>();
        New("Unlocking", lockObject.transform).AddComponent<UnlockAnimation>().gameObject.SetActive(false);
        return lockObject;
    }

    /// <summary>Parts the lobby's screens share: the units' pictures and materials.</summary>
    static void SharedLobbyParts(LobbyUI ui)
    {
        New("Materials", ui.transform.parent).AddComponent<MaterialManager>();
        New("UnitsTextures", ui.transform.parent).AddComponent<UnitsTexturesManager>();
    }

    /// <summary>The object's click goes, with the object as argument, to the target's method (a UIButtonMessage).</summary>
    static void MessageTo(GameObject go, GameObject target, string method)
    {
        if (go.GetComponent<UIButton>() == null) go.AddComponent<UIButton>();
        Message(go, target, method);
    }

    static ObjectReference ObjectRef(string name, Transform parent, GameObject prefab)
    {
        var reference = New(name, parent).AddComponent<ObjectReference>();
        reference.prefab = prefab;
        return reference;
    }

    /// <summary>A label whose text the code localizes by its UILocalize's key (the UILocalize itself stays off).</summary>
    static UILabel Keyed(string name, Transform parent, string key)
    {
        UILabel label = Localized(Label(name, parent, ""), key);
        label.GetComponent<UILocalize>().enabled = false;
        return label;
    }

    /// <summary>The layer the characters' camera draws (the models shown on a screen take it).</summary>
    static GameObject Layered(GameObject go)
    {
        go.layer = CharactersLayer;
        return go;
    }

    static object GetSerialized(object o, string field)
    {
        return Field(o, field).GetValue(o);
    }

    /// <summary>Sets a field the scene would fill (serialized private fields).</summary>
    static void SetSerialized(object o, string field, object value)
    {
        Field(o, field).SetValue(o, value);
    }

    static FieldInfo Field(object o, string field)
    {
        for (System.Type t = o.GetType(); ; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
    }

    /// <summary>Plays the part of the lock's unlock animation: a second after it shows, its end event reaches the lock.</summary>
    class UnlockAnimation : MonoBehaviour
    {
        void OnEnable()
        {
            StartCoroutine(End());
        }

        IEnumerator End()
        {
            yield return new WaitForSeconds(1f);
            GetComponentInParent<ArmorLockUI>().LockAnimationEnded();
        }
    }
}
