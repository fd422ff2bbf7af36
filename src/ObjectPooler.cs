using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Simple but very efficient object pooler.
/// </summary>
public class ObjectPooler : Singleton<ObjectPooler> {

    #region Fields

    /// <summary>
    /// A list of pools to create upon Start()
    /// </summary>
    [SerializeField]
    public StartupPool[] startupPools;

    /// <summary>
    /// The dictionary containing all of our pools. Spawned objects will not be in these lists.
    /// 
    /// Prefab GameObject > List of Pooled Instances
    /// </summary>
    private Dictionary<GameObject, List<GameObject>> _pooledObjects;

    /// <summary>
    /// Used for indexing what pool should be recycled into.
    /// 
    /// SpawnedInstance > Prefab GameObject
    /// </summary>
    private Dictionary<GameObject, GameObject> _spawnedObjects;

    /// <summary>
    /// Whether or not the startup pools have already been created.
    /// </summary>
    private bool _hasBeenInited;

    /// <summary>
    /// Reference to our transform component.
    /// </summary>
    private Transform _transform;

    #endregion

    #region BuiltinMethods

    /// <summary>
    /// Dictionaries are built in Awake so other objects can call CreatePool or Spawn from their
    /// Start. A call from another Awake may run before this one and find them null.
    /// </summary>
    void Awake()
    {
        this._pooledObjects = new Dictionary<GameObject, List<GameObject>>();
        this._spawnedObjects = new Dictionary<GameObject, GameObject>();
        this._transform = transform;
    }

	// Use this for initialization
	void Start () 
    {  
        // Even if our pool doesn't initialize in order, this will ensure it initializes.
        if (!_hasBeenInited)
        {
             this._hasBeenInited = true;

             // Ya, I know I could have used foreach instead, but I have good reasoning:
             // http://answers.unity3d.com/questions/10434/startup-pools-via-foreach-or-for.html
             if (startupPools != null && startupPools.Length > 0)
             {
                 // If CreatePool already made a pool for the same prefab, its startup entry does
                 // nothing, whatever numberToCreate says.
                 for (int i = 0; i < startupPools.Length; i++)
                 {
                     this.CreatePool(startupPools[i].prefab, startupPools[i].numberToCreate);
                 }
             }
        }
	}

    #endregion

    #region Public Methods

    /// <summary>
    /// Creates a pool of objects to be spawned later
    /// </summary>
    /// <param name="prefab">Prefab you wish to pool</param>
    /// <param name="initialPoolSize">The number of instances of that prefab you would like to spawn into the pool initially</param>
    public void CreatePool<T>(T prefab, int initialPoolSize) where T : Component
    {
         // A null prefab throws here, whereas the GameObject overload simply returns.
         this.CreatePool(prefab.gameObject, initialPoolSize);
    }

