/*
 * Deploys call tracking on both ends of a single remote call and checks what reaches the CallLog.
 * The CallLog is hosted on the caller platform. The receive interceptor sits on the target's
 * default receive chain and the send interceptor on its own caller chain, and both are given the
 * CallLog's address. One Add call should produce two entries filed under the target's ID, and
 * RemoveLogEntries should then drain them.
 */
using System;
using System.Collections;

using FENVIVIK.CallTracking;
using FENVIVIK.DRSS.ManagedObjects;
using FENVIVIK.DRSS.Platform;

using Xunit;

namespace FENVIVIK.Tests
{
	public class CallTrackingTests
	{
		[Fact]
		public void InterceptedCallsAreLoggedIntoTheRemoteCallLog()
		{
			Platform plaTarget = TestSupport.StartPlatform(9411, 5000);
			Platform plaCaller = TestSupport.StartPlatform(9412, 5000);
			CallLog clCallLog = new CallLog();
			// CallLoggedEvent fires from calls that arrive through the platform, not on the test
			// thread, so the list is synchronized and polled with WaitUntil below.
			ArrayList alLogged = ArrayList.Synchronized(new ArrayList());
			clCallLog.CallLoggedEvent += delegate(object objSource, CallLoggedEventArgs claArgs) { alLogged.Add(claArgs.LogEntry.CallInformation.MethodName); };
			// The CallLog's address is the caller's end point plus the ID it got from
			// registration.
			PlatformHostedObjectAddress phoCallLog = new PlatformHostedObjectAddress(TestSupport.EndPoint(9412),
				plaCaller.StubSkeletonRegistry.RegisterActiveObject("CallLog", "", null, clCallLog));

			// On the target's default receive chain, the interceptor sees every call to Calc.
			plaTarget.InterceptorChainRegistry.RegisterReceiveInterceptor(TestSupport.DefaultRIC(plaTarget), 0,
				typeof(CallTrackingReceiveInterceptor), phoCallLog);
			// The send interceptor's own calls to the log go through the default send chain, so it
			// sits on a chain of its own.
			Guid guiChain = plaCaller.InterceptorChainRegistry.RegisterSIChain("Tracked", "", null);
			plaCaller.InterceptorChainRegistry.RegisterSendInterceptor(guiChain, 0, typeof(CallTrackingSendInterceptor), phoCallLog);
			Guid guiTarget = plaTarget.StubSkeletonRegistry.RegisterActiveObject("Calc", "", null, new Calculator());
			Calculator calProxy = (Calculator)plaCaller.StubSkeletonRegistry.GetActiveObjectProxy(new PlatformHostedObjectAddress(TestSupport.EndPoint(9411), guiTarget),
				typeof(Calculator), guiChain, TestSupport.DefaultRIC(plaCaller));

			// The interceptors leave the result unchanged: 4 + 5 gives 9.
			Assert.Equal(9, calProxy.Add(4, 5));

			// Logging can finish after Add returns, so the test waits up to 5 s for both entries,
			// one from each interceptor.
			Assert.True(TestSupport.WaitUntil(delegate { return alLogged.Count == 2; }, 5000));
			// Both entries are filed under the ID of the called object, so it is the only target
			// listed.
			Assert.Equal(new Guid[] { guiTarget }, clCallLog.TargetIDs);
			ArrayList alEntries = new ArrayList(clCallLog.RemoveLogEntries(guiTarget));
			Assert.Equal(2, alEntries.Count);
			CallLogEntry cleEntry = (CallLogEntry)alEntries[0];
			Assert.Equal("Add", cleEntry.CallInformation.MethodName);
			Assert.Equal(new object[] { 4, 5 }, cleEntry.CallInformation.Arguments);
			// The entry records the calling platform, which listens on 9412.
			Assert.Equal(9412, cleEntry.CallerAddress.PlatformIPEndPoint.Port);
			// RemoveLogEntries takes the entries out of the log. A second call returns nothing,
			// and the target disappears from TargetIDs.
			Assert.Empty(clCallLog.RemoveLogEntries(guiTarget));
			Assert.Empty(clCallLog.TargetIDs);
		}
	}
}
