using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Keeps objects under a key for reuse: a handed-back object is deactivated, and an inactive
    /// one is handed out again before a new one is made, so one handed back twice comes out once.
    /// </summary>
    public class GameObjectPool : MonoSingleton<GameObjectPool>
    {
        private Dictionary<string, List<GameObject>> pools = new Dictionary<string, List<GameObject>>();

        public GameObject CreateObject(string key, GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (!pools.TryGetValue(key, out var pool))
            {
                pool = new List<GameObject>();
                pools.Add(key, pool);
            }
            var obj = pool.Find(p => !p.activeSelf);
            if (obj == null)
            {
                obj = Instantiate(prefab, position, rotation);
                pool.Add(obj);
            }
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            return obj;
        }

        public void MyDestroy(GameObject obj)
        {
            obj.SetActive(false);
        }
    }
}
