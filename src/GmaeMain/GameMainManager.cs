/*
 * Runs a rhythm minigame. Song timing points are read from JSON in milliseconds and turned into
 * seconds, and pressing key 1 starts song 0 after a three-second count-down. CreateRhythm spawns
 * each note defaultRhythmTime early, moving at rhythmMoveDistance / defaultRhythmTime, so it
 * covers that distance by its point time. RhythmController moves each note left and returns it to
 * the pool after lifeTime. Only the first song's data is loaded in Awake; the other two lists keep
 * their Inspector values.
 */
using Common;
using LitJson;
using JalroFen.Common;
using JalroFen.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace GmaeMain
{
    [System.Serializable]
    public class SongRhythmData
    {
        /// <summary>
        /// 节奏点在第几秒到达明中区域中心
        /// </summary>
        [Tooltip("节奏点在第几秒到达明中区域中心")]
        public float PointTime;
    }
    /// <summary>
    /// GameMain的逻辑管理
    /// </summary>
    public class GameMainManager : MonoSingleton<GameMainManager>
    {
        [Header("节奏生成相关配置")]
        public GameObject rhythmPrefab;
        [MMReadOnly]
        public int currentCreateIndex;
        [MMReadOnly]
        public int currentHitIndex;
        /// <summary>
        /// With 15 units over the default 3 s, notes move at 5 units per second.
        /// </summary>
        public float rhythmMoveDistance = 15;
        /// <summary>
        /// Lead time: a note due at 10 s is spawned 7 s after the song starts.
        /// </summary>
        public float defaultRhythmTime = 3;

        public List<AudioClip> bgmList = new List<AudioClip>();
        [Header("bgm列表")]
        [Tooltip("默认bgm")]
        public AudioClip defaultBgm;

        [Header("歌曲配置信息列表")]
        public string[] songNames = new string[] { "Song01" };

        public List<SongRhythmData> rhythmDatas_Song01 = new List<SongRhythmData>();
        public List<SongRhythmData> rhythmDatas_Song02 = new List<SongRhythmData>();
        public List<SongRhythmData> rhythmDatas_Song03 = new List<SongRhythmData>();
        string songJsonPath;

        /// <summary>
        /// Taken from this object; without one, SwitchBgmAndPlay does nothing.
        /// </summary>
        private AudioSource _bgmSource;
        private Transform createPoint;
        /// <summary>
        /// Set by GameStart so a second key press during play is ignored.
        /// </summary>
        private bool isPlayingSong = false;

        private void Awake()
        {
            songJsonPath = Application.streamingAssetsPath + "/TableConfig/";
            _bgmSource = GetComponent<AudioSource>();
            // The notes appear at the child named CreatePoint.
            createPoint = transform.Find("CreatePoint");
            rhythmDatas_Song01.Clear();
            rhythmDatas_Song01 = InitSongConfig(songJsonPath + songNames[0] + ".json");
        }
        private void Start()
        {
            // An index of -1 selects defaultBgm.
            if (defaultBgm != null)
                SwitchBgmAndPlay(-1);
        }
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                GameStart(0);
            }
        }

        /// <summary>
        /// 初始化读取歌曲节奏点的数据
        /// </summary>
        /// <param name="configPath">json路径</param>
        /// <returns></returns>
        private List<SongRhythmData> InitSongConfig(string configPath)
        {
            List<SongRhythmData> rhythmData = JsonMapper.ToObject<List<SongRhythmData>>(LoadHelper.Instance.ReadJsonData(configPath));
            foreach(var item in rhythmData)
            {
                // Converts milliseconds to seconds: 2500 becomes 2.5.
                item.PointTime *= 1 / 1000f;
            }
            return rhythmData;
        }
        public virtual void GameStart(int songIndex)
        {
            if (isPlayingSong)
                return;

            isPlayingSong = true;
            StartCoroutine(StartCountDown(songIndex));
        }

        IEnumerator StartCountDown(int songIndex)
        {
            // Three-second count-down measured with Time.time and checked once per fixed step.
            float count = 3f;
            float startTime = Time.time;
            while (count > 0)
            {
                count = 3f - (Time.time - startTime);
                yield return new WaitForFixedUpdate();
            }
            SwitchBgmAndPlay(songIndex);
            switch (songIndex)
            {
                case 0:
                    // The start time is taken right after SwitchBgmAndPlay, so point times are
                    // measured from the song start.
                    StartCoroutine(CreateRhythm(rhythmDatas_Song01, Time.time));
                    break;
                case 1:
                    StartCoroutine(CreateRhythm(rhythmDatas_Song02, Time.time));
                    break;
                case 2:
                    StartCoroutine(CreateRhythm(rhythmDatas_Song03, Time.time));
                    break;
                // Any other index can still switch the music but spawns no notes.
                default:
                    break;
            }
        }
        /// <summary>
        /// 切换并播放bgm
        /// </summary>
        /// <param name="index">切换列表的第几首歌</param>
        public void SwitchBgmAndPlay(int index)
        {
            if (_bgmSource == null)
                return;
            // Index -1 passes even with an empty bgmList; any other index must fall inside the
            // list.
            if (index != -1 && (bgmList == null || bgmList.Count <= 0))
                return;
            if (index < -1 || index >= bgmList.Count)
                return;

            _bgmSource.Stop();
            if (index == -1)
                _bgmSource.clip = defaultBgm;
            else
                _bgmSource.clip = bgmList[index];
            _bgmSource.Play();
        }
        IEnumerator CreateRhythm(List<SongRhythmData> songData, float startTime)
        {
            while (currentCreateIndex < songData.Count)
            {
                // A note spawns once song time plus the lead time reaches its point, at most one
                // note per fixed step; with a 3 s lead, the point at 2.5 s spawns on the first
                // check.
                if (Time.time - startTime + defaultRhythmTime >= songData[currentCreateIndex].PointTime)
                {
                    var rhythm = GameObjectPool.instance.CreateObject(rhythmPrefab.name, rhythmPrefab,
                        (Vector2)createPoint.position, createPoint.rotation).GetComponent<RhythmController>();
                    rhythm.createTime = Time.time;
                    // Speed is set so the note covers rhythmMoveDistance in defaultRhythmTime.
                    rhythm.moveSpeed = rhythmMoveDistance / defaultRhythmTime;
                    currentCreateIndex++;
                }
                yield return new WaitForFixedUpdate();
            }
        }
    }

    public class RhythmController : MonoBehaviour
    {
        public float createTime;
        public float moveSpeed = 1;
        /// <summary>
        /// Seconds before the note returns to the pool; with the defaults, a note lives 2 s past
        /// its point.
        /// </summary>
        public float lifeTime = 5;
        private void Update()
        {
            if (Time.time - createTime >= lifeTime)
            {
                GameObjectPool.instance.MyDestroy(gameObject);
                return;
            }
            // Moves along its own negative right axis in world space.
            transform.position += transform.right * -1 * moveSpeed * Time.deltaTime;
        }
    }
}
