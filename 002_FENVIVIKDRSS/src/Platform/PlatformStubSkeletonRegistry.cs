using System;
using System.Collections;
using System.Runtime.CompilerServices;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Util;
using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.Platform.Messaging.Transport;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.MethodInvocation;

namespace FENVIVIK.DRSS.Platform
{
    /// <summary>
    /// Event arguments for details relevant to the registering of stubs or skeletons.
    /// </summary>
    [Serializable]
    public class StubSkeletonRegisteredEventArgs : EventArgs
    {
        /// <summary>
        /// The meta-information about the stub or skeleton that was registered.
        /// </summary>
        private ManagedObjectInformation moiObjectInformation;

        /// <summary>
        /// The ID of the send interceptor chain paired with this stub or skeleton.
        /// </summary>
        private Guid guiSIChainID;

        /// <summary>
        /// The ID of the receive interceptor chain paired with this stub or skeleton.
        /// </summary>
        private Guid guiRIChainID;

        /// <summary>
        /// Initializes all the properties of this event instance.
        /// </summary>
        /// <param name="moiObjectInformation">
        /// the meta-information about the stub or skeleton that was registered.
        /// </param>
        /// <param name="guiSIChainID">
        /// the ID of the send interceptor chain paired with this stub or skeleton.
        /// </param>
        /// <param name="guiRIChainID">
        /// the ID of the receive interceptor chain paired with this stub or skeleton.
        /// </param>
        public StubSkeletonRegisteredEventArgs(ManagedObjectInformation moiObjectInformation, Guid guiSIChainID, Guid guiRIChainID)
        {
            this.moiObjectInformation = moiObjectInformation;
            this.guiSIChainID = guiSIChainID;
            this.guiRIChainID = guiRIChainID;
        }

        /// <summary>
        /// Returns the meta-information about the stub or skeleton that was registered.
        /// </summary>
        public ManagedObjectInformation ObjectInformation
        {
            get
            {
                return this.moiObjectInformation;
            }
        }

        /// <summary>
        /// Returns the ID of the send interceptor chain paired with this stub or skeleton.
        /// </summary>
        public Guid SIChainID
        {
            get
            {
                return this.guiSIChainID;
            }
        }

        /// <summary>
        /// Returns the ID of the receive interceptor chain paired with this stub or skeleton.
        /// </summary>
        public Guid RIChainID
        {
            get
            {
                return this.guiRIChainID;
            }
        }

        /// <summary>
        /// Override for the ToString method that displays the type as well as value of 
        /// all properties of this event information.
        /// </summary>
        /// <returns>
        /// a representational string of the given instance.
        /// </returns>
        public override string ToString()
        {
            return "Registered Object: [" + moiObjectInformation + "]; SI Chain ID: [" + guiSIChainID + "]; RI Chain ID: [" + guiRIChainID + "]";
        }
    }

    /// <summary>
    /// Representation of the event raised when a stub or skeleton was registered.
    /// </summary>
    /// <param name="objSource">
    /// reference to the component that raised the given event.
    /// </param>
    /// <param name="ssrArgs">
    /// details of the event that has occurred.
    /// </param>
    public delegate void StubSkeletonRegisteredEventDelegate(object objSource, StubSkeletonRegisteredEventArgs ssrArgs);

    /// <summary>
    /// PlatformStubSkeletonRegistry is responsible for creation and registration of stubs and skeletons.
    /// </summary>
    public class PlatformStubSkeletonRegistry : MarshalByRefObject
    {
        /// <summary>
        /// The reserved globally unique identifier for the stub skeleton registry.
        /// This identifier ensures that there is no naming conflict between the registry
        /// and user objects.
        /// </summary>
        public static Guid SS_REGISTRY_ID = new Guid("00000000-0000-0000-0000-000000000003");

        /// <summary>
        /// Reference to the local platform, used during event handling.
        /// </summary>
        private Platform plaLocalPlatform;

        /// <summary>
        /// Reference to the transport layer, used for installation of message receivers.
        /// </summary>
        private TransportLayer tlTransportLayer;

        /// <summary>
        /// Reference to the interceptor chain registry to be used by this registry.
        /// </summary>
        private PlatformInterceptorChainRegistry picRegistry;

        /// <summary>
        /// The default amount of time for which remote method invocations should wait for a response.
        /// </summary>
        private int intDefaultResponseTimeout;

        /// <summary>
        /// Hashtable of registered stubs, mapped by named GUID.
        /// </summary>
        private Hashtable htObjectStubs;

        /// <summary>
        /// List of stub dependencies, mapped by object GUID, to ensure proper unregistration.
        /// Each stub dependency list has two entries, to hold the send interceptor chain connected
        /// to the stub from the first position, and the receive interceptor chain connected to the 
        /// stub from the second position.
        /// </summary>
        private Hashtable htStubDependencies;

        /// <summary>
        /// Hashtable of registered skeletons, mapped by named GUID.
        /// </summary>
        private Hashtable htObjectSkeletons;

        /// <summary>
        /// List of skeleton dependencies, mapped by object GUID, to ensure proper unregistration.
        /// </summary>
        private Hashtable htSkeletonDependencies;

        /// <summary>
        /// Event raised when an exception within a call interceptor is caught.
        /// </summary>
        private ExceptionEventDelegate eedCallProcessingException;

