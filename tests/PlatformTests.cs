/*
 * Tests the platform layer directly. TagSendInterceptor pushes a content layer marked with an ID
 * derived from its tag, and TagReceiveInterceptor is built to consume layers with that same ID.
 * Settings exercises the externalized field representation. The tests cover remote invocation,
 * both registries and their events and errors, interceptor order and type checks, stalled messages
 * that are delivered once a consumer is added, a send to a peer that never reads, and
 * round-tripping a representation.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;

using FENVIVIK.DRSS.ExternalizingObject;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.Messaging;
using FENVIVIK.DRSS.Platform.Messaging.Interception;
using FENVIVIK.DRSS.Platform.MethodInvocation;

using Xunit;

namespace FENVIVIK.Tests
{
	public class TagSendInterceptor : SendInterceptor
	{
		/// <summary>
		/// Static and shared by every instance and test, and cleared before it is checked.
		/// Interceptors run on platform threads, hence the synchronized wrapper.
		/// </summary>
		public static ArrayList alOrder = ArrayList.Synchronized(new ArrayList());
		private string strTag;

		/// <summary>
		/// Each tag has a content provider ID of its own.
		/// </summary>
		public static Guid TagID(string strTag) { return new Guid(strTag.GetHashCode(), 0, 0, new byte[8]); }

		public TagSendInterceptor(string strTag) : base("Tag_" + strTag, "Pushes a tag layer.", null)
		{
			this.strTag = strTag;
			// guiContentProviderID marks each pushed layer as coming from this tag.
			guiContentProviderID = TagID(strTag);
		}

		public override void InterceptMessage(int intThreadID, ref Message msg)
		{
			alOrder.Add(strTag);
			// Each call adds one layer on top, so a chain of two tag interceptors leaves two
			// layers with the last pushed on top.
			msg.MessageContent.Push(new MessageContentLayer(strTag, guiContentProviderID));
		}
	}

	public class TagReceiveInterceptor : ReceiveInterceptor
	{
		public TagReceiveInterceptor(string strTag) : base("Tag", "Pops a tag layer.", null)
		{
			// The consumer ID equals the provider ID of the same tag, which pairs this interceptor
			// with the matching send interceptor.
			guiContentConsumerID = TagSendInterceptor.TagID(strTag);
		}

		public override void InterceptMessage(ref Message msg)
		{
			// Pops the top layer without checking its ID.
			msg.MessageContent.Pop();
		}
	}

	public class Settings : ExternalizingObjectBase
	{
		/// <summary>
		/// The private field is included in Representation under its field name "strName".
		/// </summary>
		private string strName = "node";
		public int intPort = 9001;
		public string Name { get { return strName; } }
	}

	/// <summary>
	/// Remote invocation between platforms, the registries, stalled messages and the externalized
	/// representation.
	/// </summary>
	public class PlatformTests
	{
		[Fact]
		public void RemoteCallsReturnValuesOutArgumentsExceptionsAndTimeouts()
		{
			Platform plaTarget = TestSupport.StartPlatform(9401, 5000);
			// Sleep(3000) below runs longer than this caller waits, so it ends in
			// ResponseTimeoutException.
			Platform plaCaller = TestSupport.StartPlatform(9402, 1000);
			Calculator calTarget = new Calculator();
			Guid guiTarget = plaTarget.StubSkeletonRegistry.RegisterActiveObject("Calc", "A calculator.", null, calTarget);

			Calculator calProxy = (Calculator)TestSupport.Proxy(plaCaller, 9401, guiTarget, typeof(Calculator));
			Assert.Equal(5, calProxy.Add(2, 3));
			int intQuotient, intRemainder;
			// Out arguments are sent back to the caller: 7 / 2 gives quotient 3 and remainder 1.
			calProxy.Divide(7, 2, out intQuotient, out intRemainder);
			Assert.Equal(3, intQuotient);
			Assert.Equal(1, intRemainder);

			int intValue = 4;
			// A ref argument goes to the target and comes back changed: 4 becomes 8.
			calProxy.Twice(ref intValue);
			Assert.Equal(8, intValue);

			// The target's exception reaches the caller with its type unchanged, and IsType
			// requires exactly InvalidOperationException.
			Assert.IsType<InvalidOperationException>(Record.Exception(delegate { calProxy.Fail(); }));

			Assert.Throws<ResponseTimeoutException>(delegate { calProxy.Sleep(3000); });
		}

		[Fact]
		public void ActiveObjectsAreBuiltWithThePlatformOrWithTheArgumentsAlone()
		{
			Platform plaTarget = TestSupport.StartPlatform(9403, 5000);
			// With "calc", the object's Echo output includes the platform port ("calc@9403:x").
			// With 4 it is built from the argument alone ("offset 4:x").
			Guid guiWithPlatform = plaTarget.StubSkeletonRegistry.RegisterActiveObject("P", "", null, typeof(Calculator), "calc");
			Guid guiAlone = plaTarget.StubSkeletonRegistry.RegisterActiveObject("A", "", null, typeof(Calculator), 4);

			Assert.Equal("calc@9403:x", ((Calculator)TestSupport.Proxy(plaTarget, 9403, guiWithPlatform, typeof(Calculator))).Echo("x"));
			Assert.Equal("offset 4:x", ((Calculator)TestSupport.Proxy(plaTarget, 9403, guiAlone, typeof(Calculator))).Echo("x"));

			// A constructor that throws is not tried again with the arguments alone.
			Exception excThrown = Assert.Throws<TargetInvocationException>(delegate { plaTarget.StubSkeletonRegistry.RegisterActiveObject("F", "", null, typeof(Calculator), ""); });
			Assert.IsType<ArgumentException>(excThrown.InnerException);
		}

		[Fact]
		public void ChainRegistryRules()
		{
			Platform pla = TestSupport.StartPlatform(9404, 5000);
			PlatformInterceptorChainRegistry picRegistry = pla.InterceptorChainRegistry;
			ArrayList alEvents = new ArrayList();
			picRegistry.SIChainRegisteredEvent += delegate(object objSource, ChainRegisteredEventArgs crArgs) { alEvents.Add("registered"); };
			picRegistry.SIChainUnregisteredEvent += delegate(object objSource, ChainUnregisteredEventArgs cuArgs) { alEvents.Add("unregistered"); };

			Guid guiChain = picRegistry.RegisterSIChain("Mine", "My chain.", null);
			ArrayList alChains = TestSupport.Names(picRegistry.GetSIChains());
			alChains.Sort();
			Assert.Equal(new ArrayList { "Default", "Mine" }, alChains);
			Assert.Equal("Mine", picRegistry.GetSIChain(guiChain).Name);
			// Name matching is case-sensitive: "Mine" matches and "mine" does not.
			Assert.Single(TestSupport.Names(picRegistry.GetMatchingSIChains("Mine")));
			Assert.Empty(TestSupport.Names(picRegistry.GetMatchingSIChains("mine")));
			Assert.False(picRegistry.GetSIChainElements(guiChain).MoveNext());

			// A chain with a dependent, and the default chains, stay.
			Guid guiRIChain = picRegistry.RegisterRIChain("MineR", "", null);
			// Calc is registered on both new chains, which makes it a dependent that blocks
			// unregistering them.
			Guid guiObject = pla.StubSkeletonRegistry.RegisterActiveObject("Calc", "", null, guiChain, guiRIChain, new Calculator());
			Assert.Equal(new ArrayList { "Calc" }, TestSupport.Names(picRegistry.GetSIChainDependents(guiChain)));
			Assert.Throws<DependencyViolationException>(delegate { picRegistry.UnregisterSIChain(guiChain); });
			// The default receive chain cannot be unregistered either.
			Assert.Throws<DependencyViolationException>(delegate { picRegistry.UnregisterRIChain(TestSupport.DefaultRIC(pla)); });

			pla.StubSkeletonRegistry.UnregisterActiveObject(guiObject);
			// With its dependent gone the chain can be removed. One event fires each way, and a
			// second removal fails because the ID is gone.
			picRegistry.UnregisterSIChain(guiChain);
			Assert.Equal(new ArrayList { "Default" }, TestSupport.Names(picRegistry.GetSIChains()));
			Assert.Equal(new ArrayList { "registered", "unregistered" }, alEvents);
			Assert.Throws<InvalidObjectIDException>(delegate { picRegistry.UnregisterSIChain(guiChain); });
			Assert.Throws<InvalidObjectIDException>(delegate { picRegistry.GetRIChain(Guid.NewGuid()); });
		}

		[Fact]
		public void InterceptorsRunInIndexOrderAndAreTypeChecked()
		{
			Platform plaTarget = TestSupport.StartPlatform(9405, 5000);
			Platform plaCaller = TestSupport.StartPlatform(9406, 1000);
			PlatformInterceptorChainRegistry picCaller = plaCaller.InterceptorChainRegistry;
			ArrayList alEvents = new ArrayList();
			picCaller.SIRegisteredEvent += delegate(object objSource, InterceptorRegisteredEventArgs irArgs) { alEvents.Add("+" + irArgs.Index); };
			picCaller.SIUnregisteredEvent += delegate(object objSource, InterceptorUnregisteredEventArgs iuArgs) { alEvents.Add("-" + iuArgs.Index); };

			Guid guiChain = picCaller.RegisterSIChain("Tags", "", null);
			// Both are inserted at index 0, so the later "first" pushes "second" to index 1 and
			// runs before it.
			picCaller.RegisterSendInterceptor(guiChain, 0, typeof(TagSendInterceptor), "second");
			picCaller.RegisterSendInterceptor(guiChain, 0, typeof(TagSendInterceptor), "first");
			Assert.Equal(new ArrayList { "Tag_first", "Tag_second" }, TestSupport.Names(picCaller.GetSIChainElements(guiChain)));
			// A receive interceptor type is refused on a send chain. Registering it as a receive
			// interceptor fails too, because guiChain is not a receive chain ID.
			Assert.Throws<InvalidInterceptorTypeException>(delegate { picCaller.RegisterSendInterceptor(guiChain, 0, typeof(TagReceiveInterceptor)); });
			Assert.Throws<InvalidObjectIDException>(delegate { picCaller.RegisterReceiveInterceptor(guiChain, 0, typeof(TagReceiveInterceptor)); });

			// The receiving chain needs a consumer for each tag layer, in the order the layers lie.
			Guid guiRIChain = plaTarget.InterceptorChainRegistry.RegisterRIChain("Untag", "", null);
			// "second" goes in at index 0 ahead of "first". The send side pushes first then
			// second, leaving "second" on top, so the receive chain pops second before first.
			plaTarget.InterceptorChainRegistry.RegisterReceiveInterceptor(guiRIChain, 0, typeof(TagReceiveInterceptor), "first");
			plaTarget.InterceptorChainRegistry.RegisterReceiveInterceptor(guiRIChain, 0, typeof(TagReceiveInterceptor), "second");
			Guid guiTarget = plaTarget.StubSkeletonRegistry.RegisterActiveObject("Calc", "", null, TestSupport.DefaultSIC(plaTarget), guiRIChain, new Calculator());
			Calculator calProxy = (Calculator)plaCaller.StubSkeletonRegistry.GetActiveObjectProxy(new PlatformHostedObjectAddress(TestSupport.EndPoint(9405), guiTarget),
				typeof(Calculator), guiChain, TestSupport.DefaultRIC(plaCaller));
			TagSendInterceptor.alOrder.Clear();
			Assert.Equal(7, calProxy.Add(3, 4));
			Assert.Equal(new ArrayList { "first", "second" }, TagSendInterceptor.alOrder);

			// Removing index 0 drops "Tag_first". Events report indexes only: +0, +0, -0.
			picCaller.UnregisterSendInterceptor(guiChain, 0);
			Assert.Equal(new ArrayList { "Tag_second" }, TestSupport.Names(picCaller.GetSIChainElements(guiChain)));
			Assert.Equal(new ArrayList { "+0", "+0", "-0" }, alEvents);

			// An untagged call makes the second consumer pop an empty stack; the chain and the
			// transport stay open to changes afterwards.
			Calculator calUntagged = (Calculator)TestSupport.Proxy(plaCaller, 9405, guiTarget, typeof(Calculator));
			// The untagged call never gets a response, so the caller sees
			// ResponseTimeoutException.
			Assert.Throws<ResponseTimeoutException>(delegate { calUntagged.Add(1, 1); });
			Thread thdChange = new Thread(delegate()
			{
				plaTarget.InterceptorChainRegistry.UnregisterReceiveInterceptor(guiRIChain, 0);
				plaTarget.StubSkeletonRegistry.UnregisterActiveObject(guiTarget);
			});
			// The changes run on a background thread and must finish within 5 s; if they hang, the
			// thread does not keep the test process alive.
			thdChange.IsBackground = true;
			thdChange.Start();
			Assert.True(thdChange.Join(5000));
		}

		[Fact]
		public void StubAndSkeletonRegistryRules()
		{
			Platform pla = TestSupport.StartPlatform(9407, 5000);
			PlatformStubSkeletonRegistry pssRegistry = pla.StubSkeletonRegistry;
			ArrayList alEvents = new ArrayList();
			pssRegistry.SkeletonRegisteredEvent += delegate(object objSource, StubSkeletonRegisteredEventArgs ssrArgs) { alEvents.Add("+" + ssrArgs.ObjectInformation.Name); };
			pssRegistry.SkeletonUnregisteredEvent += delegate(object objSource, StubSkeletonUnregisteredEventArgs ssuArgs) { alEvents.Add("-skeleton"); };
			pssRegistry.StubRegisteredEvent += delegate(object objSource, StubSkeletonRegisteredEventArgs ssrArgs) { alEvents.Add("+stub"); };

			ArrayList alObjects = TestSupport.Names(pssRegistry.GetActiveObjects());
			alObjects.Sort();
			// A new platform already holds three active objects, each reachable at its fixed ID.
			Assert.Equal(new ArrayList { "IC_Registry", "Platform", "SS_Registry" }, alObjects);
			Assert.Equal("SS_Registry", pssRegistry.GetActiveObject(PlatformStubSkeletonRegistry.SS_REGISTRY_ID).Name);
			Assert.Equal("Platform", pssRegistry.GetActiveObject(Platform.PLATFORM_ID).Name);
			Assert.Equal("IC_Registry", pssRegistry.GetActiveObject(PlatformInterceptorChainRegistry.IC_REGISTRY_ID).Name);

			Guid guiObject = pssRegistry.RegisterActiveObject("Calc", "", null, new Calculator());
			Assert.Equal(new ArrayList { "Calc" }, TestSupport.Names(pssRegistry.GetMatchingActiveObjects("Calc")));
			// An object registered without chains depends on the two Default chains.
			Assert.Equal(new ArrayList { "Default", "Default" }, new ArrayList { ((ManagedObjectInformation)pssRegistry.GetActiveObjectDependencies(guiObject)[0]).Name,
				((ManagedObjectInformation)pssRegistry.GetActiveObjectDependencies(guiObject)[1]).Name });

			// Making a proxy through this platform registers a stub, which then appears in
			// GetProxies with two dependencies.
			Calculator calProxy = (Calculator)TestSupport.Proxy(pla, 9407, guiObject, typeof(Calculator));
			IEnumerator enuProxies = pssRegistry.GetProxies();
			Assert.True(enuProxies.MoveNext());
			Guid guiProxy = ((ManagedObjectInformation)enuProxies.Current).ObjectID;
			Assert.Equal(2, pssRegistry.GetProxyDependencies(guiProxy).Count);
			Assert.Single(TestSupport.Names(pssRegistry.GetMatchingProxies(pssRegistry.GetProxy(guiProxy).Name)));

			// An object is unregistered while a call to it is still running.
			Thread thdCall = new Thread(delegate() { calProxy.Sleep(1000); });
			thdCall.Start();
			// The 300 ms pause lets the 1000 ms call start before its object is unregistered, and
			// the call's thread must still end within 5 s.
			Thread.Sleep(300);
			pssRegistry.UnregisterActiveObject(guiObject);
			Assert.True(thdCall.Join(5000));
			Assert.Throws<InvalidObjectIDException>(delegate { pssRegistry.GetActiveObject(guiObject); });
			Assert.Throws<InvalidObjectIDException>(delegate { pssRegistry.UnregisterActiveObject(guiObject); });
			// The object's ID is no proxy ID, so proxy lookups with it fail as well.
			Assert.Throws<InvalidObjectIDException>(delegate { pssRegistry.GetProxyDependencies(guiObject); });
			// No "+stub" event fires for the skeleton side, and unregistering gives a single
			// "-skeleton".
			Assert.Equal(new ArrayList { "+Calc", "+stub", "-skeleton" }, alEvents);
		}

		[Fact]
		public void UnrecognizedMessagesStallAndAreDeliveredAgain()
		{
			Platform plaTarget = TestSupport.StartPlatform(9408, 5000);
			Platform plaCaller = TestSupport.StartPlatform(9409, 15000);
			Guid guiRIChain = plaTarget.InterceptorChainRegistry.RegisterRIChain("Untag", "", null);
			Guid guiTarget = plaTarget.StubSkeletonRegistry.RegisterActiveObject("Calc", "", null, TestSupport.DefaultSIC(plaTarget), guiRIChain, new Calculator());
			Guid guiChain = plaCaller.InterceptorChainRegistry.RegisterSIChain("Tag", "", null);
			plaCaller.InterceptorChainRegistry.RegisterSendInterceptor(guiChain, 0, typeof(TagSendInterceptor), "tag");
			Calculator calProxy = (Calculator)plaCaller.StubSkeletonRegistry.GetActiveObjectProxy(new PlatformHostedObjectAddress(TestSupport.EndPoint(9408), guiTarget),
				typeof(Calculator), guiChain, TestSupport.DefaultRIC(plaCaller));

			string strResult = null;
			Thread thdCall = new Thread(delegate() { strResult = calProxy.Echo("late"); });
			thdCall.Start();
			// The message carries a tag layer but Untag has no consumer for it, so it stalls on
			// the target. After another 1.5 s the call still has no result.
			Assert.True(TestSupport.WaitUntil(delegate { return plaTarget.StalledMessageCount == 1; }, 5000));
			Thread.Sleep(1500);
			Assert.Null(strResult);

			// Once a consumer for the tag layer is in the chain the retry goes through.
			plaTarget.InterceptorChainRegistry.RegisterReceiveInterceptor(guiRIChain, 0, typeof(TagReceiveInterceptor), "tag");
			// Once the consumer is registered, the stalled message is delivered again. Echo
			// returns "late" and the stall count drops to 0.
			Assert.True(thdCall.Join(10000));
			Assert.Equal("late", strResult);
			Assert.Equal(0, plaTarget.StalledMessageCount);
		}

		[Fact]
		public void SendingToAPeerThatReadsNothingTimesOut()
		{
			// The listener accepts connections but never reads from them.
			TcpListener tlSilent = new TcpListener(IPAddress.Loopback, 9410);
			tlSilent.Start();
			Platform plaCaller = new Platform(9413, 1000, 120000, 1000, 1000);
			Calculator calProxy = (Calculator)TestSupport.Proxy(plaCaller, 9410, Guid.NewGuid(), typeof(Calculator));

			// The call is larger than the socket buffers, so the send stalls until its timeout.
			Thread thdCall = new Thread(delegate() { Record.Exception(delegate { calProxy.Echo(new string('x', 20000000)); }); });
			thdCall.IsBackground = true;
			thdCall.Start();
			Assert.True(thdCall.Join(20000));
			// Stopping the listener frees port 9410.
			tlSilent.Stop();
		}

		[Fact]
		public void RepresentationGivesAndRestoresEveryField()
		{
			Settings setSource = new Settings();
			setSource.intPort = 9100;
			// Representation maps each field name to its value, private ones included, with the
			// int kept as an int (9100).
			Hashtable htRepresentation = setSource.Representation;
			Assert.Equal("node", htRepresentation["strName"]);
			Assert.Equal(9100, htRepresentation["intPort"]);

			htRepresentation["strName"] = "other";
			Settings setTarget = new Settings();
			// Setting Representation writes every entry back into the field of the same name, so
			// the changed "strName" reaches the private field.
			setTarget.Representation = htRepresentation;
			Assert.Equal("other", setTarget.Name);
			Assert.Equal(9100, setTarget.intPort);
		}
	}
}
