/*
 * Renders a card's data onto a UI prefab. SetCard fills the header, image, ammo, level, rarity and
 * armor widgets, while SetupText rebuilds the localized name and description and splits the
 * description between the front labels and the back-side info panel. The stored card (_card) is
 * shared by the header switch, text refresh and image show calls, which all redraw from it and do
 * nothing until a card has been set. ActionTypeUI entries choose the widgets for Use, Move or
 * Equip cards, and mouse hover opens the back-side panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using SelroVan.GameData;

public class CardUI : MonoBehaviour 
{
	public GameObject containerRoot;
	
	/// <summary>
	/// One widget group tied to a card action type; SetupActionType picks the entry whose type
	/// matches the card.
	/// </summary>
	[System.Serializable]
	public class ActionTypeUI
	{
		public enum Type
		{
			None,
			Move,
			Equip,
			Use,
		}
		
		public Type type;
		public GameObject actionUI;
		public GameObject bigHeader;
		public GameObject normalHeader;
		
		public UISprite[] sprites;
		public string[] spriteNames;

		/// <summary>
		/// Activate(true) writes spriteNames[i] into sprites[i] for each index below the shorter
		/// array length, skipping null sprites and empty names; Activate(false) leaves sprite names
		/// as they are. The actionUI object is toggled only when both arrays are empty, so an entry
		/// either swaps sprites or toggles a whole object.
		/// </summary>
		public void Activate(bool val)
		{
			if (val)
			{
				if (sprites != null && spriteNames != null)
				{
					for(int i = 0; i < sprites.Length && i < spriteNames.Length; ++i)
					{
						if (sprites[i] == null || String.IsNullOrEmpty(spriteNames[i]))
							continue;
						
						sprites[i].spriteName = spriteNames[i];
					}
				}
			}
			
			if (sprites.Length == 0 && spriteNames.Length == 0 && actionUI != null)
				actionUI.SetActive(val);
		}

		/// <summary>
		/// Only a header whose active state differs from the wanted one is touched, which keeps the
		/// big and normal headers mutually exclusive.
		/// </summary>
		public void SetUseBigHeader( bool useBigHeader )
		{
			if (bigHeader != null && bigHeader.activeSelf != useBigHeader)
			{
				bigHeader.SetActive(useBigHeader);
			}
			
			if (normalHeader != null && normalHeader.activeSelf == useBigHeader)
			{
				normalHeader.SetActive(!useBigHeader);
			}
		}
	}
	
	public List<ActionTypeUI> actionTypes;
	
	public UISprite ammoType;
	public UISprite ammoTypeBack;
	public string ammoSpritePrefix;
	public UISprite[] armorTypes;
	public string armorTypePrefix;
	public GameObject dimmer;
	public UILabel effort;
	public UILabel typeLabel;
	public UILabel nameLabel;
	public UILabel secondNameLabel;
	public UILabel descriptionLabel;
	public UILabel[] descriptionTypeDamage;
	public UILabel[] descriptionTypeDamageAndText;
	public UISprite imageBack;
	public UITexture image;
	public GameObject noActionsOverlay;
	public GameObject noAmmoOverlay;
	public UISprite rarity;
	public string raritySpritePrefix;
	public int levelWidthPerLevel;
	public int levelWidthBase;
	public UISprite levelBackground;
	public bool levelIconsRightToLeft;
	public GameObject[] levelIcons;
	public GameObject[] levelDisabledIcons;
	public GameObject bigHeader;
	public GameObject normalHeader;
	public GameObject rageFire;
	public int nameLabelToCenterDistance;
	public bool isSingleLineName;
	
	public GameObject backsied;
	public UILabel backsideInfo;
	public UILabel backsideText;
	
	public GameObject cardBackDescription;
	public UILabel cardBackDescriptionLabel;
	
	public GameObject descriptionHintRoot;
	public UIGrid descriptionHintGrid;
	public CardHintUI[] descriptionHints;
	public Vector2 descriptionHintSizeHighDPI;
	public int descriptionHintCellHeightHighDPI;

	public IListener listener;

	/// <summary>
	/// Starts true so descriptions show until SetDescriptionVisible(false) is called;
	/// SetupFrontSideDescription reads it on every text rebuild.
	/// </summary>
	private bool _isDescriptionVisible = true;

	private CardData _card;
	private bool _canRotate;
	/// <summary>
	/// Collider size captured in Awake; SetCanRotate writes it back when rotation is turned off.
	/// </summary>
	private Vector3 _oldColliderSize;
	/// <summary>
	/// When set, SetupFrontSideDescription leaves the hint icons in whatever state they already
	/// have.
	/// </summary>
	private bool _isDescriptionHintsDisabled;
	private bool _isDepleted;
	
	private UIWidget _widget;
	
	/// <summary>
	/// The collider size is captured before SetCanRotate(false) runs, because that call writes the
	/// stored size back to a BoxCollider.
	/// </summary>
	private void Awake()
	{
		if (GetComponent<Collider>() != null)
		{
			var boxCollider = GetComponent<BoxCollider>();
			
			if (boxCollider != null)
			{
				_oldColliderSize = boxCollider.size;
			}
			else
			{
				_oldColliderSize = GetComponent<Collider>().bounds.size;
			}
		}
		
		// Runs before any card is set, so only header visibility and label lookups take effect;
		// text and action setup return on the null card.
		SetUseBigHeader(false);
		
		SetCanRotate(false);
		
		// On devices needing larger UI, each hint background is resized and the grid cell height
		// raised; repositionNow makes the grid lay out its children again with the new height.
		if (DeviceInfo.NeedIncreaseUiSize() && descriptionHintGrid != null && descriptionHints.Length > 0)
		{
			foreach (var item in descriptionHints)
			{
				if (item.background != null)
				{
					item.background.width = (int)descriptionHintSizeHighDPI.x;
					item.background.height = (int)descriptionHintSizeHighDPI.y;
				}
			}
			
			descriptionHintGrid.cellHeight = descriptionHintCellHeightHighDPI;
			descriptionHintGrid.repositionNow = true;
		}
	}
	/// <summary>
	/// Turns the component off on the first frame rotation is off, so Update stops running until
	/// SetCanRotate(true) enables it again.
	/// </summary>
	void Update()
	{
		enabled = _canRotate;
	}

	/// <summary>
	/// typeLabel and effort are re-pointed to the "LabelType" and "LabelEffort" children of the
	/// chosen header, so later text writes land on the visible header.
	/// </summary>
	public void SetUseBigHeader( bool isBigHeader )
	{
		if (normalHeader != null)
			normalHeader.SetActive(!isBigHeader);
		
		if (bigHeader != null)
			bigHeader.SetActive(isBigHeader);

		var usedHeader = isBigHeader ? bigHeader : normalHeader;
		if (usedHeader != null)
		{
			typeLabel = usedHeader.transform.FindChild("LabelType").GetComponent<UILabel>();
			effort = usedHeader.transform.FindChild("LabelEffort").GetComponent<UILabel>();
		}

		// Redraws from the stored card so the newly found labels receive their text.
		SetupText(_card);
		SetupActionType(_card, bigHeader != null && bigHeader.activeSelf);
	}
	
	/// <summary>
	/// Text is rebuilt on every call, the image is reloaded when missing or when the card changes,
	/// and everything after the identity check runs only for a different card.
	/// </summary>
	public void SetCard(CardData card)
	{
		if (card == null)
			return;
		
		SetupText(card);
		
		if ((image != null && image.mainTexture == null) || card != _card)
		{
			SetupCardImage(image, card);
		}
		
		// For the same card the header, ammo, level, rarity and armor widgets were already set by
		// the earlier call.
		if (card == _card)
			return;
		
		_card = card;
		
		SetupActionType(_card, bigHeader != null && bigHeader.activeSelf);

		if (effort != null)
			effort.text = _card.effort.ToString();

		if (imageBack != null)
		{
			imageBack.spriteName = GetCardBackSpriteName(card.rarity);
		}

		if (ammoType != null && !string.IsNullOrEmpty(ammoSpritePrefix))
		{
			// Infinite-ammo weapons and non-weapons hide both the ammo icon and its back; other
			// ammo types show the prefix plus the enum name.
			if (card.weapon != null && card.weapon.ammoType != AmmoType.Infinity)
			{
				ammoTypeBack.gameObject.SetActive(true);
				ammoType.gameObject.SetActive(true);
				ammoType.spriteName =  ammoSpritePrefix + card.weapon.ammoType;
			}
			else
			{
				ammoType.gameObject.SetActive(false);
				ammoTypeBack.gameObject.SetActive(false);
			}
		}
		
		// maxLevel here is the slot count, one more than card.maxLevel: a card with maxLevel 4
		// gets five slots and a background width of levelWidthBase + 4 * levelWidthPerLevel.
		var level = card.level;
		var maxLevel = card.maxLevel + 1;
		var isShowLevel = maxLevel <= 8; // Не показываем иконки для карточек более 8 уровней
		
		if (levelBackground != null)
		{
			levelBackground.gameObject.SetActive(isShowLevel);
			levelBackground.width = levelWidthBase + (maxLevel - 1) * levelWidthPerLevel;
		}
		
		if(levelIcons != null && levelIcons.Length > 0)
		{
			// Left to right, the lit icons are the last level + 1 of the maxLevel slots: for
			// maxLevel 5 and level 2, icons 2, 3 and 4 are shown. Right to left, icons 0 through
			// level are shown, here 0, 1 and 2.
			if (!levelIconsRightToLeft)
			{
				for(var i = 0; i < levelIcons.Length; i++)
				{
					levelIcons[i].SetActive(i >= (maxLevel - (level + 1)) && i < maxLevel && isShowLevel);
				}
			}
			else
			{
				for (int i = 0; i < levelIcons.Length; i++)
				{
					levelIcons[i].SetActive(i <= level && isShowLevel);
				}
			}
		}
		
		// Disabled icons mark every slot below maxLevel, whatever the current level.
		if(levelDisabledIcons != null && levelDisabledIcons.Length > 0)
		{
			for(int i = 0; i < levelDisabledIcons.Length; i++)
			{
				levelDisabledIcons[i].gameObject.SetActive(i < maxLevel && isShowLevel);
			}
		}
		
		if (rarity != null && !string.IsNullOrEmpty(raritySpritePrefix))
		{
			rarity.spriteName = raritySpritePrefix + (int)card.rarity;
		}

		// Compatible armor indices fill the armorTypes slots in order: compatibility [true, false,
		// true] writes prefix+0 and prefix+2 into slots 0 and 1 and shows two slots. When every
		// entry is true no slot is shown. armorTypes needs at least as many slots as there are
		// true entries.
		if (armorTypes.Length > 0)
		{
			var showAll = true;
			var currArmorType = 0;
			for (int i = 0; i < card.armorCompatibility.Length; ++i)
			{ 
				showAll &= card.armorCompatibility[i];
				
				if (card.armorCompatibility[i])
				{
					armorTypes[currArmorType].spriteName = armorTypePrefix + i;
					currArmorType++;
				}
			}
			if (showAll)
				currArmorType = 0;
			for (var i = 0; i < armorTypes.Length; ++i)
			{
				UIUtils.SetActive(armorTypes[i].gameObject, i < currArmorType);
			}
		}
	}

	/// <summary>
	/// The texture is fetched from MaterialManager only when the container is empty or holds a
	/// texture with another name, so repeated calls for the same card do not reload it.
	/// </summary>
	public static void SetupCardImage(UITexture imageContainer, CardData card)
	{
		if (card == null || imageContainer == null || String.IsNullOrEmpty(card.imageName))
			return;
		
		if (imageContainer.mainTexture == null || imageContainer.mainTexture.name != card.imageName)
		{
			ClearCardImage(imageContainer);
			imageContainer.mainTexture = SingletonOneScene<MaterialManager>.Instance().GetCardTexture(card.imageName);
		}
	}

	public static void ClearCardImage(UITexture imageContainer)
	{
	}
	
	/// <summary>
	/// Hides the card image.
	/// </summary>
	public void HideCardImage()
	{
		ClearCardImage(image);
	}
	
	/// <summary>
	/// Shows the card image.
	/// </summary>
	public void ShowCardImage()
	{
		SetupCardImage(image, _card);
	}
	
	/// <summary>
	/// Forces to update text without changing card
	/// </summary>
	public void UpdateText()
	{
		SetupText(_card);
	}

	public CardData GetCard()
	{
		return _card;
	}

	public void SetDescriptionHintsVisible( bool visible )
	{
		if (descriptionHintRoot != null)
		{
			descriptionHintRoot.SetActive(visible);
			
			if (visible)
			{
				// Showing replays the root's tweens from the start through UIUtils.PlayTweens.
				UIUtils.PlayTweens(descriptionHintRoot, true, true, false, 0);
			}
		}
	}

	public void DisableDescriptionHints( bool disabled )
	{
		_isDescriptionHintsDisabled = disabled;
	}
	
	public void SetDimmed( bool isDimmed )
	{
		UIUtils.SetActive(dimmer, isDimmed);
	}

	public void SetLevelVisible(bool visible)
	{
		if(levelDisabledIcons != null)
		{
			foreach(var icon in levelDisabledIcons)
			{
				icon.SetActive(visible);
			}
		}
		
		if(levelIcons != null)
		{
			foreach(var icon in levelIcons)
			{
				icon.SetActive(visible);
			}
		}
		
		if (levelBackground != null)
		{
			levelBackground.gameObject.SetActive(visible);
		}
	}
	
	public void SetNoActions(bool isNoActions)
	{
		UIUtils.SetActive(noActionsOverlay, isNoActions);
	}
	
	public void SetNoAmmo(bool isNoAmmo, bool isPassiveEquipment = false)
	{
		UIUtils.SetActive(noAmmoOverlay, isNoAmmo);

		// The overlay's localize key switches between the passive-equipment and not-enough-ammo
		// texts.
		UILocalize localize = noAmmoOverlay.GetComponentInChildren<UILocalize>();
		if(localize != null)
			localize.key = isPassiveEquipment ? "label_passive_equipment" : "label_not_enough_ammo";
	}

	public void SetRageFireVisible(bool visible)
	{
		if (rageFire != null)
		{
			UIUtils.SetActive(rageFire, visible);
		}
	}

	/// <summary>
	/// A label is shown only when visible is true and it already has text, so empty description
	/// parts stay hidden.
	/// </summary>
	public void SetDescriptionVisible( bool visible )
	{
		_isDescriptionVisible = visible;

		if (descriptionLabel != null)
		{
			descriptionLabel.gameObject.SetActive(visible && !string.IsNullOrEmpty(descriptionLabel.text));
		}

		if (descriptionTypeDamage != null)
		{
			Array.ForEach(descriptionTypeDamage, (o) => o.gameObject.SetActive(visible && !string.IsNullOrEmpty(o.text)));
		}

		if (descriptionTypeDamageAndText != null)
		{
			Array.ForEach(descriptionTypeDamageAndText, (o) => o.gameObject.SetActive(visible && !string.IsNullOrEmpty(o.text)));
		}
	}

	/// <summary>
	/// While rotation is allowed, a BoxCollider keeps the width and height captured in Awake but
	/// gets a depth of 20; turning rotation off restores the captured size.
	/// </summary>
	public void SetCanRotate( bool val )
	{
		_canRotate = val;
		enabled = val;
		
		var collider = GetComponent<Collider>();
		if (collider == null)
			return;
		
		// Only a BoxCollider is resized; any other kind of collider is left as it is.
		var boxCollider = collider as BoxCollider;
		if (boxCollider == null)
			return;
		if (_canRotate)
		{
			boxCollider.size = new Vector3(_oldColliderSize.x, _oldColliderSize.y, 20);
		}
		else
		{
			boxCollider.size = _oldColliderSize;
		}
		
		if (val){
			Debug.Log("SetCanRotate: " + val + " : " + gameObject.name);
		}
	}

	public void ResetRotation(bool smooth = false)
	{}

	/// <summary>
	/// Takes the card as a parameter because SetCard calls this before storing a new card in _card.
	/// </summary>
	private void SetupText(CardData card)
	{
		if (card == null)
			return;

		if (typeLabel != null)
		{
			LocalizationUtils.LocalizeLabel(typeLabel, (int)card.type);
		}

		if(nameLabel != null)
		{
			LocalizationUtils.LocalizeLabel(nameLabel, card.id);
			
			if (secondNameLabel != null)
			{
				LocalizationUtils.LocalizeLabel(secondNameLabel, card.secondNameId);

				// isSingleLineName holds the current layout, so the name label moves by
				// nameLabelToCenterDistance only on a change: up when the second name becomes
				// empty, down when it gains text.
				var isNowSingleLineName = String.IsNullOrEmpty(secondNameLabel.text);
				if (isSingleLineName != isNowSingleLineName)
				{
					var localPosition = nameLabel.transform.localPosition;
					localPosition.y += (isNowSingleLineName ? 1 : -1)*nameLabelToCenterDistance;
					nameLabel.transform.localPosition = localPosition;
					isSingleLineName = isNowSingleLineName;
				}
			}
		}
		
		SetupDescription(card);
	}
	
	void SetupDescription( CardData card )
	{
		// Needs the main label and both damage label arrays; otherwise neither side's description
		// is rebuilt.
		if (descriptionLabel == null ||
		    descriptionTypeDamage == null || descriptionTypeDamage.Length == 0 ||
		    descriptionTypeDamageAndText == null || descriptionTypeDamageAndText.Length == 0)
			return;
		
		LocalizationUtils.LocalizeCardData(descriptionLabel, card, card.descriptionTemplateId);
		var text = descriptionLabel.text;

		// Text after the "[back]" marker goes to the back-side info: for "A[back]B" the front gets
		// "A" and the back gets "B".
		var posBackTextAddition = text.IndexOf("[back]");
		var textOnBackCard = string.Empty;
		if (posBackTextAddition != -1)
		{
			textOnBackCard = text.Substring(posBackTextAddition + "[back]".Length);
			text = text.Substring(0, posBackTextAddition);
		}
		
		SetupFrontSideDescription(card, text);
		SetupBackSideDescription(card, textOnBackCard);

		// The hover panel starts hidden after each rebuild until ShowBacksideInfo opens it.
		if (cardBackDescription != null)
		{
			cardBackDescription.SetActive(false);
		}
	}
	
	void SetupFrontSideDescription( CardData card, string text )
	{
		var damageText = string.Empty;
		var mainText = string.Empty;

		// A leading "&" marks a damage line: everything up to the first newline becomes damageText
		// and the rest, minus that newline, becomes mainText. "&5\nPush" gives "&5" and "Push";
		// "&5" alone gives no main text.
		if (text.StartsWith("&"))
		{
			var targetAdditionSplitter = text.IndexOf("\n");
			if (targetAdditionSplitter == -1)
			{
				targetAdditionSplitter = text.Length;
			}
			damageText = text.Substring(0, targetAdditionSplitter);
			mainText = text.Substring(damageText.Length);
			if (!string.IsNullOrEmpty(mainText))
			{
				mainText = mainText.Remove(0, 1);
			}
		}
		else
		{
			mainText = text;
		}

		var hasDamage = !string.IsNullOrEmpty(damageText);
		var hasText = !string.IsNullOrEmpty(mainText);

		// "[70372F]" and "[-]" are label color tags; main text starting with "^" and every "&" and
		// "¦" in the damage line are tinted this way.
		if (hasText && mainText.StartsWith("^"))
		{
			mainText = "[70372F]" + mainText + "[-]";
		}

		if (hasDamage)
		{
			damageText = damageText.Replace("&", "[70372F]&[-]");
			damageText = damageText.Replace("¦", "[70372F]¦[-]");
		}

		// All labels are cleared first and at most one layout is activated: the plain label for
		// text only, descriptionTypeDamage for damage only, or descriptionTypeDamageAndText for
		// both. With both parts, the second array needs at least two labels.
		descriptionLabel.gameObject.SetActive(_isDescriptionVisible && !hasDamage && hasText);
		descriptionLabel.text = String.Empty;
		
		Array.ForEach(descriptionTypeDamage, o => { o.gameObject.SetActive(_isDescriptionVisible && hasDamage && !hasText); o.text = String.Empty; });
		Array.ForEach(descriptionTypeDamageAndText, o => { o.gameObject.SetActive(_isDescriptionVisible && hasDamage && hasText); o.text = String.Empty; });

		if (hasDamage && !hasText)
		{
			descriptionTypeDamage[0].text = damageText;
		}
		else if (hasDamage && hasText)
		{
			descriptionTypeDamageAndText[0].text = damageText;
			descriptionTypeDamageAndText[1].text = mainText;
		}
		else
		{
			descriptionLabel.text = mainText;
		}

		// показываем иконки в описании в зависимости от того, какие фразы вшиты
		if (!_isDescriptionHintsDisabled)
		{
			// Hint slots are filled in order from FindHints; slots beyond the found hints are
			// hidden, and hints beyond the slot count are not shown.
			CardHintUI.HintType[] hints = CardHintUI.FindHints(card);
			
			for( int i = 0; i < descriptionHints.Length; ++i )
			{
				if( i < hints.Length )
				{
					descriptionHints[i].ShowHint( hints[i] );
				}
				else
				{
					descriptionHints[i].Hide();
				}
			}
		}
	}

	/// <summary>
	/// Lines are appended in a fixed order: range, area or single target, radius, hand use and ammo
	/// capacity, status duration, grenade, companion, then the text after "[back]", each ending in
	/// a newline.
	/// </summary>
	void SetupBackSideDescription( CardData card, string additionalText)
	{
		if (backsideInfo != null)
		{
			int minRange;
			int maxRange;
			string range;
			string info = string.Empty;
			
			if (card.MaxRange() > 0)
			{
				minRange = card.MinRange();
				maxRange = card.MaxRange();
				// A minimum of 2 and a maximum of 5 give "2 - 5"; a minimum of 0 shows only the
				// maximum.
				range = (minRange > 0) ? (minRange + " - " + maxRange) : maxRange.ToString();
				info += Localization.Get("cardbackside_distance") + ": " + range + "\n";
			}
			
			if (card.IsUse() || card.IsActiveEquip())
			{
				if (card.IsWeapon())
				{
					if (card.targetsNum == CardData.TargetsNum.All)
					{
						info += Localization.Get("cardbackside_aoe") + "\n";
					}
					else
					{
						info += Localization.Get("cardbackside_single") + "\n";
					}
				}
			}
			
			if (card.IsWeapon() && card.radius > 0)
			{
				info += Localization.Get("cardbackside_radius") + ": " + card.radius + "\n";
			}
			
			if (card.IsEquip())
			{
				info += ((card.handType == CardData.HandType.TwoHanded) ? Localization.Get("cardbackside_twohanded") :
					Localization.Get("cardbackside_onehanded")) + "\n";
			
				if (card.ammoCapacity > 0)
				{
					info += Localization.Get("cardbackside_ammocapacity") + ": " + card.ammoCapacity + "\n";
				}
			}
			else if (card.IsUse() && card.IsWeapon() && card.handType == CardData.HandType.TwoHanded)
			{
				info += Localization.Get("cardbackside_twohandedweapon") + "\n";
			}
			
			if (card.IsApplyStatus())
			{
				int statusDuration = card.GetStatusDuration();
				
				// A duration of -1 adds no line.
				if (statusDuration != -1)
				{
					info += LocalizationUtils.LocalizeText(
						"cardbackside_statusduration", statusDuration) + "\n";
				}
			}
			
			if (card.IsThrowGrenade())
			{
				info += Localization.Get("cardbackside_grenade") + "\n";
			}
			
			if (card.IsSpawnCompanion())
			{
				info += Localization.Get("cardbackside_singlewolf") + "\n";
			}

			if (additionalText.Length > 0)
			{
				info += additionalText + "\n";
			}

			backsideInfo.text = info;
		}
		
		if (backsideText != null)
		{
			LocalizationUtils.LocalizeLabel(backsideText, card.backsideTextId);
		}

		if (cardBackDescriptionLabel != null)
		{
			// The hover panel reuses the info text built above.
			cardBackDescriptionLabel.text = backsideInfo.text;
		}
	}

	public string GetBacksideInfo()
	{
		return backsideInfo != null ? backsideInfo.text : string.Empty;
	}
	
	/// <summary>
	/// Checks run Use, then Move, then Equip, so a card matching several gets the first. If no
	/// entry has that type, the entries are left as they are; otherwise all are deactivated before
	/// the match is activated with the header style.
	/// </summary>
	void SetupActionType( CardData card, bool useBigHeader )
	{
		if (card == null || actionTypes == null)
			return;
		
		var cardActionType = ActionTypeUI.Type.None;
		if (card.IsUse())
		{
			cardActionType = ActionTypeUI.Type.Use;
		}
		else if (card.IsMove())
		{
			cardActionType = ActionTypeUI.Type.Move;
		}
		else if (card.IsEquip())
		{
			cardActionType = ActionTypeUI.Type.Equip;
		}
		
		var currentActionTypeUI = actionTypes.Find(obj => { return obj.type == cardActionType; });
		if (currentActionTypeUI == null)
			return;
		
		actionTypes.ForEach( obj => { obj.Activate(false); } );

		if (currentActionTypeUI != null)
		{
			currentActionTypeUI.Activate(true);
			currentActionTypeUI.SetUseBigHeader(useBigHeader);
		}
	}
	
	private void OnCardClick()
	{
		if (listener != null)
		{
			listener.OnCardClick(this);
		}
	}
	
	public interface IListener
	{
		void OnCardClick( CardUI cardUI );
	}

	/// <summary>
	/// The UIWidget is looked up once and cached; without one the call changes nothing, including
	/// _isDepleted.
	/// </summary>
	public void SetDepleted( bool isDepleted )
	{
		if (_widget == null)
		{
			_widget = GetComponent<UIWidget>();
		}
		
		if (_widget != null)
		{
			_widget.alpha = isDepleted ? 0.7f : 1f;
			_isDepleted = isDepleted;
		}
	}

	/// <summary>
	/// The panel opens only when show is true and the back label has text, and its tweens replay
	/// each time it opens.
	/// </summary>
	public void ShowBacksideInfo(bool show = true)
	{
		if (cardBackDescription != null)
		{
			if (cardBackDescriptionLabel.text.Length > 0 && show)
			{
				cardBackDescription.SetActive(true);
				UIUtils.PlayTweens(cardBackDescription, true, true, false, 0);
			}
			else
			{
				cardBackDescription.SetActive(false);
			}
		}
	}

	public void OnMouseOver()
	{
		ShowBacksideInfo(true);
	}
	
	public void OnMouseOut()
	{
		ShowBacksideInfo(false);
	}

	/// <summary>
	/// Epic and Legendary rarities get their own back sprites; every other rarity uses the first.
	/// </summary>
	public static string GetCardBackSpriteName(CardData.Rarity rarity)
	{
		string spriteName = "card_back_01";
		
		switch (rarity)
		{
			case CardData.Rarity.Epic:
				spriteName = "card_back_02";
				break;
			case CardData.Rarity.Legendary:
				spriteName = "card_back_03";
				break;
		}
		
		return spriteName;
	}
}