        /// <summary>
        /// Event raised when an exception within a result interceptor is caught.
        /// </summary>
        private ExceptionEventDelegate eedResultProcessingException;

        /// <summary>
        /// Event raised when stubs are registered.
        /// </summary>
        private StubSkeletonRegisteredEventDelegate ssrStubRegistered;

        /// <summary>
        /// Event raised when stubs are unregistered.
        /// </summary>
        private StubSkeletonUnregisteredEventDelegate ssuStubUnregistered;

        /// <summary>
        /// Event raised when skeletons are registered.
        /// </summary>
        private StubSkeletonRegisteredEventDelegate ssrSkeletonRegistered;

        /// <summary>
        /// Event raised when skeletons are unregistered.
        /// </summary>
        private StubSkeletonUnregisteredEventDelegate ssuSkeletonUnregistered;

        /// <summary>
        /// Creates the registry, taking in the local platform reference.
        /// </summary>
        /// <param name="plaLocalPlatform">
        /// reference to the local platform.
        /// </param>
        /// <param name="tlTransportLayer">
        /// reference to the transport layer of the platform.
        /// </param>
        /// <param name="picRegistry">
        /// reference to the interceptor chain registry to be used by this registry.
        /// </param>
        /// <param name="intDefaultResponseTimeout">
        /// the default amount of time for which remote method invocations should wait for a response.
        /// </param>
        public PlatformStubSkeletonRegistry(Platform plaLocalPlatform, TransportLayer tlTransportLayer, PlatformInterceptorChainRegistry picRegistry, int intDefaultResponseTimeout)
        {
            this.plaLocalPlatform = plaLocalPlatform;
            this.tlTransportLayer = tlTransportLayer;
            this.picRegistry = picRegistry;
            this.intDefaultResponseTimeout = intDefaultResponseTimeout;
            this.htObjectStubs = new Hashtable();
            this.htStubDependencies = new Hashtable();
            this.htObjectSkeletons = new Hashtable();
            this.htSkeletonDependencies = new Hashtable();
        }

        /// <summary>
        /// Retrieves a new transparent proxy for a stub generated for the target type generated 
        /// based on the provided target address, which is assumed to have the availability of 
        /// a remote service to support invocation through the stub, using the default response 
        /// timeout and the default interceptor chains.
        /// </summary>
        /// <param name="phoObjectAddress">
        /// platform-hosted address of the object for which the stub is being generated.
        /// </param>
        /// <param name="typObjectType">
        /// the type of object being represented by the stub.
        /// </param>
        /// <returns>
        /// transparent proxy for remote method invocation for the target type at the target address.
        /// </returns>
        public Object GetActiveObjectProxy(PlatformHostedObjectAddress phoObjectAddress, Type typObjectType)
        {
            // Takes the registry's own lock and then, inside the overload it calls, the platform
            // lock. Any other path that takes these two locks in the opposite order can deadlock
            // against this one.
            lock (this)
            {
                return GetActiveObjectProxy(phoObjectAddress, typObjectType, intDefaultResponseTimeout);
            }
        }

        /// <summary>
        /// Retrieves a new transparent proxy for a stub generated for the target type generated 
        /// based on the provided target address, which is assumed to have the availability of 
        /// a remote service to support invocation through the stub, using the specified response 
        /// timeout and the default interceptor chains.
        /// </summary>
        /// <param name="phoObjectAddress">
        /// platform-hosted address of the object for which the stub is being generated.
        /// </param>
        /// <param name="typObjectType">
        /// the type of object being represented by the stub.
        /// </param>
        /// <param name="intResponseTimeout">
        /// amount of time to wait for a response to a remote method invocation; -1 indicates no timeout.
        /// </param>
        /// <returns>
        /// transparent proxy for remote method invocation for the target type at the target address.
        /// </returns>
        public Object GetActiveObjectProxy(PlatformHostedObjectAddress phoObjectAddress, Type typObjectType, int intResponseTimeout)
        {
            // Stub creation, registration and the registered event all happen under the platform
            // lock. Listeners of StubRegisteredEvent therefore run while that lock is held.
            lock (plaLocalPlatform)
            {
                ObjectStub osStub = CreateAndRegisterActiveObjectProxy(phoObjectAddress, typObjectType, intResponseTimeout,
                        picRegistry.DefaultSIC, picRegistry.DefaultRIC);
                return osStub.GetTransparentProxy();
            }
        }

        /// <summary>
        /// Retrieves a new transparent proxy for a stub generated for the target type generated 
        /// based on the provided target address, which is assumed to have the availability of 
        /// a remote service to support invocation through the stub, using the default response 
        /// timeout and the provided interceptor chains.
        /// </summary>
        /// <param name="phoObjectAddress">
        /// platform-hosted address of the object for which the stub is being generated.
        /// </param>
        /// <param name="typObjectType">
        /// the type of object being represented by the stub.
        /// </param>
        /// <param name="guiSIChainID">
        /// the ID of the send interceptor chain to use for method calls.
        /// </param>
        /// <param name="guiRIChainID">
        /// the ID of the receive interceptor chain to use for method calls.
        /// </param>
        /// <returns>
        /// transparent proxy for remote method invocation for the target type at the target address.
        /// </returns>
        public Object GetActiveObjectProxy(PlatformHostedObjectAddress phoObjectAddress, Type typObjectType, Guid guiSIChainID, Guid guiRIChainID)
        {
            // As in the other overload that uses the default timeout, the registry lock is taken
            // first and the platform lock second.
            lock (this)
            {
                return GetActiveObjectProxy(phoObjectAddress, typObjectType, intDefaultResponseTimeout, guiSIChainID, guiRIChainID);
            }
        }

