using System;
using System.Collections.Generic;
using UnityEngine;

namespace BestHTTP.Examples.Websockets
{
    using WebSocketClient = BestHTTP.WebSocket.WebSocket;

    /// <summary>
    /// The LiDAR live source. EnableLiDARConnection switches it on or off: over the LiDAR's
    /// WebSocket stream (ws://ip:port/stream) when Global.isWebSocketConnectLidar, otherwise over
    /// the SDK path in UDPClient. It shows the connection state objects, pauses the stream, and
    /// holds the frame's moving objects and the car-length gradient of the box colours.
    /// </summary>
    public class ws_script : MonoBehaviour
    {
        public static ws_script Instance;

        [Header("Address")]
        public string ip = "";
        /// <summary>
        /// The port; it may carry the stream path ("8010/stream"). "/stream" is added when absent.
        /// </summary>
        public string port = "";
        /// <summary>
        /// Largest message accepted, in bytes. Global sets it from a size in MB (passed as out);
        /// a larger message expands it and Global shows the new size.
        /// </summary>
        public int maxBufferSize = 16 * 1024 * 1024;

        /// <summary>True while the WebSocket is open.</summary>
        [Header("State")]
        public bool connected;
        /// <summary>True while the live source (WebSocket or SDK) is switched on.</summary>
        public bool EnableNetSource;
        /// <summary>True while the stream's messages are dropped instead of handed on.</summary>
        public bool Paused;
        /// <summary>Set once the LiDAR's reflectance mode was checked for the current connection.</summary>
        public bool ConnectionReflectanceCheck;

        [Header("State objects")]
        public GameObject ConnectedInfo;
        public GameObject ConnectingInfo;
        public GameObject DisconnectedInfo;

        /// <summary>
        /// Colour of a type-2 box by its length, from the lower to the upper car-length limit.
        /// </summary>
        [Header("Boxes")]
        public Gradient CarLengthGradient = new Gradient();
        /// <summary>
        /// The moving objects (type-2 boxes) of the current frame.
        /// </summary>
        public List<MovingObject> lm_BBOX = new List<MovingObject>();

        private WebSocketClient webSocket;

