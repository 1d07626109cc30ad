using System.Collections.Generic;

namespace TALDANEX.Entities.FeatureEntity
{
    /// <summary>
    /// 要素の集合
    /// </summary>
    public class Features : List<Feature>
    {
        /// <summary>
        /// Appends the specified feature.
        /// </summary>
        public void Append(Feature feature)
        {
            Add(feature);
        }
    }
}
