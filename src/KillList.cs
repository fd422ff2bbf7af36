/*
 * Collects objects that other scripts queue and destroys all of them in the next Update, emptying
 * the list from the front.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillList : MonoBehaviour {
    public List<GameObject> listToKill;

#region BuiltInMethods

	void Awake () 
    {
        listToKill = new List<GameObject>();
	}

    void Update()
    {
        while (listToKill.Count > 0)
        {
            Destroy(listToKill[0]);
            listToKill.RemoveAt(0);
        }
    }

#endregion

}
