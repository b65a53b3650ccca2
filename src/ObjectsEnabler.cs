/*
 * Rebuilds which objects are shown. OnActivate first hides every object in allTheObjects. Each
 * EnablerSet then turns on its objectsToEnable if all its non-null visibleTriggers are active in
 * the hierarchy and none of its invisibleTriggers are.
 */
using System;
using UnityEngine;

public class ObjectsEnabler : MonoBehaviour
{
	[Serializable]
	public class EnablerSet
	{
		public GameObject[] visibleTriggers;

		public GameObject[] invisibleTriggers;

		public GameObject[] objectsToEnable;
	}

	public ObjectsEnabler.EnablerSet[] elements;

	public GameObject[] allTheObjects;

	public void OnActivate()
	{
		// Triggers are read after the hide pass, so a trigger that is also listed in allTheObjects
		// counts as inactive.
		HideAllTheObjects();
		ShowChosen();
	}

	private void HideAllTheObjects()
	{
		for (int i = 0; i < allTheObjects.Length; i++)
		{
			if (allTheObjects[i] != null)
			{
				UIUtils.SetActive(allTheObjects[i], false, false);
			}
		}
	}

	private void ShowChosen()
	{
		// Sets run in array order, so objects enabled by one set can satisfy or block the triggers
		// of a later set. An empty trigger array never blocks its set.
		for (int i = 0; i < elements.Length; i++)
		{
			ObjectsEnabler.EnablerSet enablerSet = elements[i];
			if (enablerSet != null)
			{
				bool shouldShow = true;
				for (int j = 0; j < enablerSet.visibleTriggers.Length; j++)
				{
					if (enablerSet.visibleTriggers[j] != null && !enablerSet.visibleTriggers[j].activeInHierarchy)
					{
						shouldShow = false;
						break;
					}
				}
				if (shouldShow)
				{
					for (int k = 0; k < enablerSet.invisibleTriggers.Length; k++)
					{
						if (enablerSet.invisibleTriggers[k] != null && enablerSet.invisibleTriggers[k].activeInHierarchy)
						{
							shouldShow = false;
							break;
						}
					}
				}
				if (shouldShow)
				{
					for (int l = 0; l < enablerSet.objectsToEnable.Length; l++)
					{
						UIUtils.SetActive(enablerSet.objectsToEnable[l], true, false);
					}
				}
			}
		}
	}
}
