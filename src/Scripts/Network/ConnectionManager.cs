/*
 * Holds the single SmartFox client for the app and pumps its events from one persistent
 * GameObject. Reading or writing Connection creates that GameObject on first use, and Awake keeps
 * it alive across scene loads. FixedUpdate calls ProcessEvents on each physics step, so queued
 * client events are dispatched on Unity's main thread. The static SendRequest overloads wrap a
 * command in an extension request, and extensionResponses passes incoming command names and
 * parameters to ResponseReceived subscribers.
 */
using UnityEngine;

using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace Scripts.Network
{
    public class ConnectionManager : MonoBehaviour
    {
        static ConnectionManager mInstance;
        static SmartFox sfs;

        public delegate void EventResponseReceived(string cmd,ISFSObject pms);

        public static event EventResponseReceived ResponseReceived;

        public static SmartFox Connection
        {
            get
            {
                if (mInstance == null)
                    mInstance = new GameObject("ConnectionManager").AddComponent(typeof(ConnectionManager)) as ConnectionManager;
                return sfs;
            }

            // Assigning a client does not connect it; IsInitialized only reports whether a client
            // is held.
            set
            {
                if (mInstance == null)
                    mInstance = new GameObject("ConnectionManager").AddComponent(typeof(ConnectionManager)) as ConnectionManager;
                sfs = value;
            }
        }

        public static bool IsInitialized
        {
            get { return sfs != null; }
        }

        /// <summary>
        /// Writes the room name into the caller's own parameters object under "room", so that
        /// object is changed as a side effect.
        /// </summary>
        public static void SendRequest(string cmd, ISFSObject parameters, string roomName)
        {
            parameters.PutUtfString("room", roomName);
            sfs.Send(new ExtensionRequest(cmd, parameters));
        }

        public static void SendRequest(string cmd, ISFSObject parameters)
        {
            sfs.Send(new ExtensionRequest(cmd, parameters));
        }

        public static void SendRequest(string cmd)
        {
            sfs.Send(new ExtensionRequest(cmd, new SFSObject()));
        }



        private void Awake()
        {
            DontDestroyOnLoad(this);
        }

        private void FixedUpdate()
        {
            if (sfs != null)
                sfs.ProcessEvents();
        }

        /// <summary>
        /// Disconnects if still connected, then drops the client. After that IsInitialized is
        /// false, FixedUpdate stops pumping, and the SendRequest overloads have no client to send
        /// through. Disconnect reuses this same path.
        /// </summary>
        public void OnApplicationQuit()
        {
            if (sfs != null)
            {
                if (sfs.IsConnected)
                    sfs.Disconnect();
                sfs = null;
            }
        }

        public void Disconnect()
        {
            OnApplicationQuit();
        }

        static void extensionResponses(BaseEvent evt)
        {
            string cmd = evt.Params["cmd"] as string;
            SFSObject pms = evt.Params["params"] as SFSObject;

            if (ResponseReceived != null)
                ResponseReceived(cmd, pms);
        }

        public static void OnDebugMessage(BaseEvent evt)
        {
            string message = (string)evt.Params["message"];
        }
        public static void OnDebugMessage(string message)
        {

        }
    }
}
