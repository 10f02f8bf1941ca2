namespace FENVIVIK.DRSS.Platform.MethodInvocation
{
    /// <summary>
    /// Representation of the event raised when a stub or skeleton was unregistered.
    /// </summary>
    /// <param name="objSource">
    /// reference to the component that raised the given event.
    /// </param>
    /// <param name="ssuArgs">
    /// details of the event that has occurred.
    /// </param>
    public delegate void StubSkeletonUnregisteredEventDelegate(object objSource, StubSkeletonUnregisteredEventArgs ssuArgs);
}
