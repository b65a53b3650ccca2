/*
 * Game button that shows only the decoration objects of its configured armor type and hides the
 * other two groups once, in Start.
 */
using UnityEngine;
using static SelroVan.GameData.AccountData;

public class ArmorClassButtonUI : GameButtonUI {
	public GameObject[] powerArmorObjects;
	public GameObject[] scoutObjects;
	public GameObject[] terminatorObjects;
	public ArmorType armorType;
	
	public ObjectReference armorLock;

	public void Start() {
		// The list position is compared with the armor type's numeric value, so the order here
		// must follow that numbering: a type with value 1 shows terminatorObjects and hides the
		// power armor and scout objects.
		var objectsLists = new GameObject[][] {
			powerArmorObjects,
			terminatorObjects,
			scoutObjects
		};
		for (int listIndex = 0; listIndex < objectsLists.Length; listIndex++) {
			var currentList = objectsLists [listIndex];
			foreach (var gameObject in currentList) {
				UIUtils.SetActive(gameObject, listIndex == (int)armorType);
			}
		}
	}
	
}
