using TALDANEX.Entities.FeatureEntity;

namespace TALDANEX.Map.Store
{
    /// <summary>
    /// Handles the features that a store has loaded.
    /// </summary>
    public delegate void FeatureLoadHander(Features features);
}