        /// <summary>
        /// Retrieves a new transparent proxy for a stub generated for the target type generated 
        /// based on the provided target address, which is assumed to have the availability of 
        /// a remote service to support invocation through the stub, using the specified response 
        /// timeout and the provided interceptor chains.
        /// </summary>
        /// <param name="phoObjectAddress">
        /// platform-hosted address of the object for which the stub is being generated.
        /// </param>
        /// <param name="typObjectType">
        /// the type of object being represented by the stub.
        /// </param>
        /// <param name="intResponseTimeout">
        /// amount of time to wait for a response to a remote method invocation; -1 indicates no timeout.
        /// </param>
        /// <param name="guiSIChainID">
        /// the ID of the send interceptor chain to use for method calls.
        /// </param>
        /// <param name="guiRIChainID">
        /// the ID of the receive interceptor chain to use for method calls.
        /// </param>
        /// <returns>
        /// transparent proxy for remote method invocation for the target type at the target address.
        /// </returns>
        public Object GetActiveObjectProxy(PlatformHostedObjectAddress phoObjectAddress, Type typObjectType, int intResponseTimeout, Guid guiSIChainID, Guid guiRIChainID)
        {
            lock (plaLocalPlatform)
            {
                SendInterceptorChain sic;
                ReceiveInterceptorChain ric;
                // Resolves both chain IDs before anything is created. If the lookup fails, no stub
                // is built and nothing is registered.
                picRegistry.RetrieveInterceptorChains(guiSIChainID, guiRIChainID, out sic, out ric);

                ObjectStub osStub = CreateAndRegisterActiveObjectProxy(phoObjectAddress, typObjectType, intResponseTimeout, sic, ric);
                return osStub.GetTransparentProxy();
            }
        }

        /// <summary>
        /// Retrieves an enumeration of all the active proxies registered with the PlatformStubSkeletonRegistry.
        /// </summary>
        /// <returns>
        /// an enumerator of managed object information for all the active proxies in the registry.
        /// </returns>
        public IEnumerator GetProxies()
        {
            lock (plaLocalPlatform)
            {
                // Built while the lock is held and walked after it is released. It runs over a
                // snapshot list, so registrations made during that walk do not affect it.
                return ManagedObjects.MOIEnumeratorFactory.GetMOIEnumerator(htObjectStubs.Values);
            }
        }

        /// <summary>
        /// Retrieves the information for a particular active proxy registered with the PlatformStubSkeletonRegistry.
        /// </summary>
        /// <param name="guiProxyID">
        /// the unique identifier of the proxy to be retrieved. 
        /// </param>
        /// <returns>
        /// the managed object information for the active proxy with the specified unique identifier.
        /// </returns>
        public ManagedObjectInformation GetProxy(Guid guiProxyID)
        {
            lock (plaLocalPlatform)
            {
                // Throws InvalidObjectIDException for an unknown ID rather than returning null.
                return GetStubOrSkeleton(guiProxyID, htObjectStubs);
            }
        }

        /// <summary>
        /// Retrieves all of the active proxies with a particular name registered with the PlatformStubSkeletonRegistry.
        /// </summary>
        /// <param name="strName">
        /// the name for which all matching active proxies are to be retrieved. 
        /// </param>
        /// <returns>
        /// an enumeration of all the active proxies with the specified name.
        /// </returns>
        public IEnumerator GetMatchingProxies(String strName)
        {
            lock (plaLocalPlatform)
            {
                // The result is a snapshot list, so it stays valid after the lock is released. An
                // unmatched name gives an empty enumerator, not null.
                return GetMatchingStubsOrSkeletons(strName, htObjectStubs);
            }
        }

        /// <summary>
        /// Retrieves an enumeration of the dependencies for a given active proxy if an active proxy
        /// with the provided unique identifier has been registered with the PlatformStubSkeletonRegistry.
        /// </summary>
        /// <param name="guiProxyID">
        /// the unique identifier of the active proxy for which all dependencies are to be retrieved. 
        /// </param>
        /// <returns>
        /// a list of two entries - the managed object information for the registered send interceptor chain 
        /// as its first entry, and the managed object information for the registered receive interceptor chain 
        /// as its second entry.
        /// </returns>
        public ArrayList GetProxyDependencies(Guid guiProxyID)
        {
            lock (plaLocalPlatform)
            {
                // Returns a new two-entry list of chain information, never the stored list, so
                // callers cannot change the dependency table.
                return GetStubOrSkeletonDependencies(guiProxyID, htStubDependencies);
            }
        }

