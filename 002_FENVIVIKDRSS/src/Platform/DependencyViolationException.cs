using System;

namespace FENVIVIK.DRSS.Platform
{
	/// <summary>
	/// Indicates that a requested operation threatens to violate dependency constraints that are associated
	/// with managed objects.
	/// </summary>
	[Serializable]
	public class DependencyViolationException : Exception
	{
		#region Constructors
		/// <summary>
		/// Gives a general message; use the other constructor to say which dependency constraint
		/// would break.
		/// </summary>
		public DependencyViolationException()
			: base("The specified operation could not be completed because it would violate dependency constraints.")
		{

		}

		public DependencyViolationException(String strMessage)
			: base(strMessage)
		{

		}
		
		#endregion
	}
}
