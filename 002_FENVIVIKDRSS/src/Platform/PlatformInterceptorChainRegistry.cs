/*
 * Keeps the platform's send and receive interceptor chains in tables keyed by each chain's object
 * ID. Beside each of those is a parallel table recording which managed objects depend on each
 * chain. Public register, unregister and query methods for each direction lock the platform
 * object, pass the matching pair of tables to shared private helpers, and raise the matching event
 * only once the change has succeeded. Interceptors are built by reflection and placed into a chain
 * at an index. Internal members hand chains to their users and record or drop those users as
 * dependents, and a chain with dependents cannot be unregistered.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;

using FENVIVIK.DRSS;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.Messaging.Transport;

namespace FENVIVIK.DRSS.Platform
{
  /// <summary>
  /// Deriving from MarshalByRefObject means remote callers reach this single instance by reference,
  /// so its tables are shared state guarded by the platform lock.
  /// </summary>
  public class PlatformInterceptorChainRegistry : MarshalByRefObject
  {
    public static Guid IC_REGISTRY_ID = new Guid("00000000-0000-0000-0000-000000000002");
 
    // Platform and transport layer
    private Platform plaLocalPlatform;
    /// <summary>
    /// Given to each new send chain, and passed as the second constructor argument to every
    /// interceptor that CreateAndRegisterInterceptor builds.
    /// </summary>
    private TransportLayer tlTransportLayer;

    // Interceptor-chain list and dependent list
    private Hashtable htSIChains;
    /// <summary>
    /// Created in the constructor and never replaced. The overloads that take no chain ID use it,
    /// and UnregisterChain refuses to remove it.
    /// </summary>
    private SendInterceptorChain sicDefaultSendChain;
    private Hashtable htSICDependents; // Hashtable, keyed by SIC GUID, of Hashtables, keyed by depedent GUID, of ManagedObjectInformation

    // Also interceptor-chain list and dependent list
    private Hashtable htRIChains;
    /// <summary>
    /// Counterpart of the default send chain; it is also set only in the constructor and cannot be
    /// unregistered.
    /// </summary>
    private ReceiveInterceptorChain ricDefaultReceiveChain;
    private Hashtable htRICDependents; // Hashtable, keyed by RIC GUID, of Hashtables, keyed by depedent GUID, of ManagedObjectInformation


    public PlatformInterceptorChainRegistry(Platform plaLocalPlatform, TransportLayer tlTransportLayer)
    {
      this.plaLocalPlatform = plaLocalPlatform;
      this.tlTransportLayer = tlTransportLayer;

      htSIChains = new Hashtable();
      htSICDependents = new Hashtable();
      htRIChains = new Hashtable();
      htRICDependents = new Hashtable();

      // The defaults are built and registered here, each with an empty dependents table. From the
      // start, the chain table and the dependents table for each direction hold the same keys.
      // Only the send chain receives the transport layer.
      sicDefaultSendChain = new SendInterceptorChain(tlTransportLayer, "Default", "The default send-interceptor chain.", null);
      htSIChains.Add(sicDefaultSendChain.ObjectInformation.ObjectID, sicDefaultSendChain);
      htSICDependents.Add(sicDefaultSendChain.ObjectInformation.ObjectID, new Hashtable());
      ricDefaultReceiveChain = new ReceiveInterceptorChain("Default", "The default receive-interceptor chain.", null);
      htRIChains.Add(ricDefaultReceiveChain.ObjectInformation.ObjectID, ricDefaultReceiveChain);
      htRICDependents.Add(ricDefaultReceiveChain.ObjectInformation.ObjectID, new Hashtable());
    }


    public Guid RegisterSIChain(string strName, string strDescription, object objSpecification)
    {
      SendInterceptorChain sicNewChain;

      // The platform object is the one lock shared by every member that touches the tables.
      // Monitor locks are re-entrant, so wrapper overloads that call other locked methods on the
      // same thread do not block.
      lock (plaLocalPlatform)
      {
        // If RegisterChain throws, for instance on a duplicate ID rejected by Hashtable.Add, the
        // event below is not raised and no ID is returned.
        sicNewChain = new SendInterceptorChain(tlTransportLayer, strName, strDescription, objSpecification);
        RegisterChain(sicNewChain, htSIChains, htSICDependents); // Same regardless of chain type

        // Raise the ChainRegistered event
        if (evtSIChainRegistered != null) evtSIChainRegistered(this, new ChainRegisteredEventArgs(sicNewChain.ObjectInformation));

        // The event was raised inside the lock and only after registration succeeded, so handlers
        // see the new chain in place. A handler that calls into the registry from another thread
        // waits for this lock.
        return sicNewChain.ObjectInformation.ObjectID;
      }
    }


    public void UnregisterSIChain(Guid guiChainID)
    {
      lock (plaLocalPlatform)
      {
        // UnregisterChain throws for an unknown ID, for a chain that still has dependents, or for
        // a default chain. In each case both tables stay unchanged and the event below is skipped.
        UnregisterChain(guiChainID, htSIChains, htSICDependents);

        // Raise the ChainUnregistered event
        if (evtSIChainUnregistered != null) evtSIChainUnregistered(this, new ChainUnregisteredEventArgs(guiChainID));
      }
    }


    public IEnumerator GetSIChains()
    {
      lock (plaLocalPlatform)
      {
        // The enumerator is obtained while the lock is held but is consumed by the caller after
        // the lock is released.
        return MOIEnumeratorFactory.GetMOIEnumerator(htSIChains.Values);
      }
    }

    public ManagedObjectInformation GetSIChain(Guid guiChainID)
    {
      lock (plaLocalPlatform)
      {
        return GetChain(guiChainID, htSIChains);
      }
    }

    public IEnumerator GetMatchingSIChains(string strName)
    {
      lock (plaLocalPlatform)
      {
        return GetMatchingChains(strName, htSIChains);
      }
    }

    public IEnumerator GetSIChainElements(Guid guiChainID)
    {
      lock (plaLocalPlatform)
      {
        return GetChainElements(guiChainID, htSIChains);
      }
    }

    public IEnumerator GetSIChainDependents(Guid guiChainID)
    {
      lock (plaLocalPlatform)
      {
        return GetChainDependents(guiChainID, htSICDependents);
      }
    }


    public Guid RegisterRIChain(string strName, string strDescription, object objSpecification)
    {
      ReceiveInterceptorChain ricNewChain;

      lock (plaLocalPlatform)
      {
        // Unlike send chains, receive chains are built without the transport layer.
        ricNewChain = new ReceiveInterceptorChain(strName, strDescription, objSpecification);
        RegisterChain(ricNewChain, htRIChains, htRICDependents); // Same regardless of chain type

        // Raise the ChainRegistered event
        if (evtRIChainRegistered != null) evtRIChainRegistered(this, new ChainRegisteredEventArgs(ricNewChain.ObjectInformation));

        return ricNewChain.ObjectInformation.ObjectID;
      }
    }


    public void UnregisterRIChain(Guid guiChainID)
    {
      lock (plaLocalPlatform)
      {
        UnregisterChain(guiChainID, htRIChains, htRICDependents);

        // Raise the ChainUnregistered event
        if (evtRIChainUnregistered != null) evtRIChainUnregistered(this, new ChainUnregisteredEventArgs(guiChainID));
      }
    }


    public IEnumerator GetRIChains()
    {
      lock (plaLocalPlatform)
      {
        return MOIEnumeratorFactory.GetMOIEnumerator(htRIChains.Values);
      }
    }

    public ManagedObjectInformation GetRIChain(Guid guiChainID)
    {
      lock (plaLocalPlatform)
      {
        return GetChain(guiChainID, htRIChains);
      }
    }

    public IEnumerator GetMatchingRIChains(string strName)
    {
      lock (plaLocalPlatform)
      {
        return GetMatchingChains(strName, htRIChains);
      }
    }

    public IEnumerator GetRIChainElements(Guid guiChainID)
    {
      lock (plaLocalPlatform)
      {
        return GetChainElements(guiChainID, htRIChains);
      }
    }

    public IEnumerator GetRIChainDependents(Guid guiChainID)
    {
      lock (plaLocalPlatform)
      {
        return GetChainDependents(guiChainID, htRICDependents);
      }
    }

    // Several helper methods to minimize code duplication. These methods must always be called within a lock
    // statement on the platform object, and the uniqueness of the chain ID must be checked before they are
    // called
    private void RegisterChain(ManagedObject moChain, Hashtable htChains, Hashtable htDependents)
    {
      // Hashtable.Add throws ArgumentException when the ID is already a key, so a duplicate fails
      // on the chain table before the dependents table is touched.
      htChains.Add(moChain.ObjectInformation.ObjectID, moChain);
      htDependents.Add(moChain.ObjectInformation.ObjectID, new Hashtable());
    }

    private void UnregisterChain(Guid guiChainID, Hashtable htChains, Hashtable htDependents)
    {
      // This check must come first: for a missing ID the dependents indexer yields null, and the
      // Count access below would fail with a NullReferenceException instead of
      // InvalidObjectIDException.
      if (htChains.ContainsKey(guiChainID) == false) throw new InvalidObjectIDException(guiChainID);
      if (((Hashtable)htDependents[guiChainID]).Count > 0) throw new DependencyViolationException();

      // This runs after the dependents test, so a default chain that still has dependents raises
      // the plain DependencyViolationException rather than this message. Comparing against both
      // defaults lets the same test serve either direction's table.
      if (htChains[guiChainID] == sicDefaultSendChain || htChains[guiChainID] == ricDefaultReceiveChain)
        throw new DependencyViolationException("Default interceptor chains cannot be unregistered.");

      // Both tables are updated together, so each chain ID keeps exactly one dependents entry.
      htChains.Remove(guiChainID);
      htDependents.Remove(guiChainID);
    }

    private ManagedObjectInformation GetChain(Guid guiChainID, Hashtable htChains)
    {
      // Callers get only the chain's descriptive information, never the chain object itself.
      // Internal code uses RetrieveInterceptorChains to get the object.
      if (htChains.ContainsKey(guiChainID) == false) throw new InvalidObjectIDException(guiChainID);
      return ((ManagedObject)htChains[guiChainID]).ObjectInformation;
    }

    private IEnumerator GetMatchingChains(string strName, Hashtable htChains)
    {
      // Matches use string.Equals, an exact case-sensitive comparison, and a null name matches
      // nothing. Names are not keys, so two chains both named "Audit" are both returned, and with
      // no match the enumerator is empty. Results go into a new list, so later table changes do
      // not affect it.
      ArrayList alMatchedMOIs = new ArrayList();
      DictionaryEntry pair;
      ManagedObject moNextMO;

      IDictionaryEnumerator enumChain = htChains.GetEnumerator();
      while (enumChain.MoveNext())
      {
        pair = (DictionaryEntry)enumChain.Current;
        moNextMO = (ManagedObject)pair.Value;

        if (moNextMO.ObjectInformation.Name.Equals(strName)) alMatchedMOIs.Add(moNextMO.ObjectInformation);
      }

      return alMatchedMOIs.GetEnumerator();
    }

    private IEnumerator GetChainElements(Guid guiChainID, Hashtable htChains)
    {
      if (htChains.ContainsKey(guiChainID) == false) throw new InvalidObjectIDException(guiChainID);
      // The chain object itself must be enumerable, and the enumerator comes straight from it, so
      // what it yields is whatever the chain exposes.
      return ((IEnumerable)htChains[guiChainID]).GetEnumerator();
    }

    private IEnumerator GetChainDependents(Guid guiChainID, Hashtable htDependents)
    {
      // The dependents table has the same keys as the chain table, so testing it here is
      // equivalent to testing the chain table.
      if (htDependents.ContainsKey(guiChainID) == false) throw new InvalidObjectIDException(guiChainID);
      // A snapshot of the dependents, so later changes to the table do not break the enumeration.
      return new ArrayList(((Hashtable)htDependents[guiChainID]).Values).GetEnumerator();
    }


    /// <summary>
    /// Shortcut that targets the default send chain. The nested call takes the platform lock again,
    /// which the same thread is allowed to do.
    /// </summary>
    public Guid RegisterSendInterceptor(int intIndex, Type typInterceptor, params object[] objArguments)
    {
      lock (plaLocalPlatform)
      {
        return RegisterSendInterceptor(sicDefaultSendChain.ObjectInformation.ObjectID, intIndex, typInterceptor, objArguments);
      }
    }

    public Guid RegisterSendInterceptor(Guid guiChainID, int intIndex, Type typInterceptor, params object[] objArguments)
    {
      ManagedObject moNewIC;

      lock (plaLocalPlatform)
      {
        // Fails with InvalidObjectIDException for an unknown chain or
        // InvalidInterceptorTypeException for a type not derived from SendInterceptor. In both
        // cases no event is raised.
        moNewIC = CreateAndRegisterInterceptor(guiChainID, intIndex, typInterceptor, objArguments, typeof(SendInterceptor), htSIChains);

        // Raise the InterceptorRegistered event
        if (evtSIRegistered != null) evtSIRegistered(this, new InterceptorRegisteredEventArgs(guiChainID, intIndex, moNewIC.ObjectInformation));

        return moNewIC.ObjectInformation.ObjectID;
      }
    }


    /// <summary>
    /// Shortcut that removes the interceptor at the given index from the default send chain.
    /// </summary>
    public void UnregisterSendInterceptor(int intIndex)
    {
      lock (plaLocalPlatform)
      {
        UnregisterSendInterceptor(sicDefaultSendChain.ObjectInformation.ObjectID, intIndex);
      }
    }

    public void UnregisterSendInterceptor(Guid guiChainID, int intIndex)
    {
      lock (plaLocalPlatform)
      {
        UnregisterInterceptor(guiChainID, intIndex, htSIChains);

        // Raise the InterceptorUnregistered event
        if (evtSIUnregistered != null) evtSIUnregistered(this, new InterceptorUnregisteredEventArgs(guiChainID, intIndex));
      }
    }


    /// <summary>
    /// Shortcut that targets the default receive chain; it works the same way as the send overload.
    /// </summary>
    public Guid RegisterReceiveInterceptor(int intIndex, Type typInterceptor, params object[] objArguments)
    {
      lock (plaLocalPlatform)
      {
        return RegisterReceiveInterceptor(ricDefaultReceiveChain.ObjectInformation.ObjectID, intIndex, typInterceptor, objArguments);
      }
    }

    public Guid RegisterReceiveInterceptor(Guid guiChainID, int intIndex, Type typInterceptor, params object[] objArguments)
    {
      ManagedObject moNewIC;

      lock (plaLocalPlatform)
      {
        // The required base type here is ReceiveInterceptor, so a send interceptor type is
        // rejected for a receive chain.
        moNewIC = CreateAndRegisterInterceptor(guiChainID, intIndex, typInterceptor, objArguments, typeof(ReceiveInterceptor), htRIChains);

        // Raise the InterceptorRegistered event
        if (evtRIRegistered != null) evtRIRegistered(this, new InterceptorRegisteredEventArgs(guiChainID, intIndex, moNewIC.ObjectInformation));

        return moNewIC.ObjectInformation.ObjectID;
      }
    }


    public void UnregisterReceiveInterceptor(int intIndex)
    {
      lock (plaLocalPlatform)
      {
        UnregisterReceiveInterceptor(ricDefaultReceiveChain.ObjectInformation.ObjectID, intIndex);
      }
    }

    public void UnregisterReceiveInterceptor(Guid guiChainID, int intIndex)
    {
      lock (plaLocalPlatform)
      {
        UnregisterInterceptor(guiChainID, intIndex, htRIChains);

        // Raise the InterceptorUnregistered event
        if (evtRIUnregistered != null) evtRIUnregistered(this, new InterceptorUnregisteredEventArgs(guiChainID, intIndex));
      }
    }


    // A helper method (within lock statement)
    private ManagedObject CreateAndRegisterInterceptor(Guid guiChainID, int intIndex, Type typInterceptor, object[] objArguments, Type typRequiredSubtype, Hashtable htChains)
    {
      // Both checks run before any instance is made, so no constructor runs for an unknown chain
      // or for a type outside the required base type.
      if (htChains.ContainsKey(guiChainID) == false) throw new InvalidObjectIDException(guiChainID);
      if (typRequiredSubtype.IsAssignableFrom(typInterceptor) == false) throw new InvalidInterceptorTypeException(typInterceptor);
      
      ManagedObject moNewIC = null;
      try
      {
        // The platform and transport layer are put in front of the caller's arguments, and
        // Activator then picks the constructor that matches the full list. For example, arguments
        // ("log", 3) become (platform, transport, "log", 3).
        object[] objFullArguments = new object[objArguments.Length + 2];
        objFullArguments[0] = plaLocalPlatform;
        objFullArguments[1] = tlTransportLayer;
        System.Array.Copy(objArguments, 0, objFullArguments, 2, objArguments.Length);
        
        moNewIC = (ManagedObject)Activator.CreateInstance(typInterceptor, objFullArguments);
      }
      catch (MissingMethodException)
      {
        // Only a missing constructor leads here; an exception thrown inside a constructor that did
        // match goes to the caller. An exception from this second attempt goes to the caller,
        // and the chain is left unchanged.
        moNewIC = (ManagedObject)Activator.CreateInstance(typInterceptor, objArguments);
      }
      ((InterceptorChain)htChains[guiChainID]).RegisterInterceptor(intIndex, moNewIC);

      // The instance is returned so the caller can put its ObjectInformation in the event and
      // return its ID. intIndex is passed on unchecked, so how it is handled is left to the
      // chain's RegisterInterceptor.
      return moNewIC;
    }

    // Another helper method (within lock statement)
    private void UnregisterInterceptor(Guid guiChainID, int intIndex, Hashtable htChains)
    {
      // An unknown chain ID raises InvalidObjectIDException here, as on the register path; any
      // check on the index happens inside the chain.
      if (htChains.ContainsKey(guiChainID) == false) throw new InvalidObjectIDException(guiChainID);
      ((InterceptorChain)htChains[guiChainID]).UnregisterInterceptor(intIndex);
    }


    /// <summary>
    /// Both IDs are checked before either out parameter is assigned, so a bad ID throws before any
    /// chain is handed out. Unlike GetSIChain, this returns the live chain objects rather than
    /// their information.
    /// </summary>
    internal void RetrieveInterceptorChains(Guid guiSIChainID, Guid guiRIChainID, out SendInterceptorChain sic, out ReceiveInterceptorChain ric)
    {
      lock (plaLocalPlatform)
      {
        if (htSIChains.ContainsKey(guiSIChainID) == false) throw new InvalidObjectIDException(guiSIChainID);
        if (htRIChains.ContainsKey(guiRIChainID) == false) throw new InvalidObjectIDException(guiRIChainID);

        sic = (SendInterceptorChain)htSIChains[guiSIChainID];
        ric = (ReceiveInterceptorChain)htRIChains[guiRIChainID];
      }
    }


    /// <summary>
    /// Read without the lock; the fields behind these properties are assigned only in the
    /// constructor.
    /// </summary>
    internal SendInterceptorChain DefaultSIC { get { return sicDefaultSendChain; } }
    internal ReceiveInterceptorChain DefaultRIC { get { return ricDefaultReceiveChain; } }


    /// <summary>
    /// Records the dependent under both chains, keyed by its ID, so UnregisterChain refuses either
    /// chain until RemoveDependents is called. The chain IDs are not checked here: an unknown ID
    /// yields a null table and a NullReferenceException. Adding the same dependent ID twice makes
    /// Hashtable.Add throw ArgumentException.
    /// </summary>
    internal void AddDependents(Guid guiSIChainID, Guid guiRIChainID, ManagedObjectInformation moiDependent)
    {
      lock (plaLocalPlatform)
      {
        ((Hashtable)htSICDependents[guiSIChainID]).Add(moiDependent.ObjectID, moiDependent);
        ((Hashtable)htRICDependents[guiRIChainID]).Add(moiDependent.ObjectID, moiDependent);
      }
    }

    /// <summary>
    /// Hashtable.Remove ignores a dependent ID that is not present, so removing the same dependent
    /// twice does nothing more. An unknown chain ID still fails on the null table.
    /// </summary>
    internal void RemoveDependents(Guid guiSIChainID, Guid guiRIChainID, Guid guiDependentID)
    {
      lock (plaLocalPlatform)
      {
        ((Hashtable)htSICDependents[guiSIChainID]).Remove(guiDependentID);
        ((Hashtable)htRICDependents[guiRIChainID]).Remove(guiDependentID);
      }
    }


    #region Event Support
	
    // Chain events
    public event ChainRegisteredEventDelegate SIChainRegisteredEvent
    {
      // These accessors are marked Synchronized, so they lock on this registry instance, not on
      // the platform object. Subscribing is therefore serialized separately from the table
      // operations that raise the events.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        evtSIChainRegistered += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        evtSIChainRegistered -= value;
      }
    }

    public event ChainUnregisteredEventDelegate SIChainUnregisteredEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        evtSIChainUnregistered += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        evtSIChainUnregistered -= value;
      }
    }

    public event ChainRegisteredEventDelegate RIChainRegisteredEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        evtRIChainRegistered += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        evtRIChainRegistered -= value;
      }
    }

    public event ChainUnregisteredEventDelegate RIChainUnregisteredEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        evtRIChainUnregistered += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        evtRIChainUnregistered -= value;
      }
    }


    /// <summary>
    /// Backing delegates invoked by the chain register and unregister methods. Each is null while
    /// it has no subscriber, which is why every raise site tests it first.
    /// </summary>
    private ChainRegisteredEventDelegate evtSIChainRegistered;
    private ChainUnregisteredEventDelegate evtSIChainUnregistered;
    private ChainRegisteredEventDelegate evtRIChainRegistered;
    private ChainUnregisteredEventDelegate evtRIChainUnregistered;


    // Interceptor events
    public event InterceptorRegisteredEventDelegate SIRegisteredEvent
    {
      // Same pattern as the chain events; these fire after an interceptor is added to or removed
      // from a chain, and carry the chain ID and index.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        evtSIRegistered += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        evtSIRegistered -= value;
      }
    }

    public event InterceptorUnregisteredEventDelegate SIUnregisteredEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        evtSIUnregistered += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        evtSIUnregistered -= value;
      }
    }

    public event InterceptorRegisteredEventDelegate RIRegisteredEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        evtRIRegistered += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        evtRIRegistered -= value;
      }
    }

    public event InterceptorUnregisteredEventDelegate RIUnregisteredEvent
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        evtRIUnregistered += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        evtRIUnregistered -= value;
      }
    }


    /// <summary>
    /// Backing delegates for the interceptor events; each is null until a handler subscribes.
    /// </summary>
    private InterceptorRegisteredEventDelegate evtSIRegistered;
    private InterceptorUnregisteredEventDelegate evtSIUnregistered;
    private InterceptorRegisteredEventDelegate evtRIRegistered;
    private InterceptorUnregisteredEventDelegate evtRIUnregistered;
	
    #endregion
  }
}
