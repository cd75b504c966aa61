/*
 * Plays the ice sound for any CureItem entering the cup's 2D trigger and returns that object to
 * the pool; other colliders are ignored.
 */
using Common;
using UnityEngine;
namespace DoctorGame
{
    public class DoctorGameCup : MonoSingleton<DoctorGameCup>
    {
        public Transform dropPoint;

        public AudioClip sound_Ice;
        private void OnTriggerEnter2D(Collider2D collision)
        {
            var cItem = collision.GetComponent<CureItem>();
            if (cItem == null)
                return;

            DoctorGameManager.instance.PlaySound(sound_Ice);
            GameObjectPool.instance.MyDestroy(cItem.gameObject);
        }
    }
}
