namespace JalroFen.Frame
{
    /// <summary>
    /// How a disease's cure is matched: 0 by the item's type, any other by the item's id (see
    /// DoctorCureObjectManager.CheckCureScore).
    /// </summary>
    public enum DiseaseType
    {
        ByItemType = 0,
        ByItemId = 1,
    }

    /// <summary>
    /// 物品种类
    /// </summary>
    public enum ItemType
    {
        Drink,
        Food,
        Fruit,
    }
}
