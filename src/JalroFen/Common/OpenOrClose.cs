namespace JalroFen.Common
{
    /// <summary>
    /// Which way a door moves.
    /// </summary>
    public enum OpenOrClose
    {
        Open,
        Close,
    }
}
