/*
 * Reads point-cloud record files section by section, using message types from apollo.cyber.proto.
 * Each reader loops on ParseSectionByIn over a FileStream, which fills an 8-byte buffer that
 * GetSectionLength turns into a checked body length; it then switches on the section type and
 * deserializes that section's body. OpenApolloFileAndRead lazily turns messages on the selected
 * point-cloud channel into beltarix_cframe_pcd frames and rebuilds boxes from the selected box
 * channel. GetMaxCount_ApolloByMsgChannelName and GetFileMsg_Apollo count messages per channel,
 * and JudgeFileIsApollo checks whether a header section deserializes. The channel-name lists, the
 * selected channel names and frame_id are fields these methods share, and the HV table methods
 * copy or load base64 table files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using ProtoBuf;
using System.Linq;
using Draverix;
using apollo.cyber.proto;
using zalvitix.drivers.galrania;
using static Draverix.Utils;


namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        /// <summary>
        /// Lazily walks the log section by section and yields one beltarix_cframe_pcd for each
        /// point-cloud message on the selected channel. Box messages on the selected box channel
        /// refresh the drawn boxes as a side effect. Nothing is read until the caller starts
        /// enumerating.
        /// </summary>
        public IEnumerable OpenApolloFileAndRead()
        {
            // ParseSectionByIn fills this buffer for each section, and GetSectionLength reads its
            // eight bytes as an Int64 in the machine's byte order; one buffer is reused for the
            // whole walk.
            byte[] headerLenArray = new byte[8]; // 用于存储不同类型头部的长度

            // 初始化通道名称列表，用于存储点云和盒子的通道名称
            msgChannelNameList = new List<string>();
            // Both lists are rebuilt on every enumeration from the channel sections met so far,
            // and they are handed to the UI when the first chunk body arrives.
            msgChannelName_BoxList = new List<string>();

            // 打开Apollo文件流用于读取
            // Closed when the enumeration ends, stops early or throws.
            using FileStream inputStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);

            // 变量初始化
            bool isPointCloud2 = true;
            // The point-cloud format is probed once per enumeration: the first decodable
            // point-cloud message fixes PointCloud2 or PointCloud for every later message, and
            // isFirstPoint turns false after that probe.
            bool isFirstPoint = true;
            // Multiplies the raw integer HAngle and VAngle units into the radians that Math.Sin
            // and Math.Cos take.
            double cpoint_angle_uint_c_32 = 0.0003834951969714103; // 角度转换系数
            // Running count of messages on the selected point-cloud channel, restarted at zero for
            // every enumeration; it is compared with ReadFileOffset to skip frames already played.
            frame_id = 0;
            // Counts chunk bodies that end with frame_id still zero; the third one stops playback.
            int readPointLoopTimes = 0;


            // 开始解析数据段
            SingleIndex index_single;
            // The walk ends when ParseSectionByIn returns null; every yield below suspends the
            // walk in the middle of a chunk body.
            while ((index_single = ParseSectionByIn(inputStream, headerLenArray)) != null)
            {
                switch (index_single.Type)
                {
                    case SectionType.SectionHeader:
                        // 处理
                        {
                            // GetSectionLength throws InvalidDataException when the stored length
                            // is negative or larger than the bytes left, which ends the
                            // enumeration with that exception.
                            int len = GetSectionLength(inputStream, headerLenArray);
                            byte[] contentArray = new byte[len];

                            Header serialized = DeSerialize<Header>(inputStream, len);

                            // The header section takes 2048 bytes in all, so the rest after the
                            // body is skipped; for example, a 300-byte header body skips 1748 more
                            // bytes.
                            inputStream.Position += 2048 - len; // 跳过剩余的部分
                        }
                        break;
                    case SectionType.SectionChannel:
                        // 处理
                        {
                            int len = GetSectionLength(inputStream, headerLenArray);
                            byte[] contentArray = new byte[len];

                            apollo.cyber.proto.Channel channel = DeSerialize<apollo.cyber.proto.Channel>(inputStream, len);
                            // Names are upper-cased before the suffix test, so "/lidar/PointCloud"
                            // and "/front/points" both go to the point-cloud list; names matching
                            // neither suffix pair are ignored.
                            if (channel.Name.ToUpper().EndsWith("CLOUD") || channel.Name.ToUpper().EndsWith("POINTS"))
                            {
                                msgChannelNameList.Add(channel.Name);
                            }
                            else if (channel.Name.ToUpper().EndsWith("BOXES") || channel.Name.ToUpper().EndsWith("BOX"))
                            {
                                // EndsWith("BOX") alone would miss names ending in "BOXES", so
                                // both suffixes are tested.
                                msgChannelName_BoxList.Add(channel.Name);
                            }
                        }
                        break;
                    case SectionType.SectionChunkBody:
                        // 处理
                        {
                            int len = GetSectionLength(inputStream, headerLenArray);
                            byte[] contentArray = new byte[len];

                            // On the first chunk body of a play, the channels declared before it
                            // go to the UI, and both selections are cleared so that the fallback
                            // below picks them again.
                            if (apolloIsFirstTimePlay == true)
                            {
                                Debug.Log("修改POINTCLOUD dropdowm-----------");
                                apolloIsFirstTimePlay = false;
                                selectChannelName_PointCloud = null;
                                selectChannelName_Box = null;
                                // Called before any point-cloud message is decoded, so the lists
                                // passed hold only channel sections that come before this first
                                // chunk body.
                                LocalDataController.Instance.Apollo_InitializeUI(msgChannelNameList, msgChannelName_BoxList);
                            }

                            ChunkBody chunkBody = DeSerialize<ChunkBody>(inputStream, len);


                            //没有保存过通道  靠这一句代码  修正一下
                            if (!msgChannelNameList.Contains(selectChannelName_PointCloud))
                            {
                                if (msgChannelNameList.Count > 0)
                                {
                                    selectChannelName_PointCloud = msgChannelNameList[0];
                                }
                            }

                            // Same fallback for the box channel, using the first box channel when
                            // the selected one is not in the list.
                            if (!msgChannelName_BoxList.Contains(selectChannelName_Box))
                            {
                                if (msgChannelName_BoxList.Count > 0)
                                {
                                    selectChannelName_Box = msgChannelName_BoxList[0];
                                }
                            }



                            // Messages are handled in stored order, and a frame may be yielded
                            // from the middle of this loop; the loop resumes at the next message
                            // when the caller asks for more.
                            List<SingleMessage> messagesList = chunkBody.Messages;

                            for (int j = 0; j < messagesList.Count; j++)
                            {
                                SingleMessage singleMessage = messagesList[j];
                                // Equals is false for a null selection, so no frames come out
                                // until a channel is selected.
                                if (singleMessage.ChannelName.Equals(selectChannelName_PointCloud))
                                {
                                    // 数据处理
                                    frame_id++;
                                    // The counter is held to 1..MaxFrameCount; for example, with
                                    // MaxFrameCount 500 the 600th message still counts as 500.
                                    frame_id = (uint)Mathf.Clamp(frame_id, 1, MaxFrameCount);
                                    // Messages numbered below ReadFileOffset are counted but not
                                    // decoded. With ReadFileOffset 10, the first nine messages are
                                    // passed over and the tenth is decoded; the offset then
                                    // follows each decoded frame.
                                    if (frame_id >= ReadFileOffset)
                                    {
                                        ReadFileOffset = frame_id; // 更新读取文件的偏移量
                                      
                                        // The substring test is case-sensitive; ScanCloud messages
                                        // hold angle and radius samples that are turned into
                                        // Cartesian points below.
                                        if (singleMessage.ChannelName.Contains("ScanCloud"))
                                        {
                                            
                                            using (MemoryStream stream = new MemoryStream(singleMessage.Content.ToArray())) // 从消息中反序列化ScanCloud
                                            {
                                                zalvitix.drivers.galrania.ScanCloud scanCloud = Serializer.Deserialize<zalvitix.drivers.galrania.ScanCloud>(stream);

                                                List<zalvitix.drivers.galrania.PointHVRIT> points = scanCloud.Points; // 从反序列化的对象中提取点数据
                                                // The frame takes its id from the message's own Idx,
                                                // not from the running frame_id counter. ts_us_start
                                                // holds seconds divided from FrameNsEnd; for
                                                // example, 2,500,000,000 ns gives 2.5.
                                                beltarix_cframe_pcd cframePcd = new beltarix_cframe_pcd
                                                {
                                                    frame_id = (uint)scanCloud.Idx,
                                                    ts_us_start = scanCloud.FrameNsEnd / 1000000000.0
                                                };

                                                // One output point per input point; an empty point
                                                // list still yields a frame with item_number 0.
                                                beltarix_point_pcd[] pcdPoints = new beltarix_point_pcd[points.Count];

                                                for (int i = 0; i < points.Count; i++)
                                                {

                                                    // 根据与点云相关的值计算x,y,z。
                                                    zalvitix.drivers.galrania.PointHVRIT point = points[i];
                                                    int hAngle = point.HAngle;
                                                    int vAngle = point.VAngle;
                                                    // The raw radius is divided by 100; for example,
                                                    // 1234 becomes 12.34.
                                                    float radius = point.Radius / 100.0f;
                                                    // Spherical to Cartesian: the vertical angle splits
                                                    // the radius between x and the y-z plane, and the
                                                    // horizontal angle splits the part in that plane
                                                    // between y and z. With both angles 0 the point lies
                                                    // at (0, 0, r).
                                                    float x = radius * (float)Math.Sin(vAngle * cpoint_angle_uint_c_32);
                                                    float z_temp = radius * (float)Math.Cos(vAngle * cpoint_angle_uint_c_32);
                                                    float y = z_temp * (float)Math.Sin(hAngle * cpoint_angle_uint_c_32);
                                                    float z = z_temp * (float)Math.Cos(hAngle * cpoint_angle_uint_c_32);

                                                    // 从计算出的值和原始值创建一个beltarix_point_pcd对象。
                                                    beltarix_point_pcd pcdPoint = new beltarix_point_pcd();
                                                    pcdPoint.x = x;
                                                    pcdPoint.y = y;
                                                    pcdPoint.z = z;
                                                    pcdPoint.intensity = (ushort)point.Intensity;
                                                    // Every point carries its frame's time instead of a
                                                    // time of its own.
                                                    pcdPoint.ts_us_start = cframePcd.ts_us_start;
                                                    pcdPoint.flag = (byte)point.Flags;
                                                    pcdPoint.scan_id = (ushort)point.ScanId;
                                                    pcdPoint.scan_idx = (ushort)point.ScanIdx;
                                                    pcdPoint.elongation = (byte)point.Elongation;
                                                    pcdPoint.frame_id = (uint)scanCloud.Idx;

                                                    pcdPoints[i] = pcdPoint; // 存储转换后的点。
                                                }

                                                cframePcd.item_number = (uint)pcdPoints.Length;
                                                cframePcd.pcd_cpoints = pcdPoints;


                                                // The using scope stays open across the yield, and
                                                // the MemoryStream is disposed when the caller
                                                // resumes or ends the enumeration.
                                                yield return cframePcd;
                                            }
                                        }
                                        else if (singleMessage.ChannelName.Contains("PointCloud") || singleMessage.ChannelName.Contains("points"))
                                        {
                                            // These substring tests are case-sensitive, so a
                                            // selected channel such as "/lidar/cloud" is counted
                                            // in frame_id but yields no frame.
                                            using (MemoryStream stream = new MemoryStream(singleMessage.Content.ToArray())) // 从消息中反序列化PointCloud
                                            {
                                                zalvitix.drivers.galrania.PointCloud2 pointCloud2 = null;
                                                zalvitix.drivers.galrania.PointCloud pointCloud = null;

                                                // After the first message the format is known, and a
                                                // ProtoException here is not caught, so it ends the
                                                // enumeration.
                                                if (!isFirstPoint)
                                                {
                                                    if (isPointCloud2)
                                                        pointCloud2 = Serializer.Deserialize<zalvitix.drivers.galrania.PointCloud2>(stream);
                                                    else
                                                        pointCloud = Serializer.Deserialize<zalvitix.drivers.galrania.PointCloud>(stream);
                                                }

                                                if (isFirstPoint)
                                                {
                                                    // 第一次和其他点云消息。
                                                    try
                                                    {
                                                        // The first message tries PointCloud2. Only a
                                                        // ProtoException switches to PointCloud, and the
                                                        // stream is rewound to position 0 because the failed
                                                        // attempt has already read from it.
                                                        pointCloud2 = Serializer.Deserialize<zalvitix.drivers.galrania.PointCloud2>(stream);
                                                    }
                                                    catch (ProtoBuf.ProtoException)
                                                    {
                                                        // If the PointCloud attempt also fails, both results
                                                        // stay null: this message yields nothing, and later
                                                        // messages are read as PointCloud.
                                                        isPointCloud2 = false; // 如果PointCloud2失败，假设它是PointCloud。
                                                        try
                                                        {
                                                            stream.Position = 0;
                                                            pointCloud = Serializer.Deserialize<zalvitix.drivers.galrania.PointCloud>(stream);
                                                        }
                                                        catch (ProtoBuf.ProtoException ex)
                                                        {
                                                            // 记录或处理第二次尝试中的反序列化异常。
                                                            Debug.Log($"Failed to deserialize stream into either PointCloud2 or PointCloud: {ex.Message}");
                                                        }
                                                    }
                                                    // Cleared even when both attempts failed, so the
                                                    // probe never runs again within this enumeration.
                                                    isFirstPoint = false; // 标记第一个传入点云信息并不再考虑。
                                                }

                                                // 数据反序列化和处理，显示在Unity面板上。
                                                if (pointCloud2 != null)
                                                {
                                                    // PointXYZITL points already carry x, y and z, so
                                                    // they are copied without angle conversion.
                                                    List<zalvitix.drivers.galrania.PointXYZITL> points = pointCloud2.Points;
                                                    beltarix_cframe_pcd cframePcd = new beltarix_cframe_pcd
                                                    {
                                                        frame_id = (uint)pointCloud2.Idx,
                                                        ts_us_start = pointCloud2.FrameNsEnd / 1000000000.0
                                                    };

                                                    beltarix_point_pcd[] pcdPoints = new beltarix_point_pcd[points.Count];
                                                    for (int i = 0; i < points.Count; i++)
                                                    {
                                                        // 从PointXYZITL创建beltarix_point_pcd。
                                                        zalvitix.drivers.galrania.PointXYZITL point = points[i];
                                                        // Flag bits are split as channel = bits 0-1, roi =
                                                        // bit 2 and facet = bits 3-5. For example, Flags 45
                                                        // (binary 101101) gives channel 1, roi 1 and facet
                                                        // 5, and the full value is also kept in flag.
                                                        beltarix_point_pcd pcdPoint = new beltarix_point_pcd
                                                        {
                                                            x = point.X,
                                                            y = point.Y,
                                                            z = point.Z,
                                                            intensity = (ushort)point.Intensity,
                                                            frame_id = cframePcd.frame_id,
                                                            flag = (byte)point.Flags,
                                                            scan_id = (ushort)point.ScanId,
                                                            scan_idx = (ushort)point.ScanIdx,
                                                            channel = (byte)(point.Flags & 0x03),
                                                            facet = (byte)((point.Flags >> 3) & 0x07),
                                                            roi = (byte)((point.Flags & 0b100) == 0b100 ? 1 : 0),
                                                            ts_us_start = cframePcd.ts_us_start,
                                                            elongation = (byte)point.Elongation
                                                        };

                                                        pcdPoints[i] = pcdPoint; // 存储转换后的点。
                                                    }

                                                    cframePcd.item_number = (uint)pcdPoints.Length;
                                                    cframePcd.pcd_cpoints = pcdPoints;
                                                    // Only one of the two formats yields per message,
                                                    // because the PointCloud branch is an else of this
                                                    // one.
                                                    yield return cframePcd;
                                                }
                                                else if (pointCloud != null)
                                                {
                                                    // 如果点是以普通的PointCloud格式格式，则使用这里的逻辑重复与之前类似的处理。
                                                    List<zalvitix.drivers.galrania.PointXYZIT> points = pointCloud.Points;
                                                    // The PointXYZIT points are mapped the same way as
                                                    // above, including the flag bit split; only the
                                                    // source type differs.
                                                    beltarix_cframe_pcd cframePcd = new beltarix_cframe_pcd
                                                    {
                                                        frame_id = (uint)pointCloud.Idx,
                                                        ts_us_start = pointCloud.FrameNsEnd / 1000000000.0
                                                    };

                                                    beltarix_point_pcd[] pcdPoints = new beltarix_point_pcd[points.Count];
                                                    for (int i = 0; i < points.Count; i++)
                                                    {
                                                        zalvitix.drivers.galrania.PointXYZIT point = points[i];
                                                        beltarix_point_pcd pcdPoint = new beltarix_point_pcd
                                                        {
                                                            x = point.X,
                                                            y = point.Y,
                                                            z = point.Z,
                                                            intensity = (ushort)point.Intensity,
                                                            frame_id = cframePcd.frame_id,
                                                            flag = (byte)point.Flags,
                                                            scan_id = (ushort)point.ScanId,
                                                            scan_idx = (ushort)point.ScanIdx,
                                                            channel = (byte)(point.Flags & 0x03),
                                                            facet = (byte)((point.Flags >> 3) & 0x07),
                                                            roi = (byte)((point.Flags & 0b100) == 0b100 ? 1 : 0),
                                                            ts_us_start = cframePcd.ts_us_start,
                                                            elongation = (byte)point.Elongation
                                                        };

                                                        pcdPoints[i] = pcdPoint; // 转换原始点到后续的处理。
                                                    }

                                                    cframePcd.item_number = (uint)pcdPoints.Length;
                                                    cframePcd.pcd_cpoints = pcdPoints;
                                                    yield return cframePcd;
                                                }
                                            }
                                        }
                                    }
                                }
                                //在这里添加对盒子进行了处理
                                else if (singleMessage.ChannelName.Equals(selectChannelName_Box) && ShowBoxFrame)
                                {
                                    // Box messages are decoded only while ShowBoxFrame is set;
                                    // they do not change frame_id or ReadFileOffset.
                                    if (ShowBoxFrame == true)
                                    {
                                        using (MemoryStream stream = new MemoryStream(singleMessage.Content.ToArray()))
                                        {
                                            // 反序列化数据为boxes对象
                                            Boxes boxes = Serializer.Deserialize<Boxes>(stream);

                                            List<Box> boxList = boxes.Boxs;

                                            // An existing list is emptied and reused, and a new
                                            // one is created only when the field is null, so the
                                            // drawn boxes always reflect the latest box message
                                            // alone.
                                            ApolloBBOXs?.Clear();
                                            ApolloBBOXs = ApolloBBOXs ?? new List<ApolloBBOX>();

                                            for (int i = 0; i < boxList.Count; i++)
                                            {
                                                var box = boxList[i];
                                                var bbox = new ApolloBBOX();

                                                // boxtype and boxid come straight from the object
                                                // type and track id by integer cast.
                                                bbox.boxtype = (int)box.ObjectType;//  0, BBOXClass; 1, LaneLineClass

                                                bbox.boxid = (int)box.TrackId;

                                                bbox.position = new Vector3(box.PositionX, box.PositionY, box.PositionZ);
                                                // The pose fields go into the Quaternion constructor
                                                // in x, y, z, w order.
                                                bbox.rotation = new Quaternion(box.PoseX, box.PoseY, box.PoseZ, box.PoseW);
                                                // Width, height and length map to the x, y and z of
                                                // size.
                                                bbox.size = new Vector3(box.Width, box.Height, box.Length);//与PCD的接口值定义数据一致

                                                bbox.color = 0;
                                                bbox.frame_id = (int)boxes.Idx;
                                                // The message's nanosecond timestamp is stored in
                                                // seconds and shared by all of its boxes.
                                                bbox.timeStamp = boxes.Timestamp / 1000000000.0;

                                                // After the loop, GenerateBBOX is given the number
                                                // of boxes gathered from this message.
                                                ApolloBBOXs.Add(bbox);
                                            }

                                            // 生成所有的边界框
                                            GenerateBBOX(ApolloBBOXs.Count);
                                        }
                                    }
                                }

                            }
                            // A zero counter after a whole chunk body means no message has matched
                            // the selected channel yet, because the clamp keeps it at least 1 once
                            // any message has matched. The warning is repeated for every such
                            // chunk.
                            if (frame_id == 0)
                            {
                                //停止播放，并且弹窗提示
                                Global.Instance.Notifications("警告"
                                                                      , "所选点云通道可能有误"
                                                                      , "Waring:"
                                                                      , "Selected Pointcloud Channel May Fault"
                                                                      , "경고"
                                                                      , "선택한 점군 채널이 잘못되었을 수 있습니다."
                                                                      , "警告"
                                                                      , "選択した点群チャンネルが誤っている可能性があります。", true);

                                readPointLoopTimes++;

                                // The test is for equality, so playback is stopped once, at the
                                // third chunk without a match.
                                if (readPointLoopTimes== 3) { 
                                    Player_StopPlay();
                                }
                                
                            }
                        }

                        break;
                    case SectionType.SectionIndex:
                        // 处理
                        {
                            int len = GetSectionLength(inputStream, headerLenArray);
                            byte[] contentArray = new byte[len];
                            // Index sections are read and discarded; playback takes nothing from
                            // them.
                            apollo.cyber.proto.Index serialized = DeSerialize<apollo.cyber.proto.Index>(inputStream, len);
                        }
                        break;
                    case SectionType.SectionChunkHeader:
                        // 处理
                        {
                            int len = GetSectionLength(inputStream, headerLenArray);
                            byte[] contentArray = new byte[len];


                            // Chunk headers are read and discarded as well.
                            ChunkHeader serialized = DeSerialize<ChunkHeader>(inputStream, len);

                        }
                        break;
                    default:
                        // Unknown section types are only logged, and no body length is read for
                        // them.
                        Debug.Log("other......");
                        break;
                }
            }
        }
        public int GetMaxCount_ApolloByMsgChannelName(string openfile, string msgChannelName)
        {





            // Counts the messages stored on one exact channel name across every chunk body of the
            // given file, and returns that count.
            byte[] headerLenArray = new byte[8]; // 用于存储不同类型头部的长度
            Dictionary<string, byte> enumerable = new Dictionary<string, byte>();//key是通道  value是数量
            Dictionary<string, int> channelFrameCount = new Dictionary<string, int>();//key是通道  value是数量

            // These lists are locals, so the shared channel lists and selections that playback
            // uses are not changed here.
            List<string> msgChannelNameList = new List<string>();
            List<string> msgChannelNameList_Box = new List<string>();

            // 打开Apollo文件流用于读取
            using (FileStream inputStream = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                // 开始解析数据段
                SingleIndex index_single;
                int result = 0;
                while ((index_single = ParseSectionByIn(inputStream, headerLenArray)) != null)
                {
                    switch (index_single.Type)
                    {
                        case SectionType.SectionHeader:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];

                                Header serialized = DeSerialize<Header>(inputStream, len);

                                // Skips the rest of the fixed 2048-byte header section, as in
                                // playback.
                                inputStream.Position += 2048 - len; // 跳过剩余的部分

                                Debug.Log("Apollo Header");
                            }
                            break;
                        case SectionType.SectionChannel:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];

                                apollo.cyber.proto.Channel channel = DeSerialize<apollo.cyber.proto.Channel>(inputStream, len);
                                // Only names ending in CLOUD, after upper-casing, are collected
                                // here.
                                if (channel.Name.ToUpper().EndsWith("CLOUD"))
                                {
                                    msgChannelNameList.Add(channel.Name);
                                }

                            }
                            break;
                        case SectionType.SectionChunkBody:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];

                                ChunkBody chunkBody = DeSerialize<ChunkBody>(inputStream, len);

                                List<SingleMessage> messagesList = chunkBody.Messages;

                                for (int j = 0; j < messagesList.Count; j++)
                                {
                                    // The comparison is ordinal and exact; a name that differs
                                    // only in case counts nothing.
                                    if (messagesList[j].ChannelName == msgChannelName)
                                    {
                                        result++;
                                    }
                                }
                            }

                            break;
                        case SectionType.SectionIndex:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];
                                apollo.cyber.proto.Index serialized = DeSerialize<apollo.cyber.proto.Index>(inputStream, len);
                            }
                            break;
                        case SectionType.SectionChunkHeader:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];


                                ChunkHeader serialized = DeSerialize<ChunkHeader>(inputStream, len);



                            }
                            break;
                        default:
                            Debug.Log("other......");
                            break;
                    }
                }
                inputStream.Close();
                // The using block still disposes the stream after the return, on top of the
                // explicit Close.
                return result;
            }

        }
        public LocalFileMsg GetFileMsg_Apollo(string openfile)
        {
            // Gathers a file summary: fullPath, byte size, start time, the frame count on the
            // played channel, and isApollo once parsing succeeds.
            LocalFileMsg localFileMsg = new LocalFileMsg();
            localFileMsg.fullPath = openfile;
            byte[] headerLenArray = new byte[8]; // 用于存储不同类型头部的长度

            Dictionary<string, byte> enumerable = new Dictionary<string, byte>();//key是通道  value是数量
            Dictionary<string, int> channelFrameCount = new Dictionary<string, int>();//key是通道  value是数量
                                                                                      // 初始化消息通道列表
            msgChannelNameList = new List<string>();
            // Replaces the shared channel lists with empty ones; they are set to null again at the
            // end of this method.
            msgChannelName_BoxList = new List<string>();

            SingleIndex index_single;
            int len = 0;
            int result = 0;
            //修复另存为出现的数组bug错误
            Array.Clear(apolloChannelFrameCountArr, 0, apolloChannelFrameCountArr.Length);
            Channel channel;
            List<SingleMessage> messagesList;
            int j;

            // 打开Apollo文件流用于读取
            using (FileStream inputStream = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                // Any exception in the walk is swallowed: frames keeps its default and isApollo is
                // not set, so the caller can tell an unreadable file from a parsed one.
                try
                {
                    // Size in bytes of the whole file.
                    localFileMsg.size = inputStream.Length;
                    // 开始解析数据段
                    while ((index_single = ParseSectionByIn(inputStream, headerLenArray)) != null)
                    {
                        switch (index_single.Type)
                        {
                            case SectionType.SectionHeader:
                                {
                                    len = GetSectionLength(inputStream, headerLenArray);

                                    Header serialized = DeSerialize<Header>(inputStream, len);
                                    // The record's start time, from nanoseconds.
                                    localFileMsg.timesStamp = serialized.BeginTime / 1000000000;

                                    // The header section takes 2048 bytes in all; the part after
                                    // the body is skipped.
                                    inputStream.Position += 2048 - len; // 跳过剩余的部分

                                    Debug.Log("Apollo Header");
                                }
                                break;
                            case SectionType.SectionChannel:
                                {
                                    len = GetSectionLength(inputStream, headerLenArray);
                                    byte[] contentArray = new byte[len];

                                    channel = DeSerialize<Channel>(inputStream, len);
                                    // The match here is case-insensitive and anywhere in the name,
                                    // which is wider than playback's suffix test; for example,
                                    // "/lidar/cloud_raw" is listed here but not during playback.
                                    if (channel.Name.Contains("cloud", StringComparison.OrdinalIgnoreCase)
                                        || channel.Name.Contains("points", StringComparison.OrdinalIgnoreCase))
                                    {
                                        msgChannelNameList.Add(channel.Name);
                                    }

                                }
                                break;
                            case SectionType.SectionChunkBody:
                                {
                                    len = GetSectionLength(inputStream, headerLenArray);

                                    ChunkBody chunkBody = DeSerialize<ChunkBody>(inputStream, len);
                                    messagesList = chunkBody.Messages;


                                    for (j = 0; j < messagesList.Count; j++)
                                    {
                                        // Every message's channel name is logged.
                                        Debug.Log(messagesList[j].ChannelName);
                                        // Frames are counted on the channel played: the one
                                        // chosen, else the first point-cloud channel.
                                        if (messagesList[j].ChannelName == (msgChannelNameList.Contains(selectChannelName_PointCloud) ? selectChannelName_PointCloud : msgChannelNameList[0]))
                                        {
                                            result++;
                                        }
                                        // A message adds to the slot of the first listed channel
                                        // with the same name. With the list [A, B], a message on B
                                        // raises slot 1.
                                        for (int k = 0; k < msgChannelNameList.Count; k++)
                                        {
                                            if (messagesList[j].ChannelName == msgChannelNameList[k])
                                            {
                                                apolloChannelFrameCountArr[k]++;
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                            case SectionType.SectionIndex:
                                {
                                    len = GetSectionLength(inputStream, headerLenArray);
                                    // Index and chunk-header sections are read and their contents
                                    // dropped.
                                    apollo.cyber.proto.Index serialized = DeSerialize<apollo.cyber.proto.Index>(inputStream, len);
                                }
                                break;
                            case SectionType.SectionChunkHeader:
                                {
                                    len = GetSectionLength(inputStream, headerLenArray);

                                    ChunkHeader serialized = DeSerialize<ChunkHeader>(inputStream, len);
                                }
                                break;
                            default:
                                Debug.Log("other......");
                                break;
                        }
                    }
                    // Set only when the whole walk ends without an exception.
                    localFileMsg.frames = result;
                    localFileMsg.isApollo = true;

                }
                catch (Exception)
                {
                    inputStream.Close();
                }
            }

            headerLenArray = null;
            // After this, the shared channel lists are null until OpenApolloFileAndRead creates
            // them again.
            msgChannelNameList = null;
            msgChannelName_BoxList = null;
            index_single = null;
            len = 0;
            result = 0;
            channel = null;
            messagesList = null;
            j = 0;

            // Forces a full collection after the large chunk bodies of the file have been
            // released.
            GC.Collect();

            return localFileMsg;
        }




        /// <summary>
        /// Walks sections until a verdict: true as soon as a header section deserializes, false if
        /// that fails, if a section of unknown type appears, or if the file ends without a header.
        /// Exceptions from other sections or from the length check are not caught.
        /// </summary>
        public bool JudgeFileIsApollo(string openfile)
        {
            byte[] headerLenArray = new byte[8]; // 用于存储不同类型头部的长度

            // 打开Apollo文件流用于读取
            using (FileStream inputStream = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                // 开始解析数据段
                SingleIndex index_single;
                while ((index_single = ParseSectionByIn(inputStream, headerLenArray)) != null)
                {
                    switch (index_single.Type)
                    {
                        case SectionType.SectionHeader:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];



                                try
                                {
                                    // Only deserialization errors count as "not Apollo" here; a
                                    // bad length from GetSectionLength is thrown before this try.
                                    Header serialized = DeSerialize<Header>(inputStream, len);
                                }
                                catch (Exception)
                                {
                                    Debug.Log("不是阿波罗----SectionHeader");
                                    // The using block closes the file on either return.
                                    return false;
                                }

                                return true;
                            }
                        case SectionType.SectionChannel:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];

                                apollo.cyber.proto.Channel channel = DeSerialize<apollo.cyber.proto.Channel>(inputStream, len);

                            }
                            // Sections before a header are read through without judging them.
                            break;
                        case SectionType.SectionChunkBody:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];

                                ChunkBody chunkBody = DeSerialize<ChunkBody>(inputStream, len);


                            }
                            break;
                        case SectionType.SectionIndex:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];
                                apollo.cyber.proto.Index serialized = DeSerialize<apollo.cyber.proto.Index>(inputStream, len);
                            }
                            break;
                        case SectionType.SectionChunkHeader:
                            // 处理
                            {
                                int len = GetSectionLength(inputStream, headerLenArray);
                                byte[] contentArray = new byte[len];


                                ChunkHeader serialized = DeSerialize<ChunkHeader>(inputStream, len);



                            }
                            break;
                        default:
                            headerLenArray = null;
                            index_single = null;
                            // A section of unknown type ends the check as not Apollo.
                            return false;
                    }
                }
            }
            headerLenArray = null;
            // Reached when the file ends without any header section.
            return false;
        }
        /// <summary>
        /// Reads the body length and checks its range. Negative lengths, values above int.MaxValue,
        /// or lengths past the end of the stream throw InvalidDataException; for example, 5000 with
        /// only 3000 bytes left throws.
        /// </summary>
        private static int GetSectionLength(Stream stream, byte[] headerLenArray)
        {
            long len = System.BitConverter.ToInt64(headerLenArray, 0);
            if (len < 0 || len > int.MaxValue || len > stream.Length - stream.Position)
            {
                throw new InvalidDataException("Section length out of range: " + len);
            }
            return (int)len;
        }
        /// <summary>
        /// 生成通用HV表
        /// </summary>
        [ContextMenu("GenerateGenericHVTables")]
        public void GenerateGenericHVTables()
        {
            // 读取文件内容为字节数组
            byte[] hvBytes = File.ReadAllBytes("C:/Users/devuser/Downloads/GenericHVTable_REL.txt");

            // 将字节数组转换为Base64字符串
            GenericHVTable_Base64 = Convert.ToBase64String(hvBytes);

            // The file's bytes go to GenericHVTable_Base64 as base64 and are written out as text;
            // the attribute lets this method be run from the component's context menu in the Unity
            // editor.
            File.WriteAllText("C:/Users/devuser/Downloads/GenericHVTable_REL_New.txt", GenericHVTable_Base64);

            // The field keeps the encoded table after the write, so later readers of
            // GenericHVTable_Base64 see this table.
            Debug.Log("Generated and saved Generic HV Table");
        }

        /// <summary>
        /// 加载通用hv表
        /// </summary>
        /// <returns></returns>
        [ContextMenu("LoadGenericHVTables")]
        public IEnumerator LoadGenericHVTables()
        {
            // Runs as a coroutine, waiting a second before each of the two loads; a missing file
            // is only logged, and its byte field is left as it was.
            yield return new WaitForSeconds(1);
            // 确保文件存在
            if (File.Exists(GenericHVTablesPath_RW))
            {
                // 从文件读取Base64字符串
                GenericHVTable_Base64 = File.ReadAllText(GenericHVTablesPath_RW);

                // 将Base64字符串转换为字节数组
                GenericHVTable_RW_Byte = Convert.FromBase64String(GenericHVTable_Base64);

                // Convert.FromBase64String throws a FormatException on text that is not valid
                // base64, which ends the coroutine before the REL table is loaded.
                Debug.Log("Loaded RW Generic HV Tables");
            }
            else
            {
                Debug.LogError("RW Generic HV Table file not found");
            }
            // GenericHVTable_Base64 is reused for both files, so after a successful REL load it
            // holds the REL text, not the RW text.
            yield return new WaitForSeconds(1);
            if (File.Exists(GenericHVTablesPath_REL))
            {
                // 从文件读取Base64字符串
                GenericHVTable_Base64 = File.ReadAllText(GenericHVTablesPath_REL);

                // 将Base64字符串转换为字节数组
                GenericHVTable_REL_Byte = Convert.FromBase64String(GenericHVTable_Base64);

                // GenericHVTable_REL_Byte is set only when the REL file exists and decodes.
                Debug.Log("Loaded REL Generic HV Tables");
            }
            else
            {
                // Only logged; the coroutine then ends.
                Debug.LogError("REL Generic HV Table file not found");
            }
        }
    }
}
