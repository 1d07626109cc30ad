using System;

namespace TALDANEX.Map.Elements
{
    /// <summary>
    /// 作图中测量的长度
    /// </summary>
    [Serializable]
    public class MeasureLength
    {
        private string m_ID;

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public string ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }
    }
}
