/*
 * Drives the doctor game loop with coroutines: it loads the patient, disease and item tables from
 * JSON, opens the doors, brings patients in, moves the player and camera between the front and
 * back rooms, and sends patients away. OpenDoor starts the chain PatientCome, WaitForNextPatient,
 * CreatePatient, PatientComeIn. After scoring, PatientReaction starts PatientLeave, which ends by
 * calling PatientCome again, so patients keep arriving until CloseDoor clears isHospitalOpen.
 * isReadyToMeet gates the back-room trip and closing, isMoving marks camera pans, and
 * DoctorCureObjectManager.cureItemReady decides whether returning to the front feeds the patient.
 */
using Common;
using LitJson;
using JalroFen.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace DoctorGame
{
    public class DoctorGameManager : MonoSingleton<DoctorGameManager>
    {
        [Header("场景相关物品")]
        public Transform door_L;
        public Transform door_R;

        public SpriteRenderer render_Player;
        public SpriteRenderer render_Patient;
        /// <summary>
        /// Shown on a full match and hidden when the patient has walked out.
        /// </summary>
        public GameObject happyParticle;

        public Animator _playerAnimator;
        public Animator _patientAnimator;

        /// <summary>
        /// Set by CreatePatient and cleared at the end of PatientLeave; DoctorCureObjectManager
        /// reads currentDisease for spawning and scoring.
        /// </summary>
        public PatientData currentPatient;
        public DiseaseData currentDisease;

        [Header("音乐音效")]
        public AudioSource audioSource;
        public AudioClip sound_Happy1;
        public AudioClip sound_Happy2;
        public AudioClip sound_Happy3;
        public AudioClip sound_NoHappy;

        [Header("当前数据")]
        public float patientSpeed = 2f;
        public float playerSpeed = 2f;
        public float doorSpeed = 2f;

        /// <summary>
        /// A patient picked now is left out of the next three CreatePatient calls and can be picked
        /// on the fourth.
        /// </summary>
        private int patientCoolDown = 3;
        /// <summary>
        /// True once the patient has arrived and the disease text is shown; GoToBack and CloseDoor
        /// need it.
        /// </summary>
        private bool isReadyToMeet;
        /// <summary>
        /// Local x each door slides to when open; it is also the starting height of the result
        /// panel.
        /// </summary>
        private float doorMoveDistance = 1080f;
        /// <summary>
        /// Set by OpenDoor and cleared by CloseDoor; PatientCome checks it to keep or stop the
        /// patient loop.
        /// </summary>
        private bool isHospitalOpen;
        [HideInInspector]
        public bool isMoving;

        [Header("配置信息")]
        public List<PatientData> PatientDataList = new List<PatientData>();
        public List<DiseaseData> DiseaseDataList = new List<DiseaseData>();
        public List<ItemData> ItemDataList = new List<ItemData>();

        private string patientJsonPath;
        private string diseaseJsonPath;
        private string itemJsonPath;

        void Awake()
        {
            // Paths under StreamingAssets, read in Start.
            patientJsonPath = Application.streamingAssetsPath + "/TableConfig/PatientData.json";
            diseaseJsonPath = Application.streamingAssetsPath + "/TableConfig/DiseaseData.json";
            itemJsonPath = Application.streamingAssetsPath + "/TableConfig/ItemData.json";
        }

        void Start()
        {
            InitPatientConfig();
        }
        void InitPatientConfig()
        {
            PatientDataList.Clear();
            string jsonStr = LoadHelper.Instance.ReadJsonData(patientJsonPath);
            // Sprite and clip fields are filled after deserialization from the matching name
            // fields.
            PatientDataList = JsonMapper.ToObject<List<PatientData>>(jsonStr);
            foreach (PatientData item in PatientDataList)
            {
                // One sprite per texture name. Index 0 is shown on arrival and index 1 on a
                // reaction of 0.5 or more, so each patient needs at least two names.
                item.textureObj = new Sprite[item.textureName.Length];
                for (int i = 0; i < item.textureName.Length; i++)
                {
                    item.textureObj[i] = Resources.Load<Sprite>("Texture/Hospital/Patient/" + item.textureName[i]);
                }
                // An empty name leaves the clip null; PatientComeIn then skips the sound and
                // PatientReaction falls back to sound_Happy3.
                if (!string.IsNullOrEmpty(item.happySoundName))
                {
                    item.happySound = Resources.Load<AudioClip>("Sound/" + item.happySoundName);
                }
                if (!string.IsNullOrEmpty(item.showUpSoundName))
                {
                    item.showUpSound = Resources.Load<AudioClip>("Sound/" + item.showUpSoundName);
                }
                // Every patient starts eligible.
                item.coolRemain = 0;
            }
            DiseaseDataList.Clear();
            string jsonStr2 = LoadHelper.Instance.ReadJsonData(diseaseJsonPath);
            DiseaseDataList = JsonMapper.ToObject<List<DiseaseData>>(jsonStr2);

            ItemDataList.Clear();
            string jsonStr3 = LoadHelper.Instance.ReadJsonData(itemJsonPath);
            ItemDataList = JsonMapper.ToObject<List<ItemData>>(jsonStr3);
            foreach (ItemData item in ItemDataList)
            {
                item.icon = Resources.Load<Sprite>("Texture/Pixel_Mart/" + item.iconName);
            }
        }
        public virtual void OpenDoor()
        {
            // Turns the patient loop on and resets the session score before the doors move.
            isHospitalOpen = true;
            DoctorCureObjectManager.instance.currentScore = 0;
            StartCoroutine(DoorMove(OpenOrClose.Open));
        }
        public virtual void CloseDoor()
        {
            // Closing is refused until a patient is in place, while the camera pans, or once a
            // potion is ready.
            if (!isReadyToMeet || isMoving || DoctorCureObjectManager.instance.cureItemReady)
            {
                return;
            }
            // These are cleared before PatientLeave starts, so a second close is refused and the
            // PatientCome call at its end returns instead of bringing another patient.
            isHospitalOpen = false;
            isReadyToMeet = false;
            StartCoroutine(DoorMove(OpenOrClose.Close));
            StartCoroutine(PatientLeave());
        }
        IEnumerator DoorMove(OpenOrClose sta)
        {
            switch (sta)
            {
                case OpenOrClose.Open:
                    DoctorUIManager.instance.btn_Start.gameObject.SetActive(false);
                    // Eased opening: with distance 1080, doorSpeed 2 and a 0.02 s step, the first
                    // step moves about 43 units, and the loop stops within 10 units, after which
                    // the positions snap.
                    while (doorMoveDistance - door_R.localPosition.x >= 10)
                    {
                        float speed = (doorMoveDistance - door_R.localPosition.x) * doorSpeed * Time.deltaTime;
                        door_R.localPosition += speed * transform.right;
                        // The left door mirrors the right.
                        door_L.localPosition += speed * transform.right * -1;
                        yield return new WaitForFixedUpdate();
                    }
                    door_R.localPosition = new Vector3(doorMoveDistance, 0, 0);
                    door_L.localPosition = new Vector3(-doorMoveDistance, 0, 0);
                    // The doors are hidden once open and shown again before closing.
                    door_R.gameObject.SetActive(false);
                    door_L.gameObject.SetActive(false);
                    // The first patient is requested only after the doors are fully open.
                    PatientCome();
                    break;
                case OpenOrClose.Close:
                    door_R.gameObject.SetActive(true);
                    door_L.gameObject.SetActive(true);
                    DoctorUIManager.instance.btn_GoToBack.gameObject.SetActive(false);
                    // Eased closing toward x 0; the doors snap shut once within 10 units.
                    while (door_R.localPosition.x > 10)
                    {
                        float speed = door_R.localPosition.x * doorSpeed * Time.deltaTime;
                        door_R.localPosition -= speed * transform.right;
                        door_L.localPosition -= speed * transform.right * -1;
                        yield return new WaitForFixedUpdate();
                    }
                    door_R.localPosition = new Vector3(0, 0, 0);
                    door_L.localPosition = new Vector3(0, 0, 0);
                    // The result panel starts one door distance above and eases down at twice its
                    // remaining height per second.
                    DoctorUIManager.instance.resultPanel.transform.localPosition = new Vector3(0, doorMoveDistance, 0);
                    DoctorUIManager.instance.resultPanel.SetActive(true);
                    DoctorUIManager.instance.happyCount.text = ((int)DoctorCureObjectManager.instance.currentScore).ToString();
                    while (DoctorUIManager.instance.resultPanel.transform.localPosition.y > 0.1f)
                    {
                        DoctorUIManager.instance.resultPanel.transform.localPosition -= DoctorUIManager.instance.resultPanel.transform.localPosition.y * 2f * Time.deltaTime * transform.up;
                        yield return new WaitForFixedUpdate();
                    }
                    // The start button returns only after the panel settles, so a new opening
                    // cannot begin mid-close.
                    DoctorUIManager.instance.btn_Start.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
        public virtual void PatientCome()
        {
            // Stops the loop once CloseDoor has run.
            if (!isHospitalOpen)
            {
                return;
            }
            StartCoroutine(WaitForNextPatient());
        }
        IEnumerator WaitForNextPatient()
        {
            // Random pause of 0 to 0.5 s before the next patient.
            float countDown = Random.Range(0f, 0.5f);
            float startTime = Time.time;
            while (Time.time - startTime < countDown)
            {
                yield return new WaitForFixedUpdate();
            }
            CreatePatient();
        }
        void CreatePatient()
        {
            //显示病人
            List<PatientData> coolDownPatient = new List<PatientData>();
            // Eligible patients are collected before cooldowns tick down, so a patient at 1 is
            // still left out this time.
            coolDownPatient = PatientDataList.FindAll(item => item.coolRemain == 0);
            foreach (PatientData item in PatientDataList)
            {
                if (item.coolRemain > 0)
                {
                    item.coolRemain--;
                }
            }
            int index = Random.Range(0, coolDownPatient.Count);
            currentPatient = coolDownPatient[index];
            render_Patient.sprite = currentPatient.textureObj[0];
            // The chosen patient's cooldown is set after the decrement, so this call does not
            // reduce it.
            currentPatient.coolRemain = patientCoolDown;
            //随机生成病人病状
            if (currentPatient.defaultDesease == null || currentPatient.defaultDesease.Length == 0)
            {
                // Patients without default diseases get a random non-special disease; special
                // diseases are reached only through a patient's own list.
                List<DiseaseData> normalDiseasePatient = DiseaseDataList.FindAll(p => !p.isSpecial);
                index = Random.Range(0, normalDiseasePatient.Count);
                currentDisease = normalDiseasePatient[index];
            }
            else
            {
                // Otherwise one of the patient's listed disease ids is chosen uniformly and looked
                // up by id.
                int diseaseIndex = Random.Range(0, currentPatient.defaultDesease.Length);
                currentDisease = DiseaseDataList.Find(p => p.diseaseId == currentPatient.defaultDesease[diseaseIndex]);
            }
            StartCoroutine(PatientComeIn());
        }
        IEnumerator PatientComeIn()
        {
            _patientAnimator.SetBool("IsWalking", true);
            // Walks in along the manager's right axis until the parent's local x reaches 0.1, with
            // no snap afterwards.
            while (render_Patient.transform.parent.localPosition.x < 0.1f)
            {
                render_Patient.transform.parent.position += transform.right * patientSpeed * Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            _patientAnimator.SetBool("IsWalking", false);
            if (currentPatient.showUpSound != null)
            {
                PlaySound(currentPatient.showUpSound);
            }
            // Half-second pause after arrival before the disease text and buttons appear.
            yield return new WaitForSeconds(0.5f);
            DoctorUIManager.instance.diseaseTextObj.SetActive(true);
            DoctorUIManager.instance.btn_GoToBack.gameObject.SetActive(true);
            DoctorUIManager.instance.btn_Over.gameObject.SetActive(true);
            DoctorUIManager.instance.diseaseText.text = currentDisease.description;
            // Only from here can the player go to the back room or close the doors.
            isReadyToMeet = true;
        }
        IEnumerator PatientLeave()
        {
            // The one-second pause lets the reaction play before cleanup.
            yield return new WaitForSeconds(1);
            isReadyToMeet = false;
            // Clearing the ready flag and the pool makes the next patient start with an empty
            // potion and allows GoToBack again.
            DoctorCureObjectManager.instance.cureItemReady = false;
            DoctorCureObjectManager.instance.DestroyPool();
            DoctorUIManager.instance.diseaseTextObj.SetActive(false);
            DoctorUIManager.instance.btn_Over.gameObject.SetActive(false);
            _patientAnimator.SetBool("IsWalking", true);
            // Walks out until the parent's local x drops to -10.
            while (render_Patient.transform.parent.localPosition.x > -10)
            {
                render_Patient.transform.parent.position -= transform.right * patientSpeed * Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            _patientAnimator.SetBool("IsWalking", false);
            happyParticle.SetActive(false);
            // Clears the current patient and disease before asking for the next; the request is
            // ignored once the hospital is closed.
            currentDisease = null;
            currentPatient = null;
            PatientCome();
        }
        public virtual void GoToBack()
        {
            // Needs a patient in place and no camera pan running.
            if (!isReadyToMeet || isMoving)
            {
                return;
            }
            if (DoctorCureObjectManager.instance.cureItemReady)
            {
                // A ready potion also blocks the trip, so the back room is visited at most once
                // per finished potion.
                return;
            }
            DoctorUIManager.instance.btn_GoToBack.gameObject.SetActive(false);
            // The camera pan and the player walk run at the same time; only the camera pan sets
            // isMoving.
            StartCoroutine(MoveToBack());
            StartCoroutine(PlayerMoveToBack());
        }
        public virtual void GoToFront()
        {
            if (isMoving)
            {
                return;
            }
            // Called by ShakeTheCup after the shake; the shake button is hidden before the pan.
            DoctorUIManager.instance.btn_Shake.gameObject.SetActive(false);
            StartCoroutine(MoveToFront());
            StartCoroutine(PlayerMoveToFront());
        }
        IEnumerator MoveToBack()
        {
            isMoving = true;
            DoctorUIManager.instance.btn_Over.gameObject.SetActive(false);
            DoctorUIManager.instance.diseaseTextObj.gameObject.SetActive(false);
            // Builds the item pool as the pan starts; the call does nothing if the pool already
            // exists.
            DoctorCureObjectManager.instance.CreateItemPool();
            // Eases the camera toward x 20 at its remaining distance per second, then snaps to
            // (20, 0, -10).
            while (Camera.main.transform.position.x + 0.1f < 20)
            {
                Camera.main.transform.position += (20 - Camera.main.transform.position.x) * Camera.main.transform.right * Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            Camera.main.transform.position = new Vector3(20f, 0f, -10f);
            isMoving = false;
            DoctorUIManager.instance.btn_GoToFront.gameObject.SetActive(true);
            // On a return trip with items already picked, the shake button shows again.
            if (DoctorCureObjectManager.instance.chosenItemList != null && DoctorCureObjectManager.instance.chosenItemList.Count > 0)
            {
                DoctorUIManager.instance.btn_Shake.gameObject.SetActive(true);
            }
        }
        IEnumerator MoveToFront()
        {
            isMoving = true;
            DoctorUIManager.instance.btn_GoToFront.gameObject.SetActive(false);
            // Eases back toward x 0, then snaps to (0, 0, -10).
            while (Camera.main.transform.position.x > 0.1f)
            {
                Camera.main.transform.position -= (Camera.main.transform.position.x) * Camera.main.transform.right * Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            Camera.main.transform.position = new Vector3(0f, 0f, -10f);
            isMoving = false;
        }
        IEnumerator PlayerMoveToBack()
        {
            render_Player.flipX = true;
            _playerAnimator.SetBool("IsWalking", true);
            // The player walks at constant speed to local x 10 and snaps there; both snaps use the
            // same y of -5.45.
            while (10 - render_Player.transform.parent.localPosition.x > 0.1f)
            {
                render_Player.transform.parent.localPosition += playerSpeed * transform.right * Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            render_Player.transform.parent.localPosition = new Vector3(10, -5.45f, 0);
            _playerAnimator.SetBool("IsWalking", false);
        }
        IEnumerator PlayerMoveToFront()
        {
            render_Player.flipX = false;
            _playerAnimator.SetBool("IsWalking", true);
            while (render_Player.transform.parent.localPosition.x > 0.1f)
            {
                render_Player.transform.parent.localPosition -= playerSpeed * transform.right * Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            render_Player.transform.parent.localPosition = new Vector3(0, -5.45f, 0);
            _playerAnimator.SetBool("IsWalking", false);
            // Without a potion, the front-room controls come back at once.
            if (!DoctorCureObjectManager.instance.cureItemReady)
            {
                DoctorUIManager.instance.diseaseTextObj.gameObject.SetActive(true);
                DoctorUIManager.instance.btn_GoToBack.gameObject.SetActive(true);
                DoctorUIManager.instance.btn_Over.gameObject.SetActive(true);
            }
            // With a potion ready, feeding plays for 4 s before scoring; CheckCureScore then leads
            // to PatientReaction and PatientLeave.
            if (DoctorCureObjectManager.instance.cureItemReady)
            {
                //如果准备好药剂就自动播放
                DoctorCureObjectManager.instance._animatorCup.SetTrigger("Feed");
                yield return new WaitForSeconds(4);
                DoctorCureObjectManager.instance._animatorCup.SetTrigger("Done");
                DoctorCureObjectManager.instance.CheckCureScore();
            }
            // Both buttons are shown after one more second in either case.
            yield return new WaitForSeconds(1);
            DoctorUIManager.instance.btn_GoToBack.gameObject.SetActive(true);
            DoctorUIManager.instance.btn_Over.gameObject.SetActive(true);
        }
        public virtual void PatientReaction(float percent)
        {
            // Bands: above 0 and below 0.5 is mild, 0.5 up to below 1 is fair, 1 is full, and 0 is
            // unhappy. For example, 3 of 4 matched gives 0.75, the middle band.
            if (percent < 0.5f && percent > 0)
            {
                Debug.Log("开心了一点点");
                PlaySound(sound_Happy1);
            }
            else if (percent < 1f && percent >= 0.5f)
            {
                Debug.Log("比较开心");
                // A ratio of 0.5 or more switches to the second patient sprite.
                render_Patient.sprite = currentPatient.textureObj[1];
                PlaySound(sound_Happy2);
            }
            else if (percent >= 1)
            {
                Debug.Log("超开心");
                render_Patient.sprite = currentPatient.textureObj[1];
                happyParticle.SetActive(true);
                // A patient's own happy clip replaces the generic one when it was loaded.
                if (currentPatient.happySound != null)
                {
                    PlaySound(currentPatient.happySound);
                }
                else
                {
                    PlaySound(sound_Happy3);
                }
            }
            else
            {
                Debug.Log("没有开心起来");
                PlaySound(sound_NoHappy);
            }
            // Every reaction ends the visit.
            StartCoroutine(PatientLeave());
        }

        public virtual void PlaySound(AudioClip clip)
        {
            // PlayOneShot lets clips overlap without changing audioSource.clip.
            audioSource.PlayOneShot(clip);
        }
    }
}
