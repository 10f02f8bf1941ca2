using System.Collections;

namespace FENVIVIK.DRSS.ExternalizingObject
{
    /// <summary>
    /// Interface for tagging points of integration between object models and
    /// XML serialization methods which ultimately use a Hashtable for the
    /// intermediate representation - the root object must implement this
    /// interface, and any subclasses that are not serializable using XML
    /// serialization mechanisms must make use of these methods to be
    /// integrated in an object model.
    /// </summary>
    public interface ExternalizingObject
    {
        /// <summary>
        /// Accessor methods that externalize an object based on which it is
        /// externalized.
        /// </summary>
        Hashtable Representation
        {
            // The Hashtable is the intermediate form between the object model and XML
            // serialization.
            get;
            // The setter rebuilds the object's state from such a Hashtable.
            set;
        }
    }
}
