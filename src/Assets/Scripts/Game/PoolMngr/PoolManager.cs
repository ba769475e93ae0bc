/*
 * Keeps reusable GameObject instances so they are switched on and off instead of created and
 * destroyed. Start instantiates each PoolItem's count of its prefab and pushes them into a linked
 * list for that item's key. Pull takes the oldest queued instance, places it and activates it, or
 * instantiates a new one when the list is empty. Push resets an instance and queues it again. Keys
 * come from the prefab's tag, or from its name when the tag is unusable, so Start must have run
 * before Pull or Push can find a key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Calretro.Game.PoolMngr;

public class PoolManager : MonoBehaviour {

	/// <summary>
	/// Inspector entry that pairs a prefab with how many copies Start creates; Pull raises count
	/// each time it must instantiate an extra copy.
	/// </summary>
	[Serializable]
	public class PoolItem{
		public GameObject prefab;
		public int count;

		[HideInInspector]
		public string groupName;
		[HideInInspector]
		public int listIndex;
	}

    /// <summary>
    /// Set by the first PoolManager to run Awake; later instances leave it untouched.
    /// </summary>
    public static PoolManager Instance { get; private set; }

    public PoolItem[] items;

    [HideInInspector]
    public string[] groups;
    [HideInInspector]
    public bool[] groupsView;

	/// <summary>
	/// Maps a pool key to a LinkedList of inactive instances waiting to be pulled.
	/// </summary>
	private Hashtable itemList = new Hashtable();

	private Transform poolList;

	/// <summary>
	/// Maps a pool key to its PoolItem, which Pull uses to instantiate more copies once the list
	/// runs dry.
	/// </summary>
	private Hashtable prefabsList = new Hashtable();

    /// <summary>
    /// Becomes true only after Start has filled every list.
    /// </summary>
    public bool IsActive { get; private set; }

    public void Awake(){
        if (Instance == null)
        {
            Instance = this;

            // Every pooled instance is parented under this object, which lets Reset find them by
            // walking its children.
            poolList = transform;

            IsActive = false;
        }
    }

	public void Start () {

        LinkedList<GameObject> list;
		GameObject tmpObj = null;
		PoolItem item = null;

        string tag;

		for (int i = 0; i < items.Length; i++) {
			item = items[i];

			list = new LinkedList<GameObject>();

            // Key rule shared with Push and Pull: use the tag unless it is null, "Untagged" or
            // shorter than 2 characters, otherwise use the prefab name. A prefab tagged "Enemy" is
            // keyed "Enemy"; an untagged prefab named "Bullet" is keyed "Bullet".
            tag = item.prefab.tag;
            if (tag == null || tag == "Untagged" || tag.Length < 2)
            {
                tag = item.prefab.name;
            }

            // When two items resolve to the same key, only the first item's PoolItem and list are
            // kept, and the second item's copies are still pushed into that list.
            if (!prefabsList.ContainsKey(tag))
            {
                prefabsList.Add(tag, item);

                itemList.Add(tag, list);
            }

			for (int c = 0; c < items[i].count; c++) {
				tmpObj = GameObject.Instantiate(items[i].prefab );
				// Replacing the instance name with the prefab name drops the "(Clone)" suffix
				// Instantiate adds, so Push(GameObject) on an untagged instance resolves to the
				// same key.
				tmpObj.name = items[i].prefab.name;

                Push(tag, tmpObj);
			}
		}

        IsActive = true;
	}

    /// <summary>
    /// Sends every active child back into its pool. Inactive children are skipped because Push
    /// leaves queued instances inactive, so they are already in their lists.
    /// </summary>
    public void Reset(){
        GameObject tmpObj;
        foreach (Transform t in transform)
        {
            tmpObj = t.gameObject;
            if (tmpObj.activeSelf)
            {
                Push(tmpObj);
            }          
        }
    }

    /// <summary>
    /// Null is ignored. Other objects are keyed by the same tag-or-name rule as Start, and a key
    /// that Start never registered makes the private Push throw ArgumentException.
    /// </summary>
    public void Push(GameObject prefab){
        if (prefab == null)
        {
            return;
        }

        string tag = prefab.tag;

        if (tag == null || tag == "Untagged" || tag.Length < 2)
        {
            Push(prefab.name, prefab);
        }
        else
        {
            Push(tag, prefab);
        }
    }

    public GameObject Pull(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if (prefab == null)
        {
            return null;
        }

        string tag = prefab.tag;

        if (tag == null || tag == "Untagged" || tag.Length < 2)
        {
            return Pull(prefab.name, position, rotation);
        }
        else
        {
            return Pull(tag, position, rotation);
        }
    }

    /// <summary>
    /// A key with no entry makes the Hashtable lookup return null, so the type test fails, an error
    /// is logged and null is returned.
    /// </summary>
    public GameObject Pull(string tag, Vector3 position, Quaternion rotation)
    {

        if (!(itemList[tag] is LinkedList<GameObject>))
        {
            Debug.LogError(string.Format("PoolManager: Pull - there is no object in the list [{0}]", tag));
            return null;
        }

        LinkedList<GameObject> objects = (LinkedList<GameObject>)itemList[tag];

        GameObject tmpObj = null;
        // Push appends at the end and Pull takes from the front, so instances are reused in the
        // order they were returned.
        LinkedListNode<GameObject> node = objects.First;

        if (node != null)
        {
            objects.Remove(node);
            node.Value.transform.position = position;
            node.Value.transform.rotation = rotation;
            node.Value.SetActive(true);
            tmpObj = node.Value;
        }
        else
        {
            // The list is empty, so a new copy is made. It is named after the key, parented under
            // the pool so Reset can reach it, and gets no SetActive call, so it keeps the prefab's
            // active state.
            PoolItem item = (PoolItem)prefabsList[tag];
            GameObject obj = GameObject.Instantiate(item.prefab);
            obj.name = tag;
            item.count ++;

            obj.transform.parent = transform;
            obj.transform.position = position;
            obj.transform.rotation = rotation;

            tmpObj = obj;
        }

        return tmpObj;
    }

    /// <summary>
    /// Shared by Start, Reset and Push(GameObject). RestoreOnPool runs first, while the object is
    /// still active. The object is then reparented under the pool, its transform is zeroed,
    /// Rigidbody or Rigidbody2D motion is stopped and put to sleep, and only then is it deactivated
    /// and queued.
    /// </summary>
    private void Push(string tag, GameObject prefab)
    {
        if (!(itemList[tag] is LinkedList<GameObject>)){
            throw new ArgumentException(string.Format("{0}.Push( name: [{1}] it does not contain in pool list )", Instance.GetType().Name, tag));
        }

        RestoreOnPool restore = prefab.GetComponent<RestoreOnPool>();
        if (restore != null) { 
            restore.OnRestoreUnit();
        }

        LinkedList<GameObject> objects = (LinkedList<GameObject>)itemList[tag];

        prefab.transform.parent = poolList;
        prefab.transform.position = Vector3.zero;
        prefab.transform.rotation = Quaternion.identity;

        if (prefab.GetComponent<Rigidbody>() != null)
        {
            prefab.GetComponent<Rigidbody>().velocity = Vector3.zero;
            prefab.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            prefab.GetComponent<Rigidbody>().Sleep();
        }

        if (prefab.GetComponent<Rigidbody2D>() != null)
        {
            prefab.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            prefab.GetComponent<Rigidbody2D>().angularVelocity = 0;
            prefab.GetComponent<Rigidbody2D>().Sleep();
        }

        prefab.SetActive(false);
        objects.AddLast(prefab);
    }
}