        /// <summary>
        /// Creates an object stub for the provided type and target address using the given timeout value,
        /// and the Send and Receive interceptor chain to be connected to this stub.
        /// </summary>
        /// <param name = "phoTargetAddress">
        /// platform-hosted address of the target object to be represented by this stub.
        /// </param>
        /// <param name = "typTargetType">
        /// type of the target object for which this stub will be generated - must be an interface.
        /// </param>
        /// <param name = "intResponseTimeout">
        /// the response timeout delay in milliseconds to be used when synchronous remote method invocations
        /// are processed - a value of 0 will cause immediate timeouts; anything below 0 will cause indefinite blocking.
        /// </param>
        /// <param name = "sic">
        /// the send interceptor chain to be connected to the stub.
        /// </param>
        /// <param name = "ric">
        /// the receive interceptor chain to be connected to the stub.
        /// </param>
        /// <returns>
        /// object stub for the given type and target.
        /// </returns>
        private ObjectStub CreateAndRegisterActiveObjectProxy(PlatformHostedObjectAddress phoTargetAddress, Type typTargetType,
                int intResponseTimeout, SendInterceptorChain sic, ReceiveInterceptorChain ric)
        {
            // The stub is handed UnregisterActiveObjectProxy as its unregistration callback. The
            // stub can therefore remove itself later, and that callback takes the platform lock.
            ObjectStub osStub = new ObjectStub(typTargetType, this.tlTransportLayer.LocalEndPoint,
                    phoTargetAddress, sic, intResponseTimeout, this.UnregisterActiveObjectProxy,
                    "Stub_" + typTargetType, "Stub for target [" + phoTargetAddress + "]", null);

            // The handler is attached before the stub is registered, so a result-processing
            // failure raised right after registration is still forwarded.
            osStub.ResultProcessingExceptionEvent += new ExceptionEventDelegate(ResultProcessingExceptionEventForwarder);

            // The stub is reachable through the transport from this point on. The registered event
            // below fires only if this call does not throw.
            RegisterStubOrSkeleton(osStub, sic, ric, htObjectStubs, htStubDependencies);

            // The event carries the chain IDs taken from the chain objects actually used,
            // including the default chains when no IDs were given.
            if (ssrStubRegistered != null) ssrStubRegistered(this, new StubSkeletonRegisteredEventArgs(osStub.ObjectInformation, sic.ObjectInformation.ObjectID, ric.ObjectInformation.ObjectID));

            return osStub;
        }

        /// <summary>
        /// Unregisters a stub associated with the given unique identifier.
        /// </summary>
        /// <param name = "guiProxyID">
        /// the unique identifier of the object stub to be unregistered.
        /// </param>
        private void UnregisterActiveObjectProxy(Guid guiProxyID)
        {
            // Reached through the stub's callback as well as from inside the registry. The
            // platform lock is re-entrant, so a call made while already holding it does not block.
            lock (plaLocalPlatform)
            {
                // Throws for an ID that is not registered. In that case no unregistered event is
                // raised.
                UnregisterStubOrSkeleton(guiProxyID, htObjectStubs, htStubDependencies);
                if (ssuStubUnregistered != null) ssuStubUnregistered(this, new StubSkeletonUnregisteredEventArgs(guiProxyID));
            }
        }

        //************************************************************************************
        // ACTIVE OBJECTS
        //************************************************************************************

        /// <summary>
        /// Registers a new active object for the given target type and invokes the constructor of the 
        /// target type with the given arguments (after the reference to the local platform). This object 
        /// will have a skeleton in front of it, but the default send and receive interceptor chains will 
        /// be used. If the target type has no constructor with a Platform as its first argument, the 
        /// constructor is invoked with the given arguments alone.
        /// </summary>
        /// <param name = "strName">
        /// the name to be associated with the new active object.
        /// </param>
        /// <param name = "strDescription">
        /// description of the new active object.
        /// </param>
        /// <param name = "objSpecification">
        /// the specification of the active object to be registered, or null if there is no specification.
        /// </param>
        /// <param name = "typTargetType">
        /// type of the target to register as an active object. 
        /// </param>
        /// <param name = "objArguments">
        /// the arguments to be used in constructing of the new active object.
        /// </param>
        /// <returns>
        /// the globally unique ID of the new object.
        /// </returns>
        public Guid RegisterActiveObject(String strName, String strDescription, Object objSpecification,
                Type typTargetType, params Object[] objArguments)
        {
            lock (plaLocalPlatform)
            {
                // The default chains are used directly, with no lookup by ID.
                return CreateAndRegisterActiveObject(strName, strDescription,
                        objSpecification, picRegistry.DefaultSIC, picRegistry.DefaultRIC, typTargetType, objArguments);
            }
        }

        /// <summary>
        /// Registers a new active object for the given target. This object will have a skeleton in front 
        /// of it, but the default send and receive interceptor chains will be used.
        /// </summary>
        /// <param name = "strName">
        /// the name to be associated with the new active object.
        /// </param>
        /// <param name = "strDescription">
        /// description of the new active object.
        /// </param>
        /// <param name = "objSpecification">
        /// the specification of the active object to be registered, or null if there is no specification.
        /// </param>
        /// <param name = "objTarget">
        /// the object to be the target of the new active object. 
        /// </param>
        /// <returns>
        /// the globally unique ID of the new object.
        /// </returns>
        public Guid RegisterActiveObject(String strName, String strDescription, Object objSpecification,
                Object objTarget)
        {
            lock (plaLocalPlatform)
            {
                return RegisterActiveObject(strName, strDescription,
                        objSpecification, picRegistry.DefaultSIC, picRegistry.DefaultRIC, objTarget);
            }
        }

