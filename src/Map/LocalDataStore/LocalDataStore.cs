/*
 * Loads map features from a local folder and hands them to subscribers through an event. Load
 * builds a LocalDataSerialize over FilePath, reads the .feature files directly in that folder and
 * raises FeaturesLoaded with the collected set before it returns, so handlers run synchronously on
 * the caller's thread. Subscribers must attach before Load is called to receive the result. The
 * other ObjectStore members throw when called.
 */
using System;
using TALDANEX.Map.Store;
using TALDANEX.Entities.Geometries;
using TALDANEX.Entities.FeatureEntity;
using TALDANEX.Entities.Styles;
using TALDANEX.Serialize.LocalDataSerialize;

namespace TALDANEX.Map.LocalDataStore
{
    /// <summary>
    /// 本地数据Store
    /// </summary>
    public class LocalDataStore : ObjectStore
    {
        /// <summary>
        /// Backing delegate for FeaturesLoaded; the explicit add and remove accessors combine
        /// handlers into it, and it is null while nobody is subscribed.
        /// </summary>
        private FeatureLoadHander m_FeaturesLoaded;
        private string m_FilePath;
        /// <summary>
        /// FeaturesLoadedEvent
        /// </summary>
        public event FeatureLoadHander FeaturesLoaded
        {
            add { m_FeaturesLoaded += value; }
            remove { m_FeaturesLoaded -= value; }
        }

        private void OnFeaturesLoaded(Features features)
        {
            // The null check makes raising the event with no subscribers a no-op instead of a
            // NullReferenceException.
            if (m_FeaturesLoaded != null)
            {
                m_FeaturesLoaded(features);
            }
        }
        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value>The file path.</value>
        public string FilePath
        {
            get { return m_FilePath; }
            set { m_FilePath = value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="LocalDataStore"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        public LocalDataStore(string path)
        {
            // The path is only stored; nothing is read until Load runs, so it can still be changed
            // through FilePath beforehand.
            FilePath = path;
        }

        /// <summary>
        /// 获取物件数据
        /// </summary>
        public override void Load(EventArgs e)
        {
            LocalDataSerialize serialize = new LocalDataSerialize(FilePath);
            Feature[] loadfeature;
            Style[] loadStyle;
            // An empty sub path makes Path.Combine return FilePath itself, so only files directly
            // in that folder are read; the styles read alongside are not passed on.
            serialize.ReadFeatures(string.Empty,out loadfeature,out loadStyle);
            Features features = new Features();
            // Entries that ReadFeatures left null, for files it could not read or whose header
            // version differs, are passed to Append as they are.
            for (int i = 0, p = loadfeature.Length; i < p; i++)
            {
                features.Append(loadfeature[i]);
            }
            OnFeaturesLoaded(features);
        }
        /// <summary>
        /// 释放图层
        /// </summary>
        /// <param name="obj"></param>
        public override void DisposeObject(object obj)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool FileExists(string keyStr)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string Key
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
        /// <summary>
        /// 从文件读取
        /// </summary>
        /// <param name="key"></param>
        public override void LoadFromFile(Key key)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string MakeLocalPath(string keyStr)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /// <summary>
        /// Saves to file.
        /// </summary>
        /// <param name="fileNane">The file nane.</param>
        /// <param name="obj">The obj.</param>
        public override void SaveToFile(string fileNane,object obj)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
