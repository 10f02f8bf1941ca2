using FENVIVIK.DRSS.ManagedObjects;

namespace FENVIVIK.DRSS.ManagedObjects
{
    /// <summary>
    /// Interface which marks all objects that can carry their meta-information with them.
    /// </summary>
    public interface ManagedObject
    {
        /// <summary>
        /// A read-only accessor method which returns the meta-information about the object.
        /// </summary>
        ManagedObjectInformation ObjectInformation { get; }
    }
}
