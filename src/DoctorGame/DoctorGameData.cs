using Common;
using LitJson;
using JalroFen.Common;
using JalroFen.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JalroFen.Frame;

namespace DoctorGame
{
    /// <summary>
    /// 病人的数据
    /// </summary>
    [System.Serializable]
    public class PatientData
    {
        /// <summary>
        /// 病人编号
        /// </summary>
        public int patientId;

        /// <summary>
        /// 病人名字
        /// </summary>
        public string patientName;

        /// <summary>
        /// 病症描述
        /// </summary>
        public string description;

        /// <summary>
        /// 贴图资源地址
        /// </summary>
        public string[] textureName;

        /// <summary>
        /// 贴图
        /// </summary>
        public Sprite[] textureObj;

        /// <summary>
        /// 默认生病的编号
        /// </summary>
        public int[] defaultDesease;
        /// <summary>
        /// 已经愈合次数
        /// </summary>
        [MMReadOnly]
        public int coolRemain;

        /// <summary>
        /// 治好时候的声音
        /// </summary>
        public string happySoundName;

        /// <summary>
        /// 治好时候的声音
        /// </summary>
        public AudioClip happySound;

        /// <summary>
        /// 出现时候的声音
        /// </summary>
        public string showUpSoundName;

        /// <summary>
        /// 出场时候的声音
        /// </summary>
        public AudioClip showUpSound;
    }

    /// <summary>
    /// 病症数据结构
    /// </summary>
    [System.Serializable]
    public class DiseaseData
    {
        /// <summary>
        /// 病症编号
        /// </summary>
        public int diseaseId;

        /// <summary>
        /// 病症名字
        /// </summary>
        public string diseaseName;

        /// <summary>
        /// 病症描述
        /// </summary>
        public string description;

        /// <summary>
        /// 病症类型
        /// </summary>
        public DiseaseType diseaseType;

        /// <summary>
        /// 是否是特殊药物
        /// </summary>
        public bool isSpecial;

        /// <summary>
        /// 治疗物品
        /// </summary>
        public List<CureObjectsData> cureObjects;
    }

    /// <summary>
    /// A required ingredient: the item id and how many of it the cure needs.
    /// </summary>
    [System.Serializable]
    public class CureObjectsData
    {
        /// <summary>
        /// 物体编号
        /// </summary>
        public int objectId;

        /// <summary>
        /// 数量
        /// </summary>
        public int count;
    }

    /// <summary>
    /// 物品的数据结构
    /// </summary>
    [System.Serializable]
    public class ItemData
    {
        /// <summary>
        /// 物品编号
        /// </summary>
        public int itemId;

        /// <summary>
        /// 物品名称
        /// </summary>
        public string itemName;

        /// <summary>
        /// 物品图标
        /// </summary>
        public string iconName;
        /// <summary>
        /// Filled at runtime from iconName; CreateItems uses it as the icon sprite.
        /// </summary>
        public Sprite icon;

        /// <summary>
        /// 物品属性
        /// </summary>
        public ItemType itemType;
    }
}
