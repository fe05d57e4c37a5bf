/*
 * On start, logs the first object tagged Player, found in two different ways.
 */
using UnityEngine;
using System.Linq;

public class test : MonoBehaviour {

	void Start () {
        Debug.Log(GameObjectFindChildWithTag("Player"));
        Debug.Log(GameObjectFindChildWithTagForEach("Player"));
	}

    public GameObject GameObjectFindChildWithTag(string tag)
    {
        // Searches all active descendants at any depth, then filters out this object itself, which
        // GetComponentsInChildren also returns.
        var q = from x in GetComponentsInChildren<Transform>()
                select x.gameObject;

        var v = q.ToList<GameObject>();

        return ( from x in v
                 where x.tag == tag &&
                 x != gameObject
                 select x )
           .FirstOrDefault();
    }

    public GameObject GameObjectFindChildWithTagForEach(string tag)
    {
        // Iterating a Transform visits only direct children, so deeper tagged objects are missed
        // and null is returned when none match.
        foreach (Transform tr in transform)
        {
            if (tr.tag == tag)
            {
                return tr.gameObject;
            }            
        }
        return null;
    }

    void Update () {
	
	}
}
