namespace TALDANEX.Map.Store
{
    /// <summary>
    /// The key of an object in a store.
    /// </summary>
    public class Key
    {
    }
}
