using System;

namespace FENVIVIK.DRSS.Platform
{
	/// <summary>
	/// Indicates that a particular interceptor type is not valid or can not be processed by the system.
	/// </summary>
	[Serializable]
	public class InvalidInterceptorTypeException : Exception
	{
		#region Fields
		private Type typInvalidType;
		
		#endregion
		
		#region Constructors
		/// <summary>
		/// Keeps the rejected type for handlers through InvalidType. It is stored as given, so it
		/// may be null.
		/// </summary>
		public InvalidInterceptorTypeException(Type typInvalidType)
			: base("The Type object specified does not represent a valid interceptor type.")
		{
			this.typInvalidType = typInvalidType;
		}

		public InvalidInterceptorTypeException(Type typInvalidType, String strMessage)
			: base(strMessage)
		{
			this.typInvalidType = typInvalidType;
		}

		#endregion
		
		#region Properties
		public Type InvalidType
		{
			get { return typInvalidType; }
		}
		
		#endregion
	}
}
