using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ProtoBuf;
using UnityEngine;
using zalvitix.box;

namespace BestHTTP.Examples.Websockets
{
    using WebSocketClient = BestHTTP.WebSocket.WebSocket;

    /// <summary>
    /// The web source's connection (GlobalRef.WebSocket_Zalvitix): a WebSocket to the region server
    /// at ws://Ip:Port/ that keeps the electronic fences. It holds the fences as EFInfo records that
    /// ElectronicFenceGenerator updates point by point; when EFChanged is set (or a point or fence is
    /// deleted, or a fence renamed) the whole list goes to the server as zalvitix.box.WebRegions
    /// (protobuf). A list the server sends replaces the records and is rebuilt in the scene through
    /// ElectronicFenceGenerator.ReceivedEFInfo and GenerateEFByNet.
    /// </summary>
    public class WebConnection : MonoBehaviour
    {
        public static WebConnection Instance;

        [Header("Address")]
        public string Ip = "";
        public string Port = "";
        /// <summary>
        /// Reconnect on its own, ReconnectDelay seconds after the connection is lost.
        /// </summary>
        public bool DelayReconnect;
        public float ReconnectDelay = 3f;

        [Header("State")]
        public bool connected;
        /// <summary>
        /// Set when the fences changed; the list is then sent (once connected) and the flag cleared.
        /// </summary>
        public bool EFChanged;
        /// <summary>
        /// The fences as the server should hold them; index = the generator's fence index.
        /// </summary>
        public List<EFInfo> EFInfos = new List<EFInfo>();

        [Serializable]
        public class EFInfo
        {
            public string EFName = "";
            /// <summary>The server's id of the fence; -1 for a fence the server has not seen.</summary>
            public int EFID = -1;
            public List<EFPInfo> _EFPInfo = new List<EFPInfo>();
        }

        /// <summary>
        /// One fence point in world coordinates.
        /// </summary>
        [Serializable]
        public class EFPInfo
        {
            public float EFPPX;
            public float EFPPY;
            public float EFPPZ;
        }

        private WebSocketClient webSocket;
        /// <summary>The address last connected to or tried; a new address is tried at once.</summary>
        private string lastAddress;
        private float reconnectAt = -1f;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            string address = Ip.Trim() + ":" + Port.Trim();
            if (webSocket != null && address != lastAddress)
            {
                CloseSocket();
            }
            if (webSocket == null && !string.IsNullOrWhiteSpace(Ip) && !string.IsNullOrWhiteSpace(Port))
            {
                bool reconnectDue = DelayReconnect && reconnectAt >= 0f && Time.time >= reconnectAt;
                if (address != lastAddress || reconnectDue)
                {
                    lastAddress = address;
                    reconnectAt = -1f;
                    Connect(address);
                }
            }

            if (EFChanged && connected)
            {
                EFChanged = false;
                SendRegions();
            }
        }

        private void OnApplicationQuit()
        {
            CloseSocket();
        }

        private void OnDestroy()
        {
            CloseSocket();
        }

        private void Connect(string address)
        {
            Uri uri;
            try
            {
                uri = new Uri("ws://" + address + "/");
            }
            catch (UriFormatException e)
            {
                Debug.LogError("WebConnection: bad address " + address + ": " + e.Message);
                return;
            }
            webSocket = new WebSocketClient(uri);
            webSocket.OnOpen = OnOpen;
            webSocket.OnBinary = OnBinary;
            webSocket.OnClosed = OnClosed;
            webSocket.OnError = OnError;
            Debug.Log("WebConnection: connecting to " + uri);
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
            Debug.Log("WebConnection: connected to " + ws.Uri);
        }

        private void OnClosed(WebSocketClient ws, ushort code, string message)
        {
            Lost(ws, "closed (" + code + ") " + message);
        }

        private void OnError(WebSocketClient ws, string reason)
        {
            Lost(ws, "error " + reason);
        }

        private void Lost(WebSocketClient ws, string why)
        {
            if (ws != webSocket)
            {
                return;
            }
            webSocket = null;
            connected = false;
            reconnectAt = DelayReconnect ? Time.time + ReconnectDelay : -1f;
            Debug.Log("WebConnection: " + why);
        }

