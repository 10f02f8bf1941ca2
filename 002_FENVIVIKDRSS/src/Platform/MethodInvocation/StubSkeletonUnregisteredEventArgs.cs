using System;
using FENVIVIK.DRSS.Platform.MethodInvocation;

namespace FENVIVIK.DRSS.Platform.MethodInvocation
{
    /// <summary>
    /// Event arguments for details relevant to the unregistering of stubs or skeletons.
    /// </summary>
    [Serializable]
    public class StubSkeletonUnregisteredEventArgs : EventArgs
    {
        /// <summary>
        /// The ID of the object that was unregistered.
        /// </summary>
        private Guid guiObjectID;

        /// <summary>
        /// Initializes all the properties of this event instance.
        /// </summary>
        /// <param name="guiObjectID">
        /// the ID of the object that was unregistered.
        /// </param>
        public StubSkeletonUnregisteredEventArgs(Guid guiObjectID) { this.guiObjectID = guiObjectID; }

        /// <summary>
        /// Returns the ID of the object that was unregistered
        /// </summary>
        public Guid ObjectID
        {
            // This ID is the same one used as the registry key when the object was unregistered.
            get { return this.guiObjectID; }
        }

        /// <summary>
        /// Override for the ToString method that displays the type as well as value of 
        /// all properties of this event information.
        /// </summary>
        /// <returns>
        /// a representational string of the given instance.
        /// </returns>
        public override string ToString() { return "Unregistered Object: [" + guiObjectID + "]"; }
    }
}
