// Stand-in for the EZ Object Pools plug-in's EZObjectPool component: a fixed pool of inactive
// copies of a template, handed out by TryGetNextObject.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize = 10;

        List<GameObject> pool = new List<GameObject>();
        bool filled;

        void Start()
        {
            Fill();
        }

        void Fill()
        {
            if (filled)
            {
                return;
            }
            filled = true;
            for (int i = 0; i < PoolSize; i++)
            {
                GameObject copy = Instantiate(Template);
                copy.transform.SetParent(transform, false);
                copy.SetActive(false);
                pool.Add(copy);
            }
        }

        // Activates a free (inactive) copy at pos/rot; false with obj null when none is free.
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            Fill();
            foreach (GameObject candidate in pool)
            {
                if (candidate != null && !candidate.activeSelf)
                {
                    candidate.transform.position = pos;
                    candidate.transform.rotation = rot;
                    candidate.SetActive(true);
                    obj = candidate;
                    return true;
                }
            }
            obj = null;
            return false;
        }
    }
}
