using System.IO;

namespace TALDANEX.Entities.FeatureEntity
{
    /// <summary>
    /// 要素
    /// </summary>
    public class Feature
    {
        private string m_ObjectID;

        /// <summary>
        /// Gets or sets the object ID, the stem of the feature's file name.
        /// </summary>
        public string ObjectID
        {
            get { return m_ObjectID; }
            set { m_ObjectID = value; }
        }

        /// <summary>
        /// Writes the feature at the stream's current position.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(m_ObjectID);
            writer.Flush();
        }

        /// <summary>
        /// Reads the feature from the stream's current position.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            m_ObjectID = reader.ReadString();
        }
    }
}
