/*
 * Forwards press and drag events on this object to a CardsCollection2UI that is either assigned or
 * found among its parents. _autoFind is set when the target came from, or matches, the parent
 * lookup. It makes OnEnable and each release look the parent up again.
 */
using UnityEngine;

public class DragCardsCollectionUI: MonoBehaviour
{
	public CardsCollection2UI cardsCollection2;

	private Transform _trans;

	private CardsCollection2UI _collection2;
	private bool _autoFind;

	void OnEnable()
	{
		_trans = transform;
		if(_autoFind)
		{
			FindScrollView();
		}
	}

	void FindScrollView()
	{
		CardsCollection2UI result = NGUITools.FindInParents<CardsCollection2UI>(_trans);

		if(cardsCollection2 == null)
		{
			cardsCollection2 = result;
			_autoFind = true;
		}
		else if(cardsCollection2 == result)
		{
			_autoFind = true;
		}

		_collection2 = cardsCollection2;
	}

	void Start()
	{
		FindScrollView();
	}

	void OnPress(bool pressed)
	{
		// If the target was changed from outside since the last lookup, auto-finding turns off.
		if(_autoFind && _collection2 != cardsCollection2)
		{
			_collection2 = cardsCollection2;
			_autoFind = false;
		}

		if(cardsCollection2 && enabled && NGUITools.GetActive(gameObject))
		{
			cardsCollection2.OnPress(pressed);
			
			if (!pressed && _autoFind)
			{
				cardsCollection2 = NGUITools.FindInParents<CardsCollection2UI>(_trans);
				_collection2 = cardsCollection2;
			}
		}
	}

	void OnDrag(Vector2 delta)
	{
		if(cardsCollection2 && NGUITools.GetActive(this))
		{
			cardsCollection2.OnDrag(delta);
		}
	}
}