        /// <summary>
        /// Registers a new active object for the given target type and invokes the constructor of the 
        /// target type with the given arguments (after the reference to the local platform). This object 
        /// will have a skeleton in front of it, and the provided send and receive interceptor chains. If 
        /// the target type has no constructor with a Platform as its first argument, the constructor is 
        /// invoked with the given arguments alone.
        /// </summary>
        /// <param name = "strName">
        /// the name to be associated with the new active object.
        /// </param>
        /// <param name = "strDescription">
        /// description of the new active object.
        /// </param>
        /// <param name = "objSpecification">
        /// the specification of the active object to be registered, or null if there is no specification.
        /// </param>
        /// <param name = "guiSIChainID">
        /// the ID of the send interceptor chain to use for method calls.
        /// </param>
        /// <param name = "guiRIChainID">
        /// the ID of the receive interceptor chain to use for method calls.
        /// </param>
        /// <param name = "typTargetType">
        /// type of the target to register as an active object. 
        /// </param>
        /// <param name = "objArguments">
        /// the arguments to be used in constructing of the new active object.
        /// </param>
        /// <returns>
        /// the globally unique ID of the new object.
        /// </returns>
        public Guid RegisterActiveObject(String strName, String strDescription, Object objSpecification,
                Guid guiSIChainID, Guid guiRIChainID, Type typTargetType, params Object[] objArguments)
        {
            lock (plaLocalPlatform)
            {
                SendInterceptorChain sic;
                ReceiveInterceptorChain ric;
                picRegistry.RetrieveInterceptorChains(guiSIChainID, guiRIChainID, out sic, out ric);

                return CreateAndRegisterActiveObject(strName, strDescription,
                        objSpecification, sic, ric, typTargetType, objArguments);
            }
        }

        /// <summary>
        /// Registers a new active object for the given target. This object will have a skeleton in front 
        /// of it, and the provided send and receive interceptor chains.
        /// </summary>
        /// <param name = "strName">
        /// the name to be associated with the new active object.
        /// </param>
        /// <param name = "strDescription">
        /// description of the new active object.
        /// </param>
        /// <param name = "objSpecification">
        /// the specification of the active object to be registered, or null if there is no specification.
        /// </param>
        /// <param name = "guiSIChainID">
        /// the ID of the send interceptor chain to use for method calls.
        /// </param>
        /// <param name = "guiRIChainID">
        /// the ID of the receive interceptor chain to use for method calls.
        /// </param>
        /// <param name = "objTarget">
        /// the object to be the target of the new active object. 
        /// </param>
        /// <returns>
        /// the globally unique ID of the new object.
        /// </returns>
        public Guid RegisterActiveObject(String strName, String strDescription, Object objSpecification,
                Guid guiSIChainID, Guid guiRIChainID, Object objTarget)
        {
            lock (plaLocalPlatform)
            {
                SendInterceptorChain sic;
                ReceiveInterceptorChain ric;
                picRegistry.RetrieveInterceptorChains(guiSIChainID, guiRIChainID, out sic, out ric);

                return RegisterActiveObject(strName, strDescription,
                        objSpecification, sic, ric, objTarget);
            }
        }

        /// <summary>
        /// Unregisters the active object specified by the given unique identifier.
        /// </summary>
        /// <param name = "guiObjectID">
        /// the globally unique ID of the object to be unregistered.
        /// </param>
        public void UnregisterActiveObject(Guid guiObjectID)
        {
            lock (plaLocalPlatform)
            {
                // Throws InvalidObjectIDException for an unknown or already removed ID. The event
                // below fires only after a successful removal.
                UnregisterStubOrSkeleton(guiObjectID, htObjectSkeletons, htSkeletonDependencies);
                if (ssuSkeletonUnregistered != null) ssuSkeletonUnregistered(this, new StubSkeletonUnregisteredEventArgs(guiObjectID));
            }
        }

        /// <summary>
        /// Retrieves an enumeration of all the active objects registered with the PlatformStubSkeletonRegistry.
        /// </summary>
        /// <returns>
        /// an enumerator of managed object information for all the active objects in the registry.
        /// </returns>
        public IEnumerator GetActiveObjects()
        {
            lock (plaLocalPlatform)
            {
                // A snapshot of the skeleton table, used after the lock is released, as with
                // GetProxies.
                return ManagedObjects.MOIEnumeratorFactory.GetMOIEnumerator(htObjectSkeletons.Values);
            }
        }

        /// <summary>
        /// Retrieves the information for a particular active object registered with the PlatformStubSkeletonRegistry.
        /// </summary>
        /// <param name="guiObjectID">
        /// the unique identifier of the object to be retrieved. 
        /// </param>
        /// <returns>
        /// the managed object information for the active object with the specified unique identifier.
        /// </returns>
        public ManagedObjectInformation GetActiveObject(Guid guiObjectID)
        {
            lock (plaLocalPlatform)
            {
                return GetStubOrSkeleton(guiObjectID, htObjectSkeletons);
            }
        }

        /// <summary>
        /// Retrieves all of the active objects with a particular name registered with the PlatformStubSkeletonRegistry.
        /// </summary>
        /// <param name="strName">
        /// the name for which all matching active objects are to be retrieved. 
        /// </param>
        /// <returns>
        /// an enumeration of all the active objects with the specified name.
        /// </returns>
        public IEnumerator GetMatchingActiveObjects(String strName)
        {
            lock (plaLocalPlatform)
            {
                return GetMatchingStubsOrSkeletons(strName, htObjectSkeletons);
            }
        }

