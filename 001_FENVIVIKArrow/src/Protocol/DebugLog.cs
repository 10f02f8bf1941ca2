using System;
using System.IO;
using System.Windows.Forms;

namespace FENVIVIK.Arrow.Protocol 
{
	public class DebugLog
	{
		private string logFileName;
		public DebugLog(string logFileName)
		{
			this.logFileName=logFileName;
		} // end Constructor
		public void write(string text) //append to the end of the log file
		{
			// Locks on the file name string, so writers share a lock only when they hold the same
			// string instance.
			lock(logFileName) //allow a single object to write at a time
			{
				try
				{
					// Opens the file in append mode and closes it on every call, also when the
					// write fails.
					StreamWriter sWriter=new StreamWriter(logFileName, true);
					try
					{
						sWriter.WriteLine(DateTime.Now.ToString()+" "+text);
					}
					finally
					{
						sWriter.Close();
					}
				} 
				catch(PathTooLongException)
				{
					// Errors are shown in a blocking dialog box and the line is lost.
					MessageBox.Show("Path too long for file "+logFileName);
				}
				catch(IOException io)
				{
					MessageBox.Show(io.Message);
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message);
				}
			}
		} // end write
	} // end class DebugLog
} // end namespace FENVIVIK.Arrow.Protocol
