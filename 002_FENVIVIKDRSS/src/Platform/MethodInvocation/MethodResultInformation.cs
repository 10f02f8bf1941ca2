/*
 * Holds the outcome of one remote method call: the invocation ID that pairs it with its call, the
 * argument array after the call, and either a return value or an exception marked by IsException.
 * The object is serializable so it can travel as message content, and ToString builds a readable
 * summary of all these parts.
 */
using System;

namespace FENVIVIK.DRSS.Platform.MethodInvocation
{
	/// <summary>
	/// Summary description for MethodResultInformation.
	/// </summary>
	[Serializable]
	public class MethodResultInformation
	{
		#region Fields
		private Guid		guiInvocationID;
		private object[]	objArguments;
		private bool		bolIsException;
		/// <summary>
		/// Either the return value or, when bolIsException is true, the exception object.
		/// </summary>
		private object		objResult;
		
		#endregion
		
		#region Constructors
		public MethodResultInformation(Guid guiInvocationID, object[] objArguments, bool bolIsException, object objResult)
		{
			this.guiInvocationID = guiInvocationID;
			this.objArguments	 = objArguments;
			this.bolIsException  = bolIsException;
			this.objResult		 = objResult;
		}

		#endregion
		
		#region Properties
		public Guid InvocationID
		{
			get { return guiInvocationID; }
		}
		
		public object[] Arguments
		{
			get { return objArguments; }
		}
		
		public bool IsException
		{
			get { return bolIsException; }
		}
		
		public object Result
		{
			get { return objResult; }
		}
		
		#endregion
		
		#region Methods
		public override String ToString()
		{
			String strMessage = "Arguments: [";
			
			// Each argument prints as its value followed by its type, while a null prints empty
			// with no type; an empty array yields "Arguments: []".
			for(int i = 0; i < objArguments.Length; i++)
			{
				strMessage += objArguments[i];
				
				if(objArguments[i] != null)
				{
					strMessage += " : " + objArguments[i].GetType();
				}
				
				if(i != objArguments.Length - 1) strMessage += ", ";
			}
			
			strMessage += "]; ";
			
			if(bolIsException)
			{
				// The result is cast to Exception here, so whenever the flag is set the result
				// must be an Exception.
				strMessage += "Exception: [" + ((Exception)objResult).Message + " : " + objResult.GetType() + "]; ";
			}
			else
			{
				strMessage += "Return Value: [" + objResult;
				
				if(objResult != null)
				{
					strMessage += " : " + objResult.GetType();
				}
				
				strMessage += "]; ";
			}
			
			strMessage += "Invocation ID: [" + guiInvocationID + "]";
			
			return strMessage;
		}
		
		#endregion
	}
}
