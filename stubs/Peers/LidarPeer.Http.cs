// Stand-in for the LiDAR's HTTP side (see LidarPeer.cs): one HttpListener on 127.0.0.1:Port answering
// /command/?name and /command/?name=value from the device state it keeps (a value set is what the matching
// get_ returns), /capture/?type=T&duration=N with a streamed file of that type, POST
// /cgi-bin/firmware_update.cgi (multipart upload, kept for checks), and WebSocket /stream (handed to the
// stream part). The device's web pages (/cgi-bin/) are also served on port 80 when that port can be bound,
// since the program sends the firmware upload there without a port.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Peers
{
    public partial class LidarPeer
    {
        private HttpListener http;
        private HttpListener web;
        private readonly object gate = new object();
        private readonly DateTime started = DateTime.Now;
        private DateTime modeChanged = DateTime.Now;
        private int captures;

        /// <summary>Work mode (1 Sleep ... 7 Quiet) and the one before it, as get_mode reports them.</summary>
        public int Mode = 3;
        public int PreviousMode = 3;
        /// <summary>ROI centre in degrees, as set_roi=H,V left it.</summary>
        public double RoiH;
        public double RoiV;
        /// <summary>Values the get_ commands answer with, by name without the get_ prefix; set_name=value changes them.</summary>
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>
        {
            { "reflectance_mode", "1" }, { "return_mode", "2" }, { "multiple_return", "1" },
            { "sn", "STANDIN00001" }, { "model", "STANDIN" }, { "lidar_id", "1" }, { "fw_version", "0.0.0-standin" },
            { "sw_version", "0.0.0-standin" }, { "command_line", "pcs --standin" }, { "enabled", "1" }, { "support", "1" },
            { "frame_rate", "10.00" }, { "motor_speeds", "0,0" }, { "temperature", "40" }, { "detector_temps", "40,40,40,40" },
            { "udp_ip", "127.0.0.1" }, { "udp_ports_ip", "8010,8010,8010,127.0.0.1" }, { "time_sync_type", "none" },
            { "mode_status", "0" }, { "inner_faults", "0" }, { "inner_faults_all_info", "" }, { "inner_faults_info", "" },
            { "inner_faults_info_network", "" }, { "error_log", "" }, { "error_log_file", "" }, { "error_log_size", "0" },
            { "log_snapshot_status", "0" }, { "saved_roi_enable", "0" }, { "saved_roi_center_h", "0.00" },
            { "saved_roi_center_v", "0.00" }, { "force_xyz_pointcloud", "0" }, { "udp_raw_port", "8088" },
        };
        /// <summary>Every /command/ query received (the text after '?'), oldest first.</summary>
        public readonly List<string> Commands = new List<string>();
        /// <summary>The last firmware upload: form field, file name and bytes (null until one arrives).</summary>
        public string FirmwareField;
        public string FirmwareName;
        public byte[] FirmwareData;
        /// <summary>The last capture served: its file name and content.</summary>
        public string CaptureName;
        public byte[] CaptureData;
        /// <summary>How many times set_reboot=1 arrived.</summary>
        public int Reboots;
        /// <summary>True when port 80 (the device's web pages) could be bound too.</summary>
        public bool ServesPort80 => web != null;

        /// <summary>set_reboot=1 restarts the point stream (the stream part may implement it).</summary>
        partial void RestartStream();

        partial void StartHttp()
        {
            for (int attempt = 0; http == null; attempt++)
            {
                int port = Port != 0 ? Port : FreePort();
                try
                {
                    http = Listen(port);
                    Port = port;
                }
                catch (HttpListenerException) when (Port == 0 && attempt < 5)
                {
                }
            }
            if (Port != 80)
            {
                try
                {
                    web = Listen(80);
                }
                catch (HttpListenerException e)
                {
                    Console.Error.WriteLine("lidar: port 80 (web pages, firmware upload) not served: " + e.Message);
                }
            }
        }

        partial void StopHttp()
        {
            web?.Close();
            http?.Close();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private HttpListener Listen(int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(() => Accept(listener));
            return listener;
        }

        private async Task Accept(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string raw = context.Request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            string path = (q < 0 ? raw : raw.Substring(0, q)).TrimEnd('/');
            string query = q < 0 ? "" : Uri.UnescapeDataString(raw.Substring(q + 1));
            try
            {
                if (path == "/stream" && context.Request.IsWebSocketRequest)
                {
                    HandleStream(context);
                    return;
                }
                switch (path)
                {
                    case "/command":
                        Command(context, query);
                        break;
                    case "/capture":
                        Capture(context, query);
                        break;
                    case "/cgi-bin/firmware_update.cgi":
                        if (context.Request.HttpMethod == "POST")
                        {
                            Upload(context);
                        }
                        else
                        {
                            Reply(context, 200, FirmwareData == null ? "no upgrade in progress" : "upgrade done: " + FirmwareName);
                        }
                        break;
                    default:
                        Reply(context, 404, "not found");
                        break;
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
                // The client went away.
            }
        }

        private static void Reply(HttpListenerContext context, int status, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        // The query is "name" or "name=value" (split at the first '='), e.g. "get_mode", "set_roi=10,-2".
        private void Command(HttpListenerContext context, string query)
        {
            int eq = query.IndexOf('=');
            string name = eq < 0 ? query : query.Substring(0, eq);
            string value = eq < 0 ? null : query.Substring(eq + 1);
            string answer;
            bool reboot = false;
            lock (gate)
            {
                Commands.Add(query);
                answer = Answer(name, value, ref reboot);
            }
            if (reboot)
            {
                RestartStream();
            }
            if (answer == null)
            {
                Reply(context, 400, "unsupported command: " + query);
            }
            else
            {
                Reply(context, 200, answer);
            }
        }

        // The device's answer to one command, null when it does not take it.
        private string Answer(string name, string value, ref bool reboot)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            switch (name)
            {
                case "get_mode":
                    return Mode + "," + PreviousMode + ",0," + (int)(DateTime.Now - modeChanged).TotalSeconds;
                case "set_mode":
                    if (!int.TryParse(value, out int mode) || mode < 1 || mode > 7)
                    {
                        return null;
                    }
                    PreviousMode = Mode;
                    Mode = mode;
                    modeChanged = DateTime.Now;
                    return "";
                case "get_roi":
                    return RoiH.ToString("F2", inv) + "," + RoiV.ToString("F2", inv);
                case "set_roi":
                    string[] hv = (value ?? "").Split(',');
                    if (hv.Length != 2 || !double.TryParse(hv[0], NumberStyles.Float, inv, out double h) || !double.TryParse(hv[1], NumberStyles.Float, inv, out double v))
                    {
                        return null;
                    }
                    RoiH = h;
                    RoiV = v;
                    return "";
                case "set_reboot":
                    Reboots++;
                    reboot = true;
                    return "";
                case "get_command":
                case "get_commands":
                    return "get_mode,set_mode,get_roi,set_roi,set_reboot,get_" + string.Join(",get_", Values.Keys);
                case "get_usage":
                    return "usage: /command/?<name> or /command/?<name>=<value>";
                case "get_pid":
                    return Environment.ProcessId.ToString(inv);
                case "get_time":
                    return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", inv) + "," + DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString(inv);
                case "get_uptime":
                    return ((int)(DateTime.Now - started).TotalSeconds).ToString(inv);
            }
            if (name.StartsWith("get_fault_status_"))
            {
                return "0";
            }
            if (name.StartsWith("get_") && Values.TryGetValue(name.Substring(4), out string known))
            {
                return known;
            }
            if (name.StartsWith("set_"))
            {
                if (value != null)
                {
                    Values[name.Substring(4)] = value;
                }
                return "";
            }
            return null;
        }

        // A capture: a file of the asked type, named in Content-Disposition, sent in several fragments.
        private void Capture(HttpListenerContext context, string query)
        {
            string type = "";
            int duration = 1;
            foreach (string pair in query.Split('&'))
            {
                string[] kv = pair.Split('=', 2);
                if (kv[0] == "type" && kv.Length == 2)
                {
                    type = kv[1];
                }
                else if (kv[0] == "duration" && kv.Length == 2)
                {
                    int.TryParse(kv[1], out duration);
                }
            }
            byte[] data = CaptureFile(type, Math.Clamp(duration, 1, 100));
            if (data == null)
            {
                Reply(context, 400, "unsupported capture type: " + type);
                return;
            }
            string name;
            lock (gate)
            {
                captures++;
                name = "capture_" + captures.ToString("000") + "." + (type == "pcd_binary" ? "pcd" : type);
                CaptureName = name;
                CaptureData = data;
            }
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/octet-stream";
            context.Response.AddHeader("Content-Disposition", "attachment; filename=\"" + name + "\"");
            context.Response.SendChunked = true;
            Stream output = context.Response.OutputStream;
            for (int offset = 0; offset < data.Length; offset += 4096)
            {
                output.Write(data, offset, Math.Min(4096, data.Length - offset));
                output.Flush();
            }
            context.Response.Close();
        }

        // Points of one frame: a ring of 360 points at 10 m, one per degree, on 4 scan lines.
        private static IEnumerable<(float x, float y, float z, int intensity)> Points(int frames)
        {
            for (int f = 0; f < frames; f++)
            {
                for (int i = 0; i < 360; i++)
                {
                    double a = i * Math.PI / 180;
                    yield return ((float)(10 * Math.Sin(a)), (i % 4) * 0.5f - 1f, (float)(10 * Math.Cos(a)), (i + f) % 256);
                }
            }
        }

        private static byte[] CaptureFile(string type, int duration)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            StringBuilder text = new StringBuilder();
            switch (type)
            {
                case "pcd":
                case "pcd_binary":
                    int count = 360 * duration;
                    text.Append("# .PCD v0.7 - Point Cloud Data file format\nVERSION 0.7\nFIELDS x y z intensity\nSIZE 4 4 4 4\nTYPE F F F F\nCOUNT 1 1 1 1\n");
                    text.Append("WIDTH " + count + "\nHEIGHT 1\nVIEWPOINT 0 0 0 1 0 0 0\nPOINTS " + count + "\nDATA " + (type == "pcd" ? "ascii" : "binary") + "\n");
                    if (type == "pcd_binary")
                    {
                        MemoryStream bin = new MemoryStream();
                        byte[] header = Encoding.ASCII.GetBytes(text.ToString());
                        bin.Write(header, 0, header.Length);
                        using (BinaryWriter w = new BinaryWriter(bin, Encoding.ASCII, true))
                        {
                            foreach (var p in Points(duration))
                            {
                                w.Write(p.x);
                                w.Write(p.y);
                                w.Write(p.z);
                                w.Write((float)p.intensity);
                            }
                        }
                        return bin.ToArray();
                    }
                    foreach (var p in Points(duration))
                    {
                        text.Append(p.x.ToString(inv) + " " + p.y.ToString(inv) + " " + p.z.ToString(inv) + " " + p.intensity + "\n");
                    }
                    break;
                case "csv":
                    text.Append("x,y,z,intensity\n");
                    foreach (var p in Points(duration))
                    {
                        text.Append(p.x.ToString(inv) + "," + p.y.ToString(inv) + "," + p.z.ToString(inv) + "," + p.intensity + "\n");
                    }
                    break;
                case "yaml":
                    text.Append("lidar:\n  model: STANDIN\n  sn: STANDIN00001\n");
                    break;
                case "beltarix_pc":
                case "beltarix_pc_xyz":
                case "beltarix_raw":
                case "beltarix_raw_raw":
                case "png":
                case "bag":
                case "pcap":
                    // Binary formats: a tag naming the type, then the frames' points as float x, y, z, intensity.
                    MemoryStream raw = new MemoryStream();
                    using (BinaryWriter w = new BinaryWriter(raw, Encoding.ASCII, true))
                    {
                        w.Write(Encoding.ASCII.GetBytes("STANDIN " + type + "\n"));
                        foreach (var p in Points(duration))
                        {
                            w.Write(p.x);
                            w.Write(p.y);
                            w.Write(p.z);
                            w.Write((float)p.intensity);
                        }
                    }
                    return raw.ToArray();
                default:
                    return null;
            }
            return Encoding.ASCII.GetBytes(text.ToString());
        }

        // multipart/form-data: keeps the first part that carries a file.
        private void Upload(HttpListenerContext context)
        {
            Match boundary = Regex.Match(context.Request.ContentType ?? "", "boundary=\"?([^\";]+)\"?");
            MemoryStream body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            if (!boundary.Success)
            {
                Reply(context, 400, "not a multipart upload");
                return;
            }
            byte[] data = body.ToArray();
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value);
            int start = IndexOf(data, delimiter, 0);
            while (start >= 0)
            {
                int headersStart = start + delimiter.Length + 2;
                int headersEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), headersStart);
                int next = IndexOf(data, delimiter, headersStart);
                if (headersEnd < 0 || next < 0)
                {
                    break;
                }
                string headers = Encoding.UTF8.GetString(data, headersStart, headersEnd - headersStart);
                Match field = Regex.Match(headers, "[;\\s]name=\"?([^\";\\r\\n]*)\"?");
                Match file = Regex.Match(headers, "[;\\s]filename=\"?([^\";\\r\\n]*)\"?");
                if (file.Success)
                {
                    int contentStart = headersEnd + 4;
                    byte[] content = new byte[next - 2 - contentStart];
                    Array.Copy(data, contentStart, content, 0, content.Length);
                    lock (gate)
                    {
                        FirmwareField = field.Groups[1].Value;
                        FirmwareName = file.Groups[1].Value;
                        FirmwareData = content;
                    }
                    Reply(context, 200, "upload done: " + FirmwareName + " (" + content.Length + " bytes)");
                    return;
                }
                start = next;
            }
            Reply(context, 400, "no file in the upload");
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
