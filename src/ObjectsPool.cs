/*
 * Recycles instances of a prefab, which may be a GameObject or a component on one. The constructor
 * makes a container object under the given transform, with that transform's layer, and fills the
 * queue with inactive copies. Get hands out a copy and activates it, creating a new one when the
 * queue is empty. Return deactivates an instance and puts it back under the container and its
 * layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectsPool<T> where T : UnityEngine.Object
{
	private readonly T _prefab;

	private readonly Queue<T> _pool = new Queue<T>();

	private readonly GameObject _gameObjectsContainer;

	private readonly bool _isComponent;

	public ObjectsPool(Transform whereToStoreContainer, int size, T prefab)
	{
		_isComponent = typeof(T).IsSubclassOf(typeof(Component));
		_gameObjectsContainer = new GameObject("_gameObjectsPool_" + prefab.name);
		Utils.ParentTo(_gameObjectsContainer, whereToStoreContainer);
		_gameObjectsContainer.layer = whereToStoreContainer.gameObject.layer;
		_prefab = prefab;
		for (int i = 0; i < size; i++)
		{
			this._pool.Enqueue(this.CreateNew());
		}
	}

	public T Get()
	{
		if (this._pool.Count == 0)
		{
			this._pool.Enqueue(this.CreateNew());
		}
		// Get leaves the instance parented under the container, so placing it elsewhere is up to
		// the caller.
		T instance = this._pool.Dequeue();
		this.GetGameObject(instance).SetActive(true);
		return instance;
	}

	public void Return(T instance)
	{
		// Guards against double returns, which would let Get hand out the same instance twice. The
		// check scans the whole queue.
		if (this._pool.Contains(instance))
		{
			UnityEngine.Debug.LogError("Attemt to return instance already in pool");
			return;
		}
		GameObject gameObject = this.GetGameObject(instance);
		gameObject.SetActive(false);
		gameObject.transform.parent = this._gameObjectsContainer.transform;
		Utils.SetLayerRecursively(gameObject, this._gameObjectsContainer.layer);
		this._pool.Enqueue(instance);
	}

	private T CreateNew()
	{
		T instance = UnityEngine.Object.Instantiate<T>(this._prefab);
		GameObject gameObject = this.GetGameObject(instance);
		gameObject.SetActive(false);
		gameObject.transform.parent = this._gameObjectsContainer.transform;
		Utils.SetLayerRecursively(gameObject, this._gameObjectsContainer.layer);
		return instance;
	}

	private GameObject GetGameObject(T instance)
	{
		UnityEngine.Object unityObject = instance;
		return (!this._isComponent) ? ((GameObject)((object)unityObject)) : ((UnityEngine.Component)((object)unityObject)).gameObject;
	}
}
