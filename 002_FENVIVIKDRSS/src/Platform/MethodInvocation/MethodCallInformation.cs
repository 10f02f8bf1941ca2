/*
 * Describes one method call as a name, parameter types and arguments, tagged with a fresh
 * invocation ID made in the constructor, so calls with identical arguments can still be told
 * apart.
 */
using System;

namespace FENVIVIK.DRSS.Platform.MethodInvocation
{
	/// <summary>
	/// Summary description for MethodCallInformation.
	/// </summary>
	[Serializable]
	public class MethodCallInformation
	{
		#region Private Data Members

		private Guid guiInvocationID;
		private String strMethodName;
		private Type[] typParameterTypes;
		private Object[] objArguments;
		
		#endregion
		
		

		#region Public Methods

		public MethodCallInformation(String strMethodName, Type[] typParameterTypes, Object[] objArguments)
		{
			this.guiInvocationID = Guid.NewGuid();
			this.strMethodName = strMethodName;
			this.typParameterTypes = typParameterTypes;
			this.objArguments = objArguments;
		}
		
		public Guid InvocationID
		{
			get
			{
				return guiInvocationID;
			}
		}
		
		public String MethodName
		{
			get
			{
				return strMethodName;
			}
		}

		public Type[] ParameterTypes
		{
			get
			{
				return typParameterTypes;
			}
		}

		public Object[] Arguments
		{
			get
			{
				return objArguments;
			}
		}


		#region Object Overriden Methods

		/// <summary>
		/// Lists each argument with its runtime type when it is not null, separated by commas; e.g.
		/// Add with arguments 2 and null gives Method Call: [Add(2 : System.Int32, )]; Invocation
		/// ID: [...].
		/// </summary>
		public override String ToString()
		{
			String strResult = "Method Call: [" + strMethodName + "(";

			for (int i = 0; i < objArguments.Length; ++i)
			{
				strResult += objArguments[i];
				
				if (objArguments[i] != null)
				{
					strResult += " : " + objArguments[i].GetType();
				}
				
				if (i != objArguments.Length - 1)
				{
					strResult += ", ";
				}
			}
			strResult += ")]; Invocation ID: [" + guiInvocationID + "]";

			return strResult;
		}

		#endregion


		#endregion


	}
}
