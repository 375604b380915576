namespace PelvoTec
{
    /// <summary>
    /// The kinds of item that the sync store holds, each in a folder of its own.
    /// </summary>
    public enum eItemType
    {
        Calendar,
        Contact,
        Mail,
        Task
    }
}
