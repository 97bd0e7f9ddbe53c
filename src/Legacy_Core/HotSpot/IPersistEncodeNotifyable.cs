namespace JalteVex.Garvavik
{
    //////////////////////////////////////////////////////////////////////
    // IPersistEncodeNotifyable
    // PreDataGet called before a garvavik object is persisted (GetData)
    // and PostDataGet after is persisted.
    //////////////////////////////////////////////////////////////////////

    public interface IPersistEncodeNotifyable
    {
        void PreDataGet();
        void PostDataGet();
    }
}
