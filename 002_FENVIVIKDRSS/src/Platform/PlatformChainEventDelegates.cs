using FENVIVIK.DRSS.Platform;

namespace FENVIVIK.DRSS.Platform
{
    /// <summary>
    /// Representation of the event raised when an interceptor was registered from the registry.
    /// </summary>
    /// <param name="objSource">
    /// reference to the component that raised the given event.
    /// </param>
    /// <param name="ireArgs">
    /// details of the event that has occurred.
    /// </param>
    public delegate void InterceptorRegisteredEventDelegate(object objSource, InterceptorRegisteredEventArgs ireArgs);

    /// <summary>
    /// Representation of the event raised when an interceptor was unregistered from the registry.
    /// </summary>
    /// <param name="objSource">
    /// Reference to the component that raised the given event.
    /// </param>
    /// <param name="iueArgs">
    /// Details of the event that has occurred.
    /// </param>
    public delegate void InterceptorUnregisteredEventDelegate(object objSource, InterceptorUnregisteredEventArgs iueArgs);

    /// <summary>
    /// Representation of the event raised when a chain was registered from the registry.
    /// </summary>
    /// <param name="objSource">
    /// reference to the component that raised the given event.
    /// </param>
    /// <param name="creArgs">
    /// details of the event that has occurred.
    /// </param>
    public delegate void ChainRegisteredEventDelegate(object objSource, ChainRegisteredEventArgs creArgs);

    /// <summary>
    /// Representation of the event raised when a chain was unregistered from the registry.
    /// </summary>
    /// <param name="objSource">
    /// Reference to the component that raised the given event.
    /// </param>
    /// <param name="cueArgs">
    /// Details of the event that has occurred.
    /// </param>
    public delegate void ChainUnregisteredEventDelegate(object objSource, ChainUnregisteredEventArgs cueArgs);
}