        /// <summary>
        /// Retrieves an enumeration of the dependencies for a given active object if an active object
        /// with the provided unique identifier has been registered with the PlatformStubSkeletonRegistry.
        /// </summary>
        /// <param name="guiObjectID">
        /// the unique identifier of the active object for which all dependencies are to be retrieved. 
        /// </param>
        /// <returns>
        /// a list of two entries - the managed object information for the registered send interceptor chain 
        /// as its first entry, and the managed object information for the registered receive interceptor chain 
        /// as its second entry.
        /// </returns>
        public ArrayList GetActiveObjectDependencies(Guid guiObjectID)
        {
            lock (plaLocalPlatform)
            {
                return GetStubOrSkeletonDependencies(guiObjectID, htSkeletonDependencies);
            }
        }

        /// <summary>
        /// Instantiates an object of the given type and registers it as an active object. The constructor 
        /// is first invoked with the local platform followed by the given arguments; if that fails, it is 
        /// invoked with the given arguments alone. This active object will have a skeleton in front of it, 
        /// and the provided send and receive interceptor chains.
        /// </summary>
        /// <param name = "strName">
        /// the name to be associated with the new active object.
        /// </param>
        /// <param name = "strDescription">
        /// description of the new active object.
        /// </param>
        /// <param name = "objSpecification">
        /// the specification of the active object to be registered, or null if there is no specification.
        /// </param>
        /// <param name = "sic">
        /// send interceptor chain paired with the new active object.
        /// </param>
        /// <param name = "ric">
        /// receive interceptor chain paired with the new active object.
        /// </param>
        /// <param name = "typTargetType">
        /// type of the target for which a skeleton to be registered. 
        /// </param>
        /// <param name = "objArguments">
        /// the arguments to be used in constructing of the new active object.
        /// </param>
        /// <returns>
        /// the globally unique ID of the new object.
        /// </returns>
        private Guid CreateAndRegisterActiveObject(String strName, String strDescription, Object objSpecification,
                SendInterceptorChain sic, ReceiveInterceptorChain ric, Type typTargetType, Object[] objArguments)
        {
            Object objTarget = null;

            try
            {
                // Builds the argument array as (platform, args...). For example, args {"a", 5}
                // become {platform, "a", 5}.
                Object[] objArgumentsForConstructor = new Object[objArguments.Length + 1];
                objArgumentsForConstructor[0] = plaLocalPlatform;
                // Copies the caller's arguments into the array, shifted one place to the right.
                Array.Copy(objArguments, 0, objArgumentsForConstructor, 1, objArguments.Length);
                objTarget = Activator.CreateInstance(typTargetType, objArgumentsForConstructor);
            }
            catch (MissingMethodException) // There was no constructor with "Platform" as its first argument
            {
                // Only a missing constructor leads to a second attempt with the arguments alone; an
                // exception thrown inside a matching constructor reaches the caller. If this attempt
                // also throws, the exception reaches the caller and nothing is registered.
                objTarget = Activator.CreateInstance(typTargetType, objArguments);
            }

            return RegisterActiveObject(strName, strDescription, objSpecification, sic, ric, objTarget);
        }

        /// <summary>
        /// Registers the given object as an active object. Reserved names receive their reserved unique 
        /// identifiers; all other objects receive a new unique identifier. This active object will have a 
        /// skeleton in front of it, and the provided send and receive interceptor chains.
        /// </summary>
        /// <param name = "strName">
        /// the name to be associated with the new active object.
        /// </param>
        /// <param name = "strDescription">
        /// description of the new active object.
        /// </param>
        /// <param name = "objSpecification">
        /// the specification of the active object to be registered, or null if there is no specification.
        /// </param>
        /// <param name = "sic">
        /// send interceptor chain paired with the new active object.
        /// </param>
        /// <param name = "ric">
        /// receive interceptor chain paired with the new active object.
        /// </param>
        /// <param name = "objTarget">
        /// the object to be the target of the new active object. 
        /// </param>
        /// <returns>
        /// the globally unique ID of the new object.
        /// </returns>
        private Guid RegisterActiveObject(String strName, String strDescription, Object objSpecification,
                SendInterceptorChain sic, ReceiveInterceptorChain ric, Object objTarget)
        {
            Guid guiObjectID;

            // The reserved names map to fixed IDs, so the platform, the IC registry and this
            // registry keep well-known addresses. Registering the same reserved name twice makes
            // the Hashtable Add below throw on the duplicate key.
            if (strName.Equals("Platform")) guiObjectID = Platform.PLATFORM_ID;
            else if (strName.Equals("IC_Registry")) guiObjectID = PlatformInterceptorChainRegistry.IC_REGISTRY_ID;
            else if (strName.Equals("SS_Registry")) guiObjectID = SS_REGISTRY_ID;
            else guiObjectID = Guid.NewGuid();

            // The skeleton is given the send chain only. The receive chain is connected later,
            // during registration.
            ObjectSkeleton osSkeleton = new ObjectSkeleton(guiObjectID, objTarget, sic, strName, "[Skeleton] " + 
                    strDescription, objSpecification);

            // The handler is attached before registration, so call-processing failures are
            // forwarded as soon as the skeleton can receive messages.
            osSkeleton.CallProcessingExceptionEvent += new ExceptionEventDelegate(CallProcessingExceptionEventForwarder);

            RegisterStubOrSkeleton(osSkeleton, sic, ric, htObjectSkeletons, htSkeletonDependencies);

            if (ssrSkeletonRegistered != null) ssrSkeletonRegistered(this, new StubSkeletonRegisteredEventArgs(osSkeleton.ObjectInformation, sic.ObjectInformation.ObjectID, ric.ObjectInformation.ObjectID));

            // The ID is read back from the skeleton, so it reflects what the skeleton reports
            // rather than the local value.
            return osSkeleton.ObjectInformation.ObjectID;
        }

