// Stand-in for EZObjectPools (the real package is not on this machine): a small pool of copies of a template object,
// kept under the pool; an inactive copy is free. Only the members the game calls.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        /// <summary>The object the pool makes copies of.</summary>
        public GameObject Template;

        readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>A free copy (a new one from the template when none is free), placed and activated; false if the
        /// pool has no template.</summary>
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            objects.RemoveAll(o => o == null);
            obj = objects.Find(o => !o.activeSelf);
            if (obj != null)
            {
                obj.transform.position = pos;
                obj.transform.rotation = rot;
            }
            else
            {
                if (Template == null) return false;
                obj = Instantiate(Template, pos, rot, transform);
                objects.Add(obj);
            }
            obj.SetActive(true);
            return true;
        }
    }
}
