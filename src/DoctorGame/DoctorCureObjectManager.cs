/*
 * Runs the back-room part of a doctor round: it builds a pool of clickable items, lets the player
 * click them into the cup, shakes the cup into a potion and scores the potion against the current
 * disease. The game manager calls CreateItemPool when the camera pans back. That call spawns the
 * items the disease's cure list requires, then random items until poolCount is reached. Each frame
 * a mouse raycast tracks the hovered CureItem, and a left click adds its data to chosenItemList.
 * After StartShake, cureItemReady blocks further picks until the game manager's PatientLeave
 * clears it and DestroyPool empties both lists.
 */
using Common;
using JalroFen.Frame;
using JalroFen.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace DoctorGame
{
    /// <summary>
    /// 正确的物品数据
    /// </summary>
    public class CureItem : MonoBehaviour
    {
        /// <summary>
        /// Set when the item spawns; the hover label reads its name and a click copies it into
        /// chosenItemList.
        /// </summary>
        public ItemData ItemData;
    }
    /// <summary>
    /// 游戏玩法(医生版)的物品管理
    /// </summary>
    public class DoctorCureObjectManager : MonoSingleton<DoctorCureObjectManager>
    {
        [Header("选择物品相关配置")]
        public int chooseMax = 5;

        /// <summary>
        /// Set when the shake finishes. While true, no more items can be picked, and the game
        /// manager refuses GoToBack and CloseDoor. PatientLeave resets it.
        /// </summary>
        public bool cureItemReady = false;
        /// <summary>
        /// 当前创造了的物品列表
        /// </summary>
        public List<GameObject> createdItemList = new List<GameObject>();
        /// <summary>
        /// One tint is drawn at random for each spawned item and for the candy on each shake; an
        /// empty list makes the indexing throw.
        /// </summary>
        public List<Color> itemBgColors;
        /// <summary>
        /// 当前已经选择的物品列表
        /// </summary>
        public List<ItemData> chosenItemList = new List<ItemData>();
        [Header("当前情况")]
        public float currentScore = 0;
        /// <summary>
        /// Target pool size, and required cure items count toward it: with 8 required items, 12
        /// random ones are added, and if the cure list needs 20 or more, none are added.
        /// </summary>
        private int poolCount = 20;
        /// <summary>
        /// Score for a full match before the bonus; a perfect potion earns 100 plus 50, so 150.
        /// </summary>
        private float baseScore = 100;
        /// <summary>
        /// Set only when CreateItems completes and cleared by DestroyPool; while it is true,
        /// CreateItemPool does nothing, so returning to the back room keeps the same pool.
        /// </summary>
        private bool hasCreatePool = false;
        /// <summary>
        /// True for the five seconds of ShakeTheCup; it blocks picks and a second StartShake.
        /// </summary>
        private bool isShaking = false;
        private Ray _mouseRay;
        /// <summary>
        /// 当前鼠标正在指向的物品
        /// </summary>
        [MMReadOnly]
        public CureItem _pointingItem;

        /// <summary>
        /// Its name is the pool key. It needs a CureItem, a SpriteRenderer for the background tint,
        /// and a child named Icon with its own SpriteRenderer.
        /// </summary>
        public GameObject ItemPrefab;

        public Transform CreatePoint;

        /// <summary>
        /// Receives the Shake trigger here, and Feed and Done from the game manager.
        /// </summary>
        public Animator _animatorCup;
        public SpriteRenderer _candyRender;
        [Header("音效相关")]
        public AudioClip sound_PickIce;
        // Start is called before the first frame update
        void Start()
        {
            currentScore = 0;
        }

        // Update is called once per frame
        void Update()
        {
            // Hover is refreshed first, so the click check sees this frame's item.
            UpdatingPointingItem();
            UpdateSelectClick();
        }
        public virtual void CreateItemPool()
        {
            // A pool already in place is reused as it is.
            if (hasCreatePool)
                return;

            StartCoroutine(CreateItems());
        }

        IEnumerator CreateItems()
        {
            // Reads the disease that is current when spawning starts; cure entries are spawned
            // first so the required items are in the pool before the random fillers.
            var cureObjList = DoctorGameManager.instance.currentDisease.cureObjects;
            int createdCount = 0;
            foreach (var item in cureObjList)
            {
                // Spawns count copies of the entry's item; a count of 0 or less spawns none.
                for (int i = item.count; i > 0; i--)
                {
                    var itemD = DoctorGameManager.instance.ItemDataList.Find(p => p.itemId == item.objectId);
                    var itemObj = GameObjectPool.instance.CreateObject(ItemPrefab.name, ItemPrefab,
                        (Vector2)CreatePoint.position, CreatePoint.rotation);
                    itemObj.GetComponent<CureItem>().ItemData = itemD;
                    itemObj.transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = itemD.icon;
                    var bgRender = itemObj.GetComponent<SpriteRenderer>();

                    // The tint is random and independent of the item, so the colour says nothing
                    // about what the item is.
                    int ranColorIndex = Random.Range(0, itemBgColors.Count);
                    bgRender.color = itemBgColors[ranColorIndex];

                    createdItemList.Add(itemObj);
                    createdCount++;
                }
                // The pause falls between cure entries, not between copies, so all copies of one
                // entry appear in the same frame.
                yield return new WaitForSeconds(0.1f);
            }
            // Tops up to poolCount with items drawn uniformly from the whole item table, so
            // fillers can repeat required items.
            while (createdCount < poolCount)
            {
                int ranIndex = Random.Range(0, DoctorGameManager.instance.ItemDataList.Count);
                var itemD = DoctorGameManager.instance.ItemDataList.Find(p => p.itemId ==
                DoctorGameManager.instance.ItemDataList[ranIndex].itemId);
                var itemObj = GameObjectPool.instance.CreateObject(ItemPrefab.name, ItemPrefab,
                    (Vector2)CreatePoint.position, CreatePoint.rotation);
                itemObj.GetComponent<CureItem>().ItemData = itemD;
                itemObj.transform.Find("Icon").GetComponent<SpriteRenderer>().sprite = itemD.icon;
                var bgRender = itemObj.GetComponent<SpriteRenderer>();

                int ranColorIndex = Random.Range(0, itemBgColors.Count);
                bgRender.color = itemBgColors[ranColorIndex];

                createdItemList.Add(itemObj);
                createdCount++;
                // One filler per 0.1 s, so 12 fillers take about 1.2 s, and hasCreatePool is set
                // only after the last one.
                yield return new WaitForSeconds(0.1f);
            }
            hasCreatePool = true;
        }

        public virtual void DestroyPool()
        {
            // An empty pool returns early, leaving chosenItemList and hasCreatePool as they are.
            if (createdItemList == null || createdItemList.Count <= 0)
                return;

            foreach (var item in createdItemList)
            {
                GameObjectPool.instance.MyDestroy(item);
            }
            createdItemList.Clear();
            // Clearing the picks here is what makes the next patient's potion start empty.
            chosenItemList.Clear();
            hasCreatePool = false;
        }



        /// <summary>
        /// 更新鼠标正在指向的物品
        /// </summary>
        private void UpdatingPointingItem()
        {
            // Casts a 3D ray from the main camera through the mouse, up to 100 units and only
            // against the ItemObject layer, so items need 3D colliders on that layer.
            _mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(_mouseRay, out hit, 100, LayerMask.GetMask("ItemObject")))
            {
                Debug.DrawLine(transform.position, hit.point);
                // GetComponentInParent lets the collider sit on a child of the item.
                var item = hit.collider.gameObject.GetComponentInParent<CureItem>();
                // A hit without a CureItem leaves _pointingItem and the panel unchanged.
                if (item != null)
                {
                    _pointingItem = item;
                    var itemPanel = DoctorUIManager.instance.itemNamePanel;
                    itemPanel.gameObject.SetActive(true);
                    // Converts mouse pixels to an offset from the screen centre; for example,
                    // mouse (1200, 300) on a 1920×1080 screen gives (240, -240).
                    itemPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(
                        Input.mousePosition.x - Screen.width / 2f, Input.mousePosition.y - Screen.height / 2f);
                    itemPanel.GetComponentInChildren<Text>().text = _pointingItem.ItemData.itemName;
                }
            }
            else
            {
                // A miss clears the hovered item, which makes UpdateSelectClick return early.
                _pointingItem = null;
                DoctorUIManager.instance.itemNamePanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 更新鼠标选择某个物品
        /// </summary>
        private void UpdateSelectClick()
        {
            // No picks while the camera pans between rooms.
            if (DoctorGameManager.instance.isMoving)
                return;
            if (_pointingItem == null)
                return;
            // Clicks are refused once the cap is reached, the potion is finished, or a shake is
            // running.
            if (chosenItemList.Count >= chooseMax || cureItemReady || isShaking)
            {
                Debug.Log("不能装了");
                return;
            }

            // Only a press in this frame picks; holding the button does not repeat.
            if (Input.GetKeyDown(KeyCode.Mouse0))
            {
                DoctorGameManager.instance.PlaySound(sound_PickIce);
                // Stores the data rather than the object, so scoring still works after the object
                // goes back to the pool.
                chosenItemList.Add(_pointingItem.ItemData);
                // Moves the item to the cup's drop point; the cup's trigger then plays the ice
                // sound and returns the object to the pool.
                _pointingItem.transform.position = DoctorGameCup.instance.dropPoint.position;
                // This is always true after the Add, so the shake button shows from the first
                // pick.
                if (chosenItemList.Count > 0)
                    DoctorUIManager.instance.btn_Shake.gameObject.SetActive(true);
            }
        }
        public void StartShake()
        {
            if (isShaking)
                return;
            isShaking = true;
            // Hiding both back-room buttons keeps the player from leaving or shaking again
            // mid-shake.
            DoctorUIManager.instance.btn_Shake.gameObject.SetActive(false);

            DoctorUIManager.instance.btn_GoToFront.gameObject.SetActive(false);

            int ranColorIndex = Random.Range(0, itemBgColors.Count);
            _candyRender.color = itemBgColors[ranColorIndex];

            StartCoroutine(ShakeTheCup());
        }
        /// <summary>
        /// Waits a fixed five seconds, then marks the potion ready before GoToFront, so
        /// PlayerMoveToFront plays the feeding and calls CheckCureScore.
        /// </summary>
        IEnumerator ShakeTheCup()
        {
            _animatorCup.SetTrigger("Shake");
            yield return new WaitForSeconds(5);

            cureItemReady = true;
            isShaking = false;
            DoctorGameManager.instance.GoToFront();
        }

        /// <summary>
        /// 计算当前的药水的得分
        /// </summary>
        public virtual void CheckCureScore()
        {
            var diseaseData = DoctorGameManager.instance.currentDisease;
            var cureList = diseaseData.cureObjects;
            // Total number of required items, used as the denominator of the match ratio.
            float totalCount = 0;
            foreach (var item in cureList)
            {
                totalCount += item.count;
            }


            Debug.Log(string.Format("一共{0}", totalCount));
            float curCount = 0;
            // Works on a copy so matched picks can be removed without touching chosenItemList.
            var leftList = new List<ItemData>(chosenItemList);
            foreach (var item in cureList)
            {
                var itemD = DoctorGameManager.instance.ItemDataList.Find(p => p.itemId == item.objectId);
                // For ByItemType diseases, any pick sharing the required item's type counts;
                // otherwise only the same item id counts.
                var sameItems = (diseaseData.diseaseType == DiseaseType.ByItemType) ? leftList.FindAll(p => p.itemType == itemD.itemType)
                                    : leftList.FindAll(p => p.itemId == item.objectId);
                float sameCount = sameItems.Count;
                // Each cure entry counts at most its required amount, so extra picks earn nothing,
                // and the items it counts are not counted again by a later entry.
                float thisCount = item.count < sameCount ? item.count : sameCount;
                for (int i = 0; i < thisCount; i++)
                    leftList.Remove(sameItems[i]);

                curCount += thisCount;
            }
            Debug.Log(string.Format("匹配了{0}", curCount));

            // Example: 3 of 4 required items matched gives 75; all 4 give 100 plus the 50 bonus.
            float thisScore = curCount / totalCount * baseScore;
            if (curCount == totalCount)
            {
                thisScore += baseScore * 0.5f;
            }
            currentScore += thisScore;
            // The ratio lies between 0 and 1 and picks the patient's reaction, which also starts
            // PatientLeave.
            DoctorGameManager.instance.PatientReaction(curCount / totalCount);
        }

    }

}