        //************************************************************************************
        // STUBS/SKELETONS
        //************************************************************************************

        /// <summary>
        /// Registers the provided managed object backed by the send and receive interceptor chains, and adds 
        /// the dependency between the managed object and the send and receive interceptor chains.
        /// </summary>
        /// <param name = "mo">
        /// managed object to be registered.
        /// </param>
        /// <param name = "sic">
        /// send interceptor chain paired with the managed object.
        /// </param>
        /// <param name = "ric">
        /// receive interceptor chain paired with the managed object.
        /// </param>
        /// <param name = "htRegistry">
        /// registry in which the managed object is to be registered.
        /// </param>
        /// <param name = "htDependencies">
        /// dependency table to add the managed object.
        /// </param>
        private void RegisterStubOrSkeleton(ManagedObject mo, SendInterceptorChain sic, 
                ReceiveInterceptorChain ric, Hashtable htRegistry, Hashtable htDependencies)
        {
            // Adds to the registry first. If the ID is a duplicate, Add throws here, before the
            // transport or the chains are changed.
            htRegistry.Add(mo.ObjectInformation.ObjectID, mo);

            // The transport sends messages addressed to this ID into the receive chain, not
            // straight to the object. The chain then delivers them to the sink registered next.
            tlTransportLayer.RegisterMessageReceiver(mo.ObjectInformation.ObjectID, ric);
            // The managed object must implement MessageReceiver. Otherwise this cast throws after
            // the registry entry and the transport receiver are already in place.
            ric.RegisterSink(mo.ObjectInformation.ObjectID, (MessageReceiver) mo);

            // Records the object as a dependent of both chains in the chain registry.
            picRegistry.AddDependents(sic.ObjectInformation.ObjectID, ric.ObjectInformation.ObjectID, mo.ObjectInformation);

            // The order is fixed: index 0 is the send chain and index 1 is the receive chain.
            // UnregisterStubOrSkeleton and GetStubOrSkeletonDependencies read the entries by these
            // positions.
            ArrayList aDependents = new ArrayList(2);
            aDependents.Add(sic);
            aDependents.Add(ric);
            htDependencies.Add(mo.ObjectInformation.ObjectID, aDependents);
        }

        /// <summary>
        /// Unregisters the provided managed object, and removes the dependency.
        /// </summary>
        /// <param name = "guiObjectID">
        /// the unique identifier of the managed object to be unregistered.
        /// </param>
        /// <param name = "htRegistry">
        /// registry in which the managed object is registered.
        /// </param>
        /// <param name = "htDependencies">
        /// dependency table from which to remove the managed object.
        /// </param>
        private void UnregisterStubOrSkeleton(Guid guiObjectID, Hashtable htRegistry, Hashtable htDependencies)
        {
            // A missing ID throws before any state is touched, so repeating an unregistration
            // leaves everything unchanged.
            if (!htRegistry.Contains(guiObjectID)) throw new InvalidObjectIDException(guiObjectID);
            htRegistry.Remove(guiObjectID);

            // Detaching from the transport before removing the sink stops new messages from
            // reaching a chain that no longer has this object.
            tlTransportLayer.UnregisterMessageReceiver(guiObjectID);

            // Reads index 1 (the receive chain) and then index 0 (the send chain), following the
            // order set in RegisterStubOrSkeleton.
            ReceiveInterceptorChain ric = (ReceiveInterceptorChain)((ArrayList)htDependencies[guiObjectID])[1];
            ric.UnregisterSink(guiObjectID);
            Guid guiSIChainID = ((ManagedObject)((ArrayList)htDependencies[guiObjectID])[0]).ObjectInformation.ObjectID;
            picRegistry.RemoveDependents(guiSIChainID, ric.ObjectInformation.ObjectID, guiObjectID);
            // The dependency entry is removed last, because the steps above read it.
            htDependencies.Remove(guiObjectID);
        }

        /// <summary>
        /// Retrieves an enumeration of all stubs or skeletons with a particular name in the given hashtable. 
        /// </summary>
        /// <param name = "strName">
        /// the name for which all matching stubs or skeletons are to be retrieved. 
        /// </param>
        /// <param name = "htRegistry">
        /// registry from which management object information is to be retrieved.
        /// </param>
        /// <returns>
        /// an enumeration of all the stubs or skeletons with the specified name in the given registry.
        /// </returns>
        private IEnumerator GetMatchingStubsOrSkeletons(String strName, Hashtable htRegistry)
        {
            ArrayList aInfo = new ArrayList();
            DictionaryEntry dEntry;
            ManagedObject mo;
            IDictionaryEnumerator dEnum = htRegistry.GetEnumerator();
            while (dEnum.MoveNext())
            {
                dEntry = (DictionaryEntry)dEnum.Current;
                mo = (ManagedObject)dEntry.Value;
                // Compares names exactly, with case sensitivity. The matches come out in Hashtable
                // order, which is not registration order.
                if (mo.ObjectInformation.Name.Equals(strName)) aInfo.Add(mo.ObjectInformation);
            }
            return aInfo.GetEnumerator();
        }

