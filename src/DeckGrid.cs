/*
 * Orders a grid of card containers so that cards linked by IsOneOfLevelUpgrade sit together in
 * ascending level, and can pin one card id to the front. It also repositions without the panel's
 * bounds following the moved content.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SelroVan.GameData;

public class DeckGrid : UIGrid {
	private int _specialFirstCardId = -1;

	public void SetSpecialFirstCardId(int specialFirstCardId){
		_specialFirstCardId = specialFirstCardId;
		// Flags the grid so the next reposition sorts again with the new pinned id; -1 means no
		// card is pinned.
		repositionNow = true;
	}

	public override void Reposition() {
		// Unpin panel from bounding box auto update
		UIPanel panel = mPanel;
		mPanel = null;
		// let parent do repositioning
		base.Reposition();
		// moving content is completed. keep panel where it was
		mPanel = panel;
		if (mPanel != null && keepWithinPanel) {
			mPanel.ConstrainTargetToBounds(transform, false);
		}
	}

	protected override void Sort(List<Transform> list) {
		List<CardContainer> containersList = list.ConvertAll(o => o.GetComponent<CardContainer>());
		List<CardContainer> temporaryBundle = new List<CardContainer>();
		// Example: [A2, B, A1, A3] groups at i=0 into [A1, A2, A3, B]; i jumps to 2 and the loop
		// step moves on to B. Only cards related to card i join its group.
		for(int i = 0; i < containersList.Count; i++) {
			CardData cardData = containersList[i].GetCard();
			temporaryBundle.Clear();
			for(int j = i + 1; j < containersList.Count; j++) {
				CardData cardForCompare = containersList[j].GetCard();
				if(cardData.IsOneOfLevelUpgrade(cardForCompare)) {
					temporaryBundle.Add(containersList[j]);
				}
			}

			if(temporaryBundle.Count > 0) {
				temporaryBundle.Add(containersList[i]);
				temporaryBundle.Sort(delegate(CardContainer c1, CardContainer c2) { 
					return c1.GetCard().level.CompareTo(c2.GetCard().level);
				});
				temporaryBundle.ForEach(o => containersList.Remove(o));
				containersList.InsertRange(i, temporaryBundle);
				i += temporaryBundle.Count - 1;
			}
		}

		if(_specialFirstCardId != -1) {
			CardContainer firstCard = containersList.Find(o => o.GetCard().id == _specialFirstCardId);
			if(firstCard != null) {
				containersList.Remove(firstCard);
				containersList.Insert(0, firstCard);
			}
		}

		// Writes the new order back into the list passed in.
		for (int i = 0; i < containersList.Count; i++)
			list[i] = containersList[i].transform;
	}
}