        /// <summary>
        /// A fence list from the server replaces the records and the scene's fences.
        /// </summary>
        private void OnBinary(WebSocketClient ws, byte[] data)
        {
            if (ws != webSocket || data == null)
            {
                return;
            }
            WebRegions regions;
            try
            {
                using (MemoryStream stream = new MemoryStream(data))
                {
                    regions = Serializer.Deserialize<WebRegions>(stream);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("WebConnection: unreadable fence list: " + e.Message);
                return;
            }

            EFInfos = FromRegions(regions);
            ElectronicFenceGenerator generator = ElectronicFenceGenerator.Instance;
            if (generator == null)
            {
                return;
            }
            generator.ReceivedEFInfo = FromRegions(regions);
            generator.GenerateEFByNet();
        }

        private void SendRegions()
        {
            if (webSocket == null || !connected)
            {
                EFChanged = true;
                return;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                Serializer.Serialize(stream, ToRegions(EFInfos));
                webSocket.Send(stream.ToArray());
            }
        }

        private static WebRegions ToRegions(List<EFInfo> infos)
        {
            WebRegions regions = new WebRegions();
            foreach (EFInfo info in infos)
            {
                WebRegion region = new WebRegion();
                region.Name = Encoding.UTF8.GetBytes(info.EFName ?? "");
                if (info.EFID >= 0)
                {
                    region.Index = (uint)info.EFID;
                }
                foreach (EFPInfo p in info._EFPInfo)
                {
                    region.Points.Add(new PointXYZ { X = p.EFPPX, Y = p.EFPPY, Z = p.EFPPZ });
                }
                regions.Regions.Add(region);
            }
            return regions;
        }

        private static List<EFInfo> FromRegions(WebRegions regions)
        {
            List<EFInfo> infos = new List<EFInfo>();
            foreach (WebRegion region in regions.Regions)
            {
                EFInfo info = new EFInfo();
                info.EFName = region.Name != null ? Encoding.UTF8.GetString(region.Name) : "";
                info.EFID = region.ShouldSerializeIndex() ? (int)region.Index : -1;
                foreach (PointXYZ p in region.Points)
                {
                    info._EFPInfo.Add(new EFPInfo { EFPPX = p.X, EFPPY = p.Y, EFPPZ = p.Z });
                }
                infos.Add(info);
            }
            return infos;
        }

        /// <summary>
        /// Records one fence point (world coordinates) with its fence's name and id. A fence or
        /// point index past the end adds it at the end. Sent when EFChanged is next set.
        /// </summary>
        public void EFInfoCheckAndRecord(int fenceIndex, string fenceName, int pointIndex, float x, float y, float z, int fenceId)
        {
            if (fenceIndex < 0 || pointIndex < 0)
            {
                return;
            }
            EFInfo info;
            if (fenceIndex < EFInfos.Count)
            {
                info = EFInfos[fenceIndex];
            }
            else
            {
                info = new EFInfo();
                EFInfos.Add(info);
            }
            info.EFName = fenceName ?? "";
            info.EFID = fenceId;

            EFPInfo point;
            if (pointIndex < info._EFPInfo.Count)
            {
                point = info._EFPInfo[pointIndex];
            }
            else
            {
                point = new EFPInfo();
                info._EFPInfo.Add(point);
            }
            point.EFPPX = x;
            point.EFPPY = y;
            point.EFPPZ = z;
        }

        /// <summary>
        /// Renames a fence and sends the list.
        /// </summary>
        public void EFInfoCheckAndRecord(int fenceIndex, string newName)
        {
            if (fenceIndex < 0 || fenceIndex >= EFInfos.Count)
            {
                return;
            }
            EFInfos[fenceIndex].EFName = newName ?? "";
            EFChanged = true;
        }

        /// <summary>
        /// Removes one point of a fence and sends the list.
        /// </summary>
        public void DeleteEFPInfo(int fenceIndex, int pointIndex)
        {
            if (fenceIndex < 0 || fenceIndex >= EFInfos.Count)
            {
                return;
            }
            List<EFPInfo> points = EFInfos[fenceIndex]._EFPInfo;
            if (pointIndex < 0 || pointIndex >= points.Count)
            {
                return;
            }
            points.RemoveAt(pointIndex);
            EFChanged = true;
        }

        /// <summary>
        /// Removes a fence (later fences move down one index, as in the generator) and sends the list.
        /// </summary>
        public void DeleteEFInfo(int fenceIndex)
        {
            if (fenceIndex < 0 || fenceIndex >= EFInfos.Count)
            {
                return;
            }
            EFInfos.RemoveAt(fenceIndex);
            EFChanged = true;
        }
    }
}
