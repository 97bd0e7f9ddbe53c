using UnityEngine;

namespace RALTAVEL.BlueSquare
{
    /// <summary>
    /// A library for blue square graphic user interface graphics.
    /// </summary>
    public class BlueSquareGuiLibrary : JITResourceLoader
    {
        #region Properties
        public Texture2D this[string Key]
        {
            get { return (Texture2D)GetAssetByKey(Key, true); }
        }
        #endregion
    }
}
