using System;

namespace TALDANEX.Map.Store
{
    /// <summary>
    /// 物件Storeの基底クラス
    /// </summary>
    public abstract class ObjectStore
    {
        /// <summary>
        /// Loads the store's objects.
        /// </summary>
        public abstract void Load(EventArgs e);

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public abstract void DisposeObject(object obj);

        /// <summary>
        /// Tells whether the file of the key exists.
        /// </summary>
        public abstract bool FileExists(string keyStr);

        /// <summary>
        /// Gets the key.
        /// </summary>
        public abstract string Key { get; }

        /// <summary>
        /// Loads from file.
        /// </summary>
        public abstract void LoadFromFile(Key key);

        /// <summary>
        /// Makes the local path of the key.
        /// </summary>
        public abstract string MakeLocalPath(string keyStr);

        /// <summary>
        /// Saves to file.
        /// </summary>
        public abstract void SaveToFile(string fileNane, object obj);
    }
}
