/*
 * Shows one equipment slot of a unit, picking a normal or a wide two-handed visual and filling its
 * icon, rarity back sprite and ammo display. UpdateEquip drives it: it hides the slot when needed,
 * lets SetCurrentEquipSlotVisual choose _currentSlot, and then SetEnabled and SetHighlight act on
 * that visual. The UIButtonMessage's enabled flag serves as the slot's enabled state and gates
 * clicks. Awake must run before any public method, since it fetches _messager and sets
 * _currentSlot.
 */
using System;
using UnityEngine;
using SelroVan.GameData;
using static SelroVan.ServerUnit;

public class EquipSlotUI : MonoBehaviour
{
    public int index;
    public EquipSlotVisual normalSlot;
    public EquipSlotVisual bigSlot;
    public EquipSlotUI neighborSlot;
    public string ammoTypePrefix;

    private EquipSlotVisual _currentSlot;
    private UIButtonMessage _messager;

    [Serializable]
    public class EquipSlotVisual
    {
        public GameObject root;
        public UITexture icon;
        public UISprite iconBack;
        public GameObject normalBorder;
        public GameObject highlightedBorder;
        public GameObject dimmer;
        public GameObject ammoPanel;
        public UISprite ammoLabel;
        public UISprite ammoType;
        public GameObject rageFire;
    }

    private void Awake()
    {
        this.enabled = false;

        _messager = GetComponent<UIButtonMessage>();

        // A null card selects the normal visual, so _currentSlot is set before the first
        // UpdateEquip.
        SetCurrentEquipSlotVisual(null);
    }

    void Start()
    {

    }

    public void UpdateEquip(Unit unit)
    {
        if (unit == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // This reads the neighbour's current visual, so the neighbour should be updated first;
        // while it shows its big visual, this slot stays hidden.
        if (neighborSlot != null && neighborSlot.bigSlot != null && neighborSlot.bigSlot.root.activeSelf)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        var equipmentSlot = unit.GetEquipment()[index];
        var card = equipmentSlot.card;           

        SetCurrentEquipSlotVisual(card);

        if (card != null && !String.IsNullOrEmpty(card.imageName))
        {
            _currentSlot.icon.gameObject.SetActive(true);
            _currentSlot.iconBack.gameObject.SetActive(true);
            CardUI.SetupCardImage(_currentSlot.icon, card);
            _currentSlot.iconBack.spriteName = CardUI.GetCardBackSpriteName(card.rarity);
        }
        else
        {
            _currentSlot.icon.gameObject.SetActive(false);
            _currentSlot.iconBack.gameObject.SetActive(false);
        }

        if (card != null && card.ammoCapacity > 0)
        {
            _currentSlot.ammoPanel.SetActive(true);
            // The slot's ammoCapacity is used as a sprite name, so a value of 3 selects the sprite
            // named "3".
            _currentSlot.ammoLabel.spriteName = equipmentSlot.ammoCapacity.ToString();

            if (card.weapon != null && card.weapon.ammoType != CardData.AmmoType.NONE)
            {
                _currentSlot.ammoType.gameObject.SetActive(true);
                _currentSlot.ammoType.spriteName = ammoTypePrefix + card.weapon.ammoType.ToString();
            }
            else
            {
                _currentSlot.ammoType.gameObject.SetActive(false);
            }
        }
        else
        {
            _currentSlot.ammoPanel.SetActive(false);
        }

        // This dims the slot and blocks clicks only when it is empty. The next step may dim an
        // enabled slot again, so it must come after this call or SetEnabled would clear it.
        SetEnabled(card != null);

        // Active equipment without ammo is dimmed but stays clickable.
        if (card != null && card.IsActiveEquip() && !equipmentSlot.HasAmmo())
        {
            _currentSlot.dimmer.SetActive(true);
        }

        // Passing false does not call SetEnabled, so the dimmer set above is kept.
        SetHighlight(false);
    }

    public void SetEnabled(bool isEnabled)
    {
        _messager.enabled = isEnabled;
        _currentSlot.dimmer.SetActive(!isEnabled);
    }

    public void SetHighlight(bool highlight)
    {
        _currentSlot.normalBorder.SetActive(!highlight);
        _currentSlot.highlightedBorder.SetActive(highlight);

        UIUtils.PlayTweens(_currentSlot.highlightedBorder, true);

        if (highlight)
        {
            SetEnabled(true);
        }
    }

    public void SetCancelEnabled(bool isEnabled)
    {
        Debug.LogWarning("Depricated");
    }

    public void SetRageFireVisible(bool visible)
    {
        if (bigSlot.rageFire != null)
        {
            UIUtils.SetActive(bigSlot.rageFire, visible, false);
        }
        if (normalSlot.rageFire != null)
        {
            UIUtils.SetActive(normalSlot.rageFire, visible, false);
        }
    }

    private void SetCurrentEquipSlotVisual(CardData card)
    {
        // Only TwoHanded cards use the big visual, and afterwards exactly one root is active.
        bool big = card != null && card.handType == CardData.HandType.TwoHanded;
        _currentSlot = big ? bigSlot : normalSlot;
        bigSlot.root.SetActive(big);
        normalSlot.root.SetActive(!big);
    }

    private void OnSlotClick()
    {
        // Sends OnClick to this GameObject's components only while the slot is enabled.
        if (_messager.enabled)
        {
            _messager.SendMessage("OnClick");
        }
    }

}
