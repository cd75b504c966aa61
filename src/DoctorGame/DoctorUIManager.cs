/*
 * Keeps inspector-assigned references to the doctor game's buttons, texts and panels in a
 * scene-wide singleton, and plays the click clip through DoctorGameManager.
 */
using Common;
using UnityEngine;
using UnityEngine.UI;

namespace DoctorGame
{
    public class DoctorUIManager : MonoSingleton<DoctorUIManager>
    {
        [Header("UI物品")]
        public Button btn_Start;
        public Button btn_Over;
        public Button btn_GoToBack;
        public Button btn_GoToFront;
        public Button btn_Shake;
        public GameObject diseaseTextObj;
        public Text diseaseText;
        public GameObject resultPanel;
        public Text happyCount;
        public GameObject itemNamePanel;


        /// <summary>
        /// The clip that PlayClickSound passes to DoctorGameManager.
        /// </summary>
        public AudioClip btn_Click;
        public void PlayClickSound()
        {
            DoctorGameManager.instance.PlaySound(btn_Click);
        }
    }
}
