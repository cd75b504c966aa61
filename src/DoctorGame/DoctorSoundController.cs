/*
 * Forwards clips to DoctorGameManager's shared instance; subclasses may override the virtual
 * PlaySound.
 */
using UnityEngine;

namespace DoctorGame
{
    public class DoctorSoundController : MonoBehaviour
    {
        public virtual void PlaySound(AudioClip clip)
        {
            DoctorGameManager.instance.PlaySound(clip);
        }
    }
}
