using JalteVex.Collections;

namespace JalteVex.Garvavik
{
    //////////////////////////////////////////////////////////////////////
    // IPersistDecodeNotifyable
    // PreDataSet called before a garvavik persisted object is decoded (SetData)
    // and PostDataSet after it is decoded.
    //////////////////////////////////////////////////////////////////////

    public interface IPersistDecodeNotifyable
    {
        void PreDataSet();
        void PostDataSet();
    }
}