        /// <summary>
        /// 0 disconnected, 1 connecting, 2 connected, as the state objects show it.
        /// </summary>
        public int ConnectionState
        {
            get
            {
                if (ConnectedInfo != null && ConnectedInfo.activeSelf)
                {
                    return 2;
                }
                if (ConnectingInfo != null && ConnectingInfo.activeSelf)
                {
                    return 1;
                }
                return 0;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnApplicationQuit()
        {
            CloseSocket();
        }

        private void OnDestroy()
        {
            CloseSocket();
        }

        /// <summary>
        /// The stream's address: ws://ip:port/stream.
        /// </summary>
        public string StreamUri
        {
            get
            {
                string p = port == null ? "" : port.Trim();
                if (!p.Contains("/"))
                {
                    p += "/stream";
                }
                return "ws://" + (ip == null ? "" : ip.Trim()) + ":" + p;
            }
        }

        /// <summary>
        /// Switches the live source on or off, over the WebSocket or the SDK path as Global's net
        /// type says.
        /// </summary>
        public void EnableLiDARConnection(bool on)
        {
            EnableNetSource = on;
            if (on)
            {
                Paused = false;
                if (PointCloud.Instance != null)
                {
                    PointCloud.Instance.dataFromLocalFile = false;
                }
                if (Global.Instance != null)
                {
                    Global.Instance.IsOnlineData = true;
                }
            }

            bool useWebSocket = Global.Instance != null && Global.Instance.isWebSocketConnectLidar;
            if (useWebSocket)
            {
                if (on)
                {
                    Connect();
                }
                else
                {
                    CloseSocket();
                    if (UDPClient.Instance != null)
                    {
                        UDPClient.Instance.DisConnectLidarOpenLive();
                    }
                    SetConnectionState(0);
                }
            }
            else if (UDPClient.Instance != null)
            {
                if (on)
                {
                    UDPClient.Instance.EnConnectBeltarixLidarOpenLive();
                }
                else
                {
                    UDPClient.Instance.DisConnectLidarOpenLive();
                }
            }
        }

        /// <summary>
        /// Closes the WebSocket (if any) and opens it again to the current address.
        /// </summary>
        public void Reconnect()
        {
            CloseSocket();
            Connect();
        }

        private void Connect()
        {
            if (string.IsNullOrWhiteSpace(ip) || string.IsNullOrWhiteSpace(port))
            {
                Debug.Log("ws_script: no address to connect to");
                SetConnectionState(0);
                return;
            }
            CloseSocket();
            Uri uri;
            try
            {
                uri = new Uri(StreamUri);
            }
            catch (UriFormatException e)
            {
                Debug.LogError("ws_script: bad address " + StreamUri + ": " + e.Message);
                SetConnectionState(0);
                return;
            }

            ConnectionReflectanceCheck = false;
            webSocket = new WebSocketClient(uri);
            webSocket.OnOpen = OnOpen;
            webSocket.OnBinary = OnBinary;
            webSocket.OnClosed = OnClosed;
            webSocket.OnError = OnError;
            SetConnectionState(1);
            Debug.Log("ws_script: connecting to " + uri);
            webSocket.Open();
        }

        private void CloseSocket()
        {
            if (webSocket != null)
            {
                WebSocketClient old = webSocket;
                webSocket = null;
                old.Close();
            }
            connected = false;
        }

        private void OnOpen(WebSocketClient ws)
        {
            if (ws != webSocket)
            {
                return;
            }
            connected = true;
            SetConnectionState(2);
            Debug.Log("ws_script: connected to " + ws.Uri);
        }

        private void OnBinary(WebSocketClient ws, byte[] data)
        {
            if (ws != webSocket || data == null)
            {
                return;
            }
            if (data.Length > maxBufferSize)
            {
                int size = Math.Max(1, maxBufferSize);
                while (size < data.Length && size <= int.MaxValue / 2)
                {
                    size *= 2;
                }
                maxBufferSize = Math.Max(size, data.Length);
                if (Global.Instance != null)
                {
                    Global.Instance.Net_PointCloudBuffer(maxBufferSize);
                }
            }
            if (Paused)
            {
                return;
            }
            HandlePacket(data);
        }

        /// <summary>
        /// One packet of the stream: the same packet the SDK hands to UDPClient, parsed and drawn there.
        /// </summary>
        private void HandlePacket(byte[] data)
        {
            if (UDPClient.Instance != null)
            {
                UDPClient.Instance.WebSocketPacket(data);
            }
        }

        private void OnClosed(WebSocketClient ws, ushort code, string message)
        {
            if (ws != webSocket)
            {
                return;
            }
            webSocket = null;
            connected = false;
            SetConnectionState(0);
            Debug.Log("ws_script: closed (" + code + ") " + message);
        }

        private void OnError(WebSocketClient ws, string reason)
        {
            if (ws != webSocket)
            {
                return;
            }
            webSocket = null;
            connected = false;
            SetConnectionState(0);
            Debug.Log("ws_script: error " + reason);
        }

        private void SetConnectionState(int state)
        {
            if (ConnectedInfo != null)
            {
                ConnectedInfo.SetActive(state == 2);
            }
            if (ConnectingInfo != null)
            {
                ConnectingInfo.SetActive(state == 1);
            }
            if (DisconnectedInfo != null)
            {
                DisconnectedInfo.SetActive(state == 0);
            }
        }

        /// <summary>
        /// The pause key: stops or resumes handing on the stream's messages.
        /// </summary>
        public void OnPauseKey()
        {
            Paused = !Paused;
        }

        public void PauseOnly()
        {
            Paused = true;
        }

        public void ResumeOnly()
        {
            Paused = false;
        }

        /// <summary>
        /// Shuts the live source down (before a reload or quit).
        /// </summary>
        public void QuitBehaviour()
        {
            if (EnableNetSource)
            {
                EnableLiDARConnection(false);
            }
            CloseSocket();
        }

        /// <summary>
        /// Colour of a box of the given length: the car-length gradient between the two limits.
        /// </summary>
        public Color GetGradientByCarLength(float length, float minLength, float maxLength)
        {
            float t = maxLength > minLength ? Mathf.InverseLerp(minLength, maxLength, length) : 0f;
            return CarLengthGradient != null ? CarLengthGradient.Evaluate(t) : Color.white;
        }
    }
}