        /// <summary>
        /// Retrieves the information for a particular stub or skeleton from the given hashtable.
        /// </summary>
        /// <param name="guiObjectID">
        /// the unique identifier of the stub or skeleton to be retrieved. 
        /// </param>
        /// <param name = "htRegistry">
        /// registry from which management object information is to be retrieved.
        /// </param>
        /// <returns>
        /// the managed object information for the stub or skeleton with the specified unique identifier.
        /// </returns>
        private ManagedObjectInformation GetStubOrSkeleton(Guid guiObjectID, Hashtable htRegistry)
        {
            // Throws for an unknown ID. Hashtable's indexer would return null instead, and the
            // cast below would then fail.
            if (!htRegistry.Contains(guiObjectID)) throw new InvalidObjectIDException(guiObjectID);
            return ((ManagedObject) htRegistry[guiObjectID]).ObjectInformation;
        }

        /// <summary>
        /// Retrieves an enumeration of the dependencies for a given stub or skeleton if the 
        /// specified dependency table has the specified unique identifier.
        /// </summary>
        /// <param name="guiObjectID">
        /// the unique identifier of the stub or skeleton for which all dependencies are to be retrieved. 
        /// </param>
        /// <param name = "htDependencies">
        /// stub or skeleton dependency table from which the dependency list is to be read.
        /// </param>
        /// <returns>
        /// a list of two entries - the managed object information for the registered send interceptor  
        /// chain as the first entry, and the managed object information for the registered receive 
        /// interceptor chain as the second entry.
        /// </returns>
        private ArrayList GetStubOrSkeletonDependencies(Guid guiObjectID, Hashtable htDependencies)
        {
            // Only the dependency table is checked. Entries exist here only for registered
            // objects, because registration and removal update both tables together.
            if (!htDependencies.Contains(guiObjectID)) throw new InvalidObjectIDException(guiObjectID);

            ArrayList alDependencies = new ArrayList(2);
            alDependencies.Add(((ManagedObject)((ArrayList)htDependencies[guiObjectID])[0]).ObjectInformation);
            alDependencies.Add(((ManagedObject)((ArrayList)htDependencies[guiObjectID])[1]).ObjectInformation);
            return alDependencies;
        }

        /// <summary>
        /// Localized accessor method to the call processing exception event.
        /// </summary>
        public event ExceptionEventDelegate CallProcessingExceptionEvent
        {
            // Synchronized accessors lock on this instance, the same monitor that the
            // default-timeout GetActiveObjectProxy overloads take.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { eedCallProcessingException += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { eedCallProcessingException -= value; }
        }

        /// <summary>
        /// Localized accessor method to the result processing exception event.
        /// </summary>
        public event ExceptionEventDelegate ResultProcessingExceptionEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { eedResultProcessingException += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { eedResultProcessingException -= value; }
        }

        /// <summary>
        /// Localized accessor method to the stub registered event.
        /// </summary>
        public event StubSkeletonRegisteredEventDelegate StubRegisteredEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ssrStubRegistered += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ssrStubRegistered -= value; }
        }

        /// <summary>
        /// Localized accessor method to the stub unregistered event.
        /// </summary>
        public event StubSkeletonUnregisteredEventDelegate StubUnregisteredEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ssuStubUnregistered += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ssuStubUnregistered -= value; }
        }

        /// <summary>
        /// Localized accessor method to the skeleton registered event.
        /// </summary>
        public event StubSkeletonRegisteredEventDelegate SkeletonRegisteredEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ssrSkeletonRegistered += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ssrSkeletonRegistered -= value; }
        }

        /// <summary>
        /// Localized accessor method to the skeleton unregistered event.
        /// </summary>
        public event StubSkeletonUnregisteredEventDelegate SkeletonUnregisteredEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ssuSkeletonUnregistered += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ssuSkeletonUnregistered -= value; }
        }

        /// <summary>
        /// Forwards an exception event that has been raised by a skeleton to all the listeners of the 
        /// exception event on the registry by sending the managed object information for the skeleton.
        /// </summary>
        /// <param name = "objSource">
        /// reference to the component that raised the given event.
        /// </param>
        /// <param name = "eeaArgs">
        /// details of the exception that was thrown.
        /// </param>
        private void CallProcessingExceptionEventForwarder(object objSource, ExceptionEventArgs eeaArgs)
        {
            // Listeners receive the skeleton's ManagedObjectInformation as the source, not the
            // skeleton itself, so the skeleton is not exposed. The source must implement
            // ManagedObject, or the cast throws.
            if (eedCallProcessingException != null) eedCallProcessingException(((ManagedObject)objSource).ObjectInformation, eeaArgs);
        }

        /// <summary>
        /// Forwards an exception event that has been raised by a stub to all the listeners of the exception 
        /// event on the registry by sending the managed object information for the stub.
        /// </summary>
        /// <param name = "objSource">
        /// reference to the component that raised the given event.
        /// </param>
        /// <param name = "eeaArgs">
        /// details of the exception that was thrown.
        /// </param>
        private void ResultProcessingExceptionEventForwarder(object objSource, ExceptionEventArgs eeaArgs)
        {
            // As with call-processing failures, the source passed on is the stub's object
            // information rather than the stub.
            if (eedResultProcessingException != null) eedResultProcessingException(((ManagedObject)objSource).ObjectInformation, eeaArgs);
        }
    }
}
