using System;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;

namespace FENVIVIK.Arrow.Interception.Stabilization
{
	/// <summary>
	/// Intercepts messages and updates information in MessageHistory object.
	/// </summary>
	public partial class StabSInterceptor : FENVIVIK.DRSS.Platform.Messaging.Interception.SendInterceptor
	{
		private string nodeName;
		private Stabilizer stab;    

		/// <summary>
		/// Creates a StabSInterceptor object.
		/// </summary>
		/// <param name="st">The associated Stabilizer object.</param>
		/// <param name="nodeName">The node's name.</param>
		public StabSInterceptor(Stabilizer st, string nodeName) : base(nodeName + "SInt", "An interceptor for the stabilization of RI", null)
		{
			this.nodeName = nodeName;
			stab = st;
		}
	}
}
