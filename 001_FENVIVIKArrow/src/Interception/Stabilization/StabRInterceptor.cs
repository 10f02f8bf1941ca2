using System;
using FENVIVIK.Arrow.Protocol;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;

namespace FENVIVIK.Arrow.Interception.Stabilization
{		
	/// <summary>
	/// Receive interceptor for the stabilization of the resource availability information.
	/// </summary>
	public partial class StabRInterceptor : FENVIVIK.DRSS.Platform.Messaging.Interception.ReceiveInterceptor
	{
		private string nodeName;

		/// <summary>
		/// Creates a StabRInterceptor object.
		/// </summary>
		/// <param name="st">The associated Stabilizer.</param>
		/// <param name="nodeName">The name of the node.</param>
		public StabRInterceptor(Stabilizer st,string nodeName) : base(nodeName + "RInt", "An interceptor for the stabilization of the resource availability information", null)
		{            
			this.nodeName = nodeName;
			stab = st;            
		}
	}
}
