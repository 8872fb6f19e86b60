/*
 * Carries CEXML messages from a driver to the IAppProxy. Each message is either sent at once or,
 * while UsingMessageStack is true, queued until the flag is cleared or the object is finalized.
 * CEXML.SendMsg serializes each message into one or more envelope chunks that share a tick-based
 * message ID.
 */
using System;
using System.Collections.Generic;

namespace LanveTec.EvneRex.COEA
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class Messager
	{
		IAppProxy appProxy;
		IDriverAgent driverAgent;

		bool usingMessageStack;
		long msgID;

        static void DumpToFile(string msg)
        {
            System.IO.StreamWriter w = new System.IO.StreamWriter(System.IO.Path.GetTempFileName());
            w.WriteLine(msg);
            w.Close();
        }

		Queue<CEXML> messages = new Queue<CEXML> ();
		public Messager(IDriverAgent _driverAgent, IAppProxy _appProxy)
		{
			driverAgent = _driverAgent;
			appProxy = _appProxy;
		}
		~Messager()
		{
			PumpMessage();
		}

		public void SendMsg(CEXML msg)
		{
			if (!msg.IsEmpty())
			{
				if (usingMessageStack)
					messages.Enqueue(msg);
				else
					msg.SendMsg(this);
			}
		}
        public void SendError(string description, CEXML.ErrorLevel level)
        {
            SendMsg(new CEXML().AddError(description, level));
        }
		public void SendMsg(string description)
		{
			SendMsg(new CEXML().AddMessage(description));
		}
        public void SendStatus(string description)
        {
            SendMsg(new CEXML().AddStatus(description));
        }

		internal void Kill()
		{
			// Unlike the setter, this clears queuing without pumping, so queued messages wait for
			// a later pump or for the finalizer.
			usingMessageStack = false;
		}
		internal bool UsingMessageStack
		{
			get { return usingMessageStack; }
			set 
            { 
                usingMessageStack = value;
                if (!usingMessageStack)
                    PumpMessage();
            }
		}
		internal void PumpMessage()
		{
			while (messages.Count > 0)
			{
				CEXML m = messages.Dequeue();
				m.SendMsg(this);
			}
		}
		internal long ResetMsgID()
		{
			return msgID = DateTime.Now.Ticks;
		}
		internal void AppSendMsg(string msg, bool ended)
		{
			try
			{
				if (appProxy != null)
				{
					// Each chunk is wrapped with its length in characters, whether it is the last
					// one, and the current message ID.
					string s = "<envelope size=" + msg.Length.ToString() +
						" ended=" + ended.ToString() + " messageid=" + msgID.ToString() + ">" + msg + "</envelope>";
					// the appProxy could be killed in the main thread, it need
					// to check the existance of the driverAgent of the work thread.
					// if the connection is broken, stop the worker thread.
					appProxy.OnReceiveMessage(driverAgent, s);
				}
			}
			catch (Exception)
			{
				driverAgent.Stop();
			}
			// After the last chunk the ID drops to 0 until the next ResetMsgID.
			if (ended)
				msgID = 0;
		}
	}
}
