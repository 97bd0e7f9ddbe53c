namespace JalteVex.Garvavik
{
    //////////////////////////////////////////////////////////////////////
    // IPersistCompleteNotifyable
    // Decode is called before the object
    // is created and before children are added. Therfore its best to defer
    // creation and postprocessing until everything is loaded and then calling
    // DecodeComplete().
    //////////////////////////////////////////////////////////////////////

    public interface IPersistCompleteNotifyable
    {
        void EncodeComplete();
        void DecodeComplete();
    }
}
