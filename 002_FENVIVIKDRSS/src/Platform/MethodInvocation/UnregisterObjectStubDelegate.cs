using System;

namespace FENVIVIK.DRSS.Platform.MethodInvocation
{
    /// <summary>
    /// Invoked by the transparent proxy when it has determined that an error has occurred 
    /// while forwarding the method call, to notify the unregistration of the transparent proxy.
    /// </summary>
    /// <param name = "guiObjectID">
    /// unique identifier of the transparent proxy to be unregistered.
    /// </param>
    public delegate void UnregisterObjectStubDelegate(Guid guiObjectID);
}
