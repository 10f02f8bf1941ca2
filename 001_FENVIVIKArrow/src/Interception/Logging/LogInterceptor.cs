using FENVIVIK.Arrow.Demo;
using FENVIVIK.Arrow.Protocol;
using FENVIVIK.Arrow.Protocol.Proxies;
using FENVIVIK.DRSS.Platform;
using FENVIVIK.DRSS.Platform.MethodInvocation;
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;


namespace FENVIVIK.Arrow.Interception.Logging
{              

	/// <summary>
	/// Receive interceptor that logs FIND and OBSERVER messages.
	/// </summary>
	public class LogInterceptor : FENVIVIK.DRSS.Platform.Messaging.Interception.ReceiveInterceptor
	{
		private string logFileName;
		private LogForm logForm;
		private string nodeName;
		private bool isFiltering;
		private LogQueue finds;
		private LogQueue all;


		/// <summary>
		/// Constructor for the LogInterceptor class, takes as arguments the name of the log file
		/// and the name of the node to which the log interceptor is attached.
		/// </summary>        
		public LogInterceptor(string nodeName, string fName, NodeForm frm) : base("LogInjector", "Logging Receive Interceptor",null)
		{
			this.nodeName = nodeName;
			this.logFileName = fName;
			frm.addLogIntercBtn(new eventDelegate(displayLog));
			// The 20 here matches the LogForm labels and the cap in fillLogForm.
			finds = new LogQueue(20);
			all = new LogQueue(20);
			isFiltering = false;
			logForm = new LogForm();
			logForm.Text = nodeName + " (log)";
			logForm.setNoticeText("For more information consult " + fName);
			logForm.addBtn2Action(new eventDelegate(changeDisplayLog));
			
		}

		/// <summary>
		/// Logs method calls and returns.
		/// </summary>
		/// <param name="msg">The Message to be logged.</param>
		public override void InterceptMessage(ref FENVIVIK.DRSS.Platform.Messaging.Message msg)
		{
			string methodName;
			FENVIVIK.DRSS.Platform.Messaging.MessageContentLayer
				mcl = (FENVIVIK.DRSS.Platform.Messaging.MessageContentLayer)msg.MessageContent.Peek();

			if (mcl.LayerContent.GetType().Equals
				(typeof(FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)))
			{
				FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation
					mci = (FENVIVIK.DRSS.Platform.MethodInvocation.MethodCallInformation)mcl.LayerContent;                
				methodName = mci.MethodName;
				object[] parameters = mci.Arguments;
				if (methodName.Equals("requestResource"))
				{
					// Argument 0 is the sender and argument 1 the initiator that StabSInterceptor
					// appends.
					writeToLogFile("FIND", parameters[0].ToString() + " (initiated by " + parameters[1] + ")", "local Node");
					finds.addMessage(DateTime.Now.ToString() + " FIND from " + parameters[0].ToString()
						+ " (initiated by " + parameters[1] + ")");
					// The unfiltered list omits the initiator to keep lines short.
					all.addMessage(DateTime.Now.ToString() + " FIND from " + parameters[0].ToString());
				}
				if (methodName.Equals("receiveObserver"))
				{
					writeToLogFile("OBSERVER", parameters[0].ToString(), "local Stabilizer");
					all.addMessage(DateTime.Now.ToString() + " OBSERVER from " + parameters[0].ToString());
				}
				if (methodName.Equals("receiveFind"))
				{
					writeToLogFile("FIND", parameters[0].ToString() + " (initiated by " 
						+ parameters[1] + ")", "local Stabilizer");
					finds.addMessage(DateTime.Now.ToString() + " FIND from " + parameters[0].ToString()
						+ " (initiated by " + parameters[1] + ")");
					all.addMessage(DateTime.Now.ToString() + " FIND from " + parameters[0].ToString());                    
				}
			}
		}

		/// <summary>
		/// Displays the LogForm.
		/// </summary>
		/// <param name="sender">null</param>
		/// <param name="e">null</param>
		public void displayLog(object sender, System.EventArgs e)
		{
			displayForm();
		}

		/// <summary>
		/// Changes the content of the LogForm.
		/// If previously the form was showing only the 20 last FINDs, now 
		/// will show the 20 last messages. If it was showing the 20 last messages
		/// it will show only the 20 last FINDs.
		/// </summary>
		/// <param name="sender">null</param>
		/// <param name="e">null</param>
		public void changeDisplayLog(object sender, System.EventArgs e)
		{
			isFiltering = !isFiltering;
			displayForm();
		}

		/// <summary>
		/// Writes the given information to the log file.
		/// </summary>
		/// <param name="methodName">Name of the method.</param>
		/// <param name="initiator">The name of the Node/Stabilizer that called
		/// the method.</param>
		/// <param name="destination">The name of the Node/Stabilizer that received
		/// the call.</param>
		private void writeToLogFile(string methodName, string initiator, 
			string destination)
		{
			StreamWriter sw;

			// Locking the file name string serializes writes to the file from concurrent receives.
			lock(this.logFileName)
			{
				try
				{
					// The file is reopened in append mode for every line and closed even when the
					// write fails; only path and IO errors are caught, shown in a message box, and
					// the line is lost.
					sw = new StreamWriter(logFileName, true);
					try
					{
						sw.WriteLine(DateTime.Now.ToString() + " " + methodName + " from "+ initiator);
					}
					finally
					{
						sw.Close();
					}

				}
				catch (PathTooLongException)
				{
					MessageBox.Show("Path too long for file " + logFileName);
				}
				catch (IOException e)
				{
					MessageBox.Show(e.Message);
				}
			}



		}

		/// <summary>
		/// Displays the log form.
		/// </summary>
		private void displayForm()
		{
			fillLogForm();
			logForm.Show();
		}

		private void fillLogForm()
		{
			ArrayList msgs = null;
			if (isFiltering)
				msgs = finds.getLastMessages();
			else
				msgs = all.getLastMessages();

			// LogQueue already caps at 20; this keeps the array bounded as well.
			int size = msgs.Count < 20 ? msgs.Count : 20;
			string[] lines = new string[size];
			for (int i = 0; i < size; i++)
				lines[i] = msgs[i].ToString();
			logForm.setLogText(lines);
		}
	}
}