    /// <summary>
    /// Creates a pool of objects to be spawned later
    /// </summary>
    /// <param name="prefab">Prefab you wish to pool</param>
    /// <param name="initialPoolSize">The number of instances of that prefab you would like to spawn into the pool initially</param>
    public void CreatePool(GameObject prefab, int initialPoolSize)
    {
        // A second call for the same prefab is ignored, even with a larger size, so a pool is
        // never grown here. A size of zero or less registers an empty pool.
        if (prefab == null || _pooledObjects.ContainsKey(prefab))
        {
            return;
        }

        List<GameObject> objects = new List<GameObject>();
        this._pooledObjects.Add(prefab, objects);

         // Spawn the initial npc to have ready when the game starts
        if (initialPoolSize > 0)
        {
            // Instances cloned from an inactive prefab start inactive, so their Awake and OnEnable
            // wait until Spawn activates them. The prefab is left active afterwards, whatever its
            // state before.
            prefab.SetActive(false);

            // do all of the looping beforehand, much faster. rather than making the pool object inherit quite
            // a bit of functionality since we will be spawning them later on.
            while (objects.Count < initialPoolSize)
            {   
                GameObject instance = (GameObject)MonoBehaviour.Instantiate(prefab);

                Transform t = instance.transform;
                // Keeps the text before the first '(': "Bullet(Clone)" becomes "Bullet", and "Gun
                // (2)(Clone)" becomes "Gun ".
                t.name = t.name.Split('(')[0];  // This is used to remove the "(clone)" at the end of everything.
                t.parent = this._transform;

                objects.Add(instance);
            }

            prefab.SetActive(true);
        }
    }	

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one.
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="parent">Ignored; spawned objects stay under the pooler</param>
    /// <param name="position">The position you wish to spawn it at</param>
    /// <param name="rotation">The rotation you wish to spawn it at</param>
    /// <returns>GameObject in the position/rotation specified</returns>
    public GameObject Spawn(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
    {
        // Position and rotation are local to the pooler's transform, so they match world values
        // only while the pooler sits at the origin with no rotation or scale. A null prefab throws
        // ArgumentNullException from the dictionary lookup.
        GameObject spawnedObject = null;

        List<GameObject> pooledObjects;

        if (this._pooledObjects.TryGetValue(prefab, out pooledObjects))
        {
            if (pooledObjects.Count > 0)
            {
                // If there are inactive objects inside the pool, reactivate one
                while (spawnedObject == null && pooledObjects.Count > 0)
                {
                    // Takes from the front of the pool. Entries that compare equal to null, such
                    // as instances destroyed elsewhere, are dropped until a live one is found.
                    spawnedObject = pooledObjects[0];
                    pooledObjects.RemoveAt(0);
                }

                if (spawnedObject != null)
                {
                    this._DoSpawn(ref prefab, ref spawnedObject, position, rotation);
                    return spawnedObject;
                }
            }
        }
        else
        {
            // An unknown prefab gets an empty pool so a later Recycle of this instance has a list
            // to return to.
            pooledObjects = new List<GameObject>();
            this._pooledObjects.Add(prefab, pooledObjects);
        }

         // Spawn another instance if...
        //
        // ...there is no list of spawned npc    (if pool isn't populated at startup)
        // ...or the list has no inactive npc 
        prefab.SetActive(false);

        // Generate a new instance as we can't reuse the old.
        spawnedObject = (GameObject)GameObject.Instantiate(prefab);
        // The clone is made while the prefab is inactive, so its Awake and OnEnable run only at
        // SetActive(true) inside _DoSpawn, after position and rotation are set. Bullet's impulse
        // along forward depends on that.
        this._DoSpawn(ref prefab, ref spawnedObject, position, rotation);

        prefab.SetActive(true);
        return spawnedObject;
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one.
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="parent">Ignored; spawned objects stay under the pooler</param>
    /// <param name="position">The position you wish to spawn it at</param>
    /// <param name="rotation">The rotation you wish to spawn it at</param>
    /// <returns>the component Spawned</returns>
    public T Spawn<T>(T prefab, Transform parent, Vector3 position, Quaternion rotation) where T : Component
    {
        return this.Spawn(prefab.gameObject, parent, position, rotation).GetComponent<T>();
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one.
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="position">The position you wish to spawn it at</param>
    /// <param name="rotation">The rotation you wish to spawn it at</param>
    /// <returns>the component Spawned</returns>
    public T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
    {
        return this.Spawn(prefab.gameObject, null, position, rotation).GetComponent<T>();
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one.
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="parent">Ignored; spawned objects stay under the pooler</param>
    /// <param name="position">The position you wish to spawn it at</param>
    /// <returns>the component Spawned</returns>
    public T Spawn<T>(T prefab, Transform parent, Vector3 position) where T : Component
    {
        return this.Spawn(prefab.gameObject, parent, position, Quaternion.identity).GetComponent<T>();
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one.
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="position">The position you wish to spawn it at</param>
    /// <returns>the component Spawned</returns>
    public T Spawn<T>(T prefab, Vector3 position) where T : Component
    {
        return this.Spawn(prefab.gameObject, null, position, Quaternion.identity).GetComponent<T>();
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one.
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="parent">Ignored; spawned objects stay under the pooler</param>
    /// <returns>the component Spawned</returns>
    public T Spawn<T>(T prefab, Transform parent) where T : Component
    {
        return this.Spawn(prefab.gameObject, parent, Vector3.zero, Quaternion.identity).GetComponent<T>();
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one.
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <returns>the component Spawned</returns>
    public T Spawn<T>(T prefab) where T : Component
    {
        return this.Spawn(prefab.gameObject, null, Vector3.zero, Quaternion.identity).GetComponent<T>();
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one. Warning: This will set the rotation of the spawned object to Quaternion.identity
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="parent">Ignored; spawned objects stay under the pooler</param>
    /// <param name="position">The position you wish to spawn it at</param>
    /// <returns>GameObject in the position/rotation specified</returns>
    public GameObject Spawn(GameObject prefab, Transform parent, Vector3 position)
    {
        return this.Spawn(prefab, parent, position, Quaternion.identity);
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one.
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="position">The position you wish to spawn it at</param>
    /// <param name="rotation">The rotation you wish to spawn it at</param>
    /// <returns>GameObject in the position/rotation specified</returns>
    public GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        return this.Spawn(prefab, null, position, rotation);
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one. Warning: This will set the rotation of the spawned object to Quaternion.identity
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="parent">Ignored; spawned objects stay under the pooler</param>
    /// <returns>GameObject in the position/rotation specified</returns>
    public GameObject Spawn(GameObject prefab, Transform parent)
    {
        return this.Spawn(prefab, parent, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one. Warning: This will set the rotation of the spawned object to Quaternion.identity
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <param name="position">The position you wish to spawn it at</param>
    /// <returns>GameObject in the position/rotation specified</returns>
    public GameObject Spawn(GameObject prefab, Vector3 position)
    {
        return this.Spawn(prefab, null, position, Quaternion.identity);
    }

    /// <summary>
    /// This method will tap into the pool and spawn the first available not active object or instantiate
    /// a new one. Warning: This will set the rotation of the spawned object to Quaternion.identity
    /// </summary>
    /// <param name="prefab">The prefab you wish to get an instance of</param>
    /// <returns>GameObject in the position/rotation specified</returns>
    public GameObject Spawn(GameObject prefab)
    {
        return this.Spawn(prefab, null, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Registers the instance as spawned from the prefab, places it under the pooler at the
    /// given local position and rotation and activates it.
    /// </summary>
    /// <param name="prefab">The prefab the instance was created from</param>
    /// <param name="spawnedObject">The instance being spawned</param>
    /// <param name="position">The local position to place it at</param>
    /// <param name="rotation">The local rotation to give it</param>
    private void _DoSpawn(ref GameObject prefab, ref GameObject spawnedObject, Vector3 position, Quaternion rotation)
    {
        Transform t = spawnedObject.transform;
        // Add throws if the instance is already marked spawned. _DoRecycle moves an instance out
        // of this map as it enters the pool, so the two never hold it at once.
        _spawnedObjects.Add(spawnedObject, prefab);

        // remove (clone)
        t.name = t.name.Split('(')[0];

        // Every spawned object is parented to the pooler regardless of the parent passed to Spawn.
        t.parent = this._transform;
        t.localPosition = position;
        t.localRotation = rotation;

        spawnedObject.SetActive(true);
    }

    /// <summary>
    /// This function will find the pool for the specified object you wish to despawn from and recycle it so that it can
    /// be re-used.
    /// </summary>
    /// <typeparam name="T">Convenience method for less typing and client manageability. Only accepts Components. If you want
    /// to pass in a GameObject instead use this: ::method:: Recycle(GameObject goObj).</typeparam>
    /// <param name="obj">The object you wish to recycle.</param>
    public void Recycle<T>(T obj) where T : Component
    {
        this.Recycle(obj.gameObject);
    }

    /// <summary>
    /// This function will find the pool for the specified object you to wish to despawn from,
    /// and recycle it so it can be re-used. This is the non-generic version of the method: ::method:: Recycle<T>(T obj)
    /// </summary>
    /// <param name="obj">The object you wish to recycle.</param>
    public void Recycle(GameObject obj)
    {
        GameObject prefab;

        // Objects this pooler did not spawn, or already recycled, are left untouched, so a second
        // Recycle of the same object does nothing.
        if (_spawnedObjects.TryGetValue(obj, out prefab))
        {
            this._DoRecycle(obj, prefab);
        }
    }

    /// <summary>
    /// This function will find all spawned instances of the specified prefab and recycle them so they
    /// can be reused. This method is the generic version of the method: ::function:: RecycleAll(GameObject prefab)
    /// The instances are collected first so that none are skipped while the spawned list changes.
    /// </summary>
    /// <typeparam name="T">Convenience method for less typing and client manageability. It accepts any component. If you wish
    /// to pass in a GameObject as a parameter use: ::method:: RecycleAll(GameObject prefab)</typeparam>
    /// <param name="prefab">The object you wish to recycle all.</param>
    public void RecycleAll<T>(T prefab) where T : Component
    {
        this.RecycleAll(prefab.gameObject);
    }

    /// <summary>
    /// This function will find all spawned instances of the specified prefab and recycle them so they
    /// can be reused. This method is the non-genric version of the method: ::function:: RecycleAll<T>(T prefab)
    /// The instances are collected first so that none are skipped while the spawned list changes.
    /// </summary>
    /// <param name="prefab">The object you wish to recycle all.</param>
    public void RecycleAll(GameObject prefab)
    {
        var results = new List<GameObject>();

        foreach (KeyValuePair<GameObject, GameObject> obj in this._spawnedObjects)
        {
            if (obj.Value == prefab)
            {
                results.Add(obj.Key);
            }
        }
        
        // Recycle removes entries from _spawnedObjects, which would throw
        // InvalidOperationException if done inside the foreach above.
        results.ForEach((obj) => { this.Recycle(obj); });
    }

    /// <summary>
    /// This function will recycle all spawned objects and set them to inactive.
    /// The instances are collected first so that none are skipped while the spawned list changes.
    /// </summary>
    public void RecycleAll()
    {
        List<GameObject> results = new List<GameObject>();

        results.AddRange(this._spawnedObjects.Keys);

        results.ForEach((obj) => { this.Recycle(obj); });
    }

    /// <summary>
    /// Internal method used to remove the object from the spawned list and place it back into the
    /// pool for use later
    /// </summary>
    private void _DoRecycle(GameObject obj, GameObject prefab)
    {
        // The key is always present: Spawn registers the pool before handing out any instance, and
        // DestroyPooled clears a list without removing it. Recycled objects join the back and
        // Spawn takes from the front, so the longest idle instance is reused first.
        this._pooledObjects[prefab].Add(obj);
        this._spawnedObjects.Remove(obj);
        obj.transform.parent = this._transform;
        // Deactivation comes last, so OnDisable sees the object already back in the pool and under
        // the pooler.
        obj.SetActive(false);
    }


    public bool IsSpawned(GameObject obj)
    {
        // True only between Spawn and Recycle; instances sitting in a pool return false.
        return this._spawnedObjects.ContainsKey(obj);
    }

    /// <summary>
    /// Gets the number of objects currently spawned.
    /// </summary>
    public int GetNumberActive<T>(T prefab) where T : Component
    {
        return this.GetNumberActive(prefab.gameObject);
    }

    /// <summary>
    /// Gets the number of objects currently spawned from the specified prefab.
    /// </summary>
    /// <param name="prefab">the prefab you wish to check - can be a monobehaour or a gameobject</param>
    public int GetNumberActive(GameObject prefab)
    {
        // Counts instances marked spawned, not ones with activeSelf set, so an instance
        // deactivated without Recycle still counts. The cost grows with all spawned objects, not
        // just this prefab's.
        int results = 0;

        var query = (from obj in this._spawnedObjects
                     where obj.Value == prefab
                     select obj);

        if (query != null)
        {
            results = query.Count();
        }

        return results;
    }

    /// <summary>
    /// This will return a list of objects that are active for the specified prefab
    /// </summary>
    /// <param name="prefab">The prefab you wish to check - can be a MonoBehaviour or a gameobject</param>
    public List<GameObject> GetListOfActive<T>(T prefab) where T : Component
    {
        return this.GetListOfActive(prefab.gameObject);
    }

    /// <summary>
    /// This will return a list of objects that are active for the specified prefab
    /// </summary>
    /// <param name="prefab">The prefab you wish to check - can be a monobehaviour or gameobject</param>
    public List<GameObject> GetListOfActive(GameObject prefab)
    {
        // Builds a new list on each call; changing it does not affect the pooler.
        var results = new List<GameObject>();

        var query = (from obj in this._spawnedObjects
                     where obj.Value == prefab
                     select obj);

        if (query != null)
        {
            foreach (KeyValuePair<GameObject, GameObject> obj in query)
            {
                results.Add(obj.Key);
            }
        }

        return results;
    }

    public void DestroyPooled(GameObject prefab)
    {
        List<GameObject> pool;

        // Destroys only idle instances. Spawned ones are untouched and the empty pool stays
        // registered, so a later Spawn instantiates fresh. Destroy takes effect at frame end.
        if (_pooledObjects.TryGetValue(prefab, out pool))
        {
            pool.ForEach((obj) => { Destroy(obj); });
            pool.Clear();
        }
    }

    public void DestroyPooled<T>(T prefab) where T : Component
    {
        this.DestroyPooled(prefab.gameObject);
    }

    /// <summary>
    /// Will recycle and destory all objects in the pool. Use this if you know you will
    /// not be using a specific prefab anymore.
    /// </summary>
    /// <param name="prefab">prefab</param>
    public void DestroyAll(GameObject prefab)
    {
        // Recycling first moves spawned instances into the pool so DestroyPooled destroys them
        // too; swapping the calls would leave them alive.
        this.RecycleAll(prefab);
        this.DestroyPooled(prefab);
    }

    /// <summary>
    /// Will recycle and destory all objects in the pool. Use this if you know you will
    /// not be using a specific prefab anymore.
    /// </summary>
    /// <typeparam name="T">prefab</typeparam>
    public void DestroyAll<T>(T prefab) where T : Component
    {
        this.DestroyAll(prefab.gameObject);
    }

    #endregion

    #region Helper Classes

    /// <summary>
    /// Serializable so startupPools can be filled in from the inspector.
    /// </summary>
    [System.Serializable]
    public class StartupPool
    {
        public GameObject prefab;
        public int numberToCreate;
    }
	#endregion

}
