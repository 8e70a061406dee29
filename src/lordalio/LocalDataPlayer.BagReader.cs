/*
 * Reads a ROS bag (version 2.0) file and lazily yields one point-cloud frame per PointCloud2
 * message on a chosen connection, while queueing JPEG payloads from a chosen CompressedImage
 * connection. Getcframe_Bag first parses the bag header record, then seeks to the index position
 * to read the connection records and the chunk-info records that follow them. It then visits each
 * chunk, reads the chunk's index records, and seeks back into the chunk data to decode each
 * indexed message. All parsing state lives in fields of the partial LocalDataPlayer class, so each
 * call resets that state and two enumerations running at once would share it. Arrays sized from a
 * length or count in the file get that size through ReadableLength.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;

using System.Net.Sockets;

using System.IO;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using OpenCVForUnity;

using BestHTTP.WebSocket;
using BestHTTP;


namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {

        /// <summary>
        /// This is an iterator, so nothing runs until the caller starts enumerating, and the file
        /// stays open between yields. offset is a frame number: frames counted before it are read
        /// only as far as their message header and are never yielded. isConvert fixes the
        /// point-cloud topic instead of using the UI selection, turns off image selection, keeps
        /// non-positive per-point timestamps, and switches the progress denominator.
        /// </summary>
        public IEnumerable<Draverix.beltarix_cframe_pcd> Getcframe_Bag(string openfile, long offset, bool isConvert)
        {
            // All per-file state is reset before the file is opened, so a second call counts
            // frames from zero instead of continuing the previous file's count. galrania_conn_id
            // goes back to 0, which means connection 0 is decoded as the point cloud if no
            // connection matches the topic checks below.
            ResetBagMsgData();
            pointCount = 0;
            connectionArray = new Draverix.Connection[1];
            galrania_conn_id = 0;
            frame_id = 0;
            frame_id_pic = 0;
            innocframepcd = new Draverix.beltarix_cframe_pcd();
            // arrayLength starts at the configured maximum and is only raised further down when a
            // message holds more points than that.
            arrayLength = SysConfig.Instance.MAXPOINTS;
            // The point buffer is shared by every yielded frame, so it is cleared here to drop
            // points left over from any earlier file.
            Array.Clear(pcd_cpoints_pcap_innopc_bag, 0, pcd_cpoints_pcap_innopc_bag.Length);
            innocframepcd.item_number = 0;//初始化该对象包含的点的数量
            has_flags = false;
            picByteArrQueue.Clear();
            // The stream is read-only and is disposed when the using block ends, which for an
            // iterator means when enumeration finishes or the enumerator is disposed.
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                //文件头
                byte[] preamble = new byte[13];
                // The 13-byte version line is skipped without being checked. A file of another
                // kind is only noticed later, when a length fails ReadableLength or when no field
                // matches.
                fs.Read(preamble, 0, preamble.Length);
                //bag_header
                bag_header = new Draverix.bag_header();
                // Every record in the bag starts with a 4-byte header length, followed by fields
                // that each have their own 4-byte length prefix and are written as name=value.
                fs.Read(headerLenArray, 0, 4);
                bag_header.bag_header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(headerLenArray, 0);
                message_header = new Draverix.message_header();
                int i;
                // The bag header's four fields are told apart by total length, because each name
                // plus its fixed-size value gives a distinct size. For example "chunk_count=" is
                // 12 bytes plus a 4-byte uint, giving 16. "conn_count=" gives 11+4=15,
                // "index_pos=" gives 10+8=18, and "op=" gives 3+1=4.
                for ( i = 0; i < 4; i++)
                {
                    fs.Read(field_lenArray, 0, 4);
                    field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                    field_name_valueArray = new byte[ReadableLength(fs, field_len)];
                    fs.Read(field_name_valueArray, 0, (int)field_len);
                    // A field whose length is 17 is read, so the stream moves past it, and then
                    // dropped without being stored.
                    if(field_len == 17)
                    {
                        continue;
                    }
                    if (field_len == 16)
                    {
                        bag_header.chunk_count_len = field_len;
                        bag_header.chunk_count_name = Encoding.Default.GetString(field_name_valueArray, 0, 12);
                        bag_header.chunk_count_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 12);
                        continue;
                    }
                    if (field_len == 15)
                    {
                        bag_header.conn_count_len = field_len;
                        bag_header.conn_count_name = Encoding.Default.GetString(field_name_valueArray, 0, 11);
                        bag_header.conn_count_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 11);
                        // The connection array is sized to the connection count so the loop below
                        // can fill it by position. ReadableLength rejects a count larger than the
                        // number of bytes left in the file.
                        connectionArray = new Draverix.Connection[ReadableLength(fs, bag_header.conn_count_value)];
                        continue;
                    }
                    if (field_len == 18)
                    {
                        bag_header.index_pos_len = field_len;
                        bag_header.index_pos_name = Encoding.Default.GetString(field_name_valueArray, 0, 10);
                        bag_header.index_pos_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(field_name_valueArray, 10);
                        continue;
                    }
                    if (field_len == 4)
                    {
                        bag_header.op_len = field_len;
                        bag_header.op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                        bag_header.op_value = field_name_valueArray[3];
                        continue;
                    }
                }
                //connect
                fs.Seek((long)bag_header.index_pos_value, SeekOrigin.Begin);
                string first5_char;
                // Each connection record has a header with three fields, then a data block whose
                // 4-byte length bounds a variable list of fields.
                for (i = 0; i < bag_header.conn_count_value; i++)
                {
                    connect_Header = new Draverix.Connect_header();
                    fs.Read(connectHeaderLenArray, 0, 4);
                    connect_Header.connect_header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(connectHeaderLenArray, 0);
                    int j;
                    for (j = 0; j < 3; j++)
                    {
                        fs.Read(field_lenArray, 0, 4);
                        field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                        field_name_valueArray = new byte[ReadableLength(fs, field_len)];
                        fs.Read(field_name_valueArray, 0, (int)field_len);
                        // Header fields are picked by their first three bytes, and each value
                        // starts just after its name. For example "conn=" is 5 bytes, so the id is
                        // read at offset 5, and "topic=" is 6 bytes, so the topic string runs from
                        // byte 6 to the field's end.
                        first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                        switch (first3_char)
                        {
                            case "con":
                                connect_Header.conn_len = field_len;
                                connect_Header.conn_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                connect_Header.conn_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                                break;
                            case "top":
                                connect_Header.topic_len = field_len;
                                connect_Header.topic_name = Encoding.Default.GetString(field_name_valueArray, 0, 6);
                                connect_Header.topic_value = Encoding.Default.GetString(field_name_valueArray, 6, (int)field_len - 6);
                                break;
                            case "op=":
                                connect_Header.op_len = field_len;
                                connect_Header.op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                connect_Header.op_value = field_name_valueArray[3];
                                break;
                        }
                    }
                    //读取connetdata
                    connectdata = new Draverix.Connect_data();
                    fs.Read(conn_data_lenArray, 0, 4);
                    connectdata.connect_data_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(conn_data_lenArray, 0);

                    // alreadyLen counts the bytes used, including each 4-byte prefix, so a 20-byte
                    // field adds 24. The loop stops once the total reaches connect_data_len.
                    alreadyLen = 0;
                    while (alreadyLen < connectdata.connect_data_len)
                    {
                        fs.Read(field_lenArray, 0, 4);
                        field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                        field_name_valueArray = new byte[ReadableLength(fs, field_len)];
                        fs.Read(field_name_valueArray, 0, (int)field_len);
                        // The first five bytes pick the field. A field with an unknown prefix has
                        // already been read past, so it is skipped cleanly.
                        first5_char = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                        alreadyLen = alreadyLen + field_len + 4;
                        switch (first5_char)
                        {
                            case "calle":
                                connectdata.connect_callerid_len = field_len;
                                connectdata.connect_callerid_name = Encoding.Default.GetString(field_name_valueArray, 0, 9);
                                connectdata.connect_callerid_value = Encoding.Default.GetString(field_name_valueArray, 9, (int)field_len - 9);
                                break;
                            case "latch":
                                connectdata.connect_latching_len = field_len;
                                connectdata.connect_latching_name = Encoding.Default.GetString(field_name_valueArray, 0, 9);
                                connectdata.connect_latching_value = Encoding.Default.GetString(field_name_valueArray, 9, (int)field_len - 9);
                                break;
                            case "md5su":
                                connectdata.connect_md5sum_len = field_len;
                                connectdata.connect_md5sum_name = Encoding.Default.GetString(field_name_valueArray, 0, 7);
                                connectdata.connect_md5sum_value = Encoding.Default.GetString(field_name_valueArray, 7, (int)field_len - 7);
                                break;
                            case "topic":
                                connectdata.connect_topic_len = field_len;
                                connectdata.connect_topic_name = Encoding.Default.GetString(field_name_valueArray, 0, 6);
                                connectdata.connect_topic_value = Encoding.Default.GetString(field_name_valueArray, 6, (int)field_len - 6);
                                break;
                            case "type=":
                                connectdata.connect_type_len = field_len;
                                connectdata.connect_type_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                connectdata.connect_type_value = Encoding.Default.GetString(field_name_valueArray, 5, (int)field_len - 5);
                                break;
                            case "messa":
                                connectdata.connect_message_definition_len = field_len;
                                connectdata.connect_message_definition_name = Encoding.Default.GetString(field_name_valueArray, 0, 19);
                                // Unlike the other fields, message_definition keeps the whole
                                // field text, name prefix included.
                                connectdata.connect_message_definition_value = Encoding.Default.GetString(field_name_valueArray);
                                break;
                        }
                    }

                    // Only PointCloud2 and CompressedImage connections can be chosen. i runs in
                    // file order and the id is assigned on every match, so the last matching
                    // connection wins.
                    if(connectdata.connect_type_value == "sensor_msgs/PointCloud2")
                    {
                        Debug.Log("这个topic:" + connectdata.connect_topic_value);
                        // When playing, the match uses the topic chosen in
                        // LocalDataConverterUIController. When converting, the topic is fixed to
                        // "/iv_points".
                        if (!isConvert && (connectdata.connect_topic_value == MonoSingleton<LocalDataConverterUIController>.Instance.selectedTopic))
                        {
                            galrania_conn_id = i;//这个值每次都会更新,是等于最后一个这个类型的的i
                        }
                        if (isConvert)
                        {
                            if(connectdata.connect_topic_value == "/iv_points")
                            {
                                galrania_conn_id = i;
                            }
                        }

                    }
                        
                    if (connectdata.connect_type_value == "sensor_msgs/CompressedImage")
                    {
                        Debug.Log("这个topic:" + connectdata.connect_topic_value);
                        // The image connection takes position i, unless preGalrania_conn_img_id is
                        // at least i, in which case the earlier value is kept.
                        // galrania_conn_img_id is not among the fields reset at the top of the
                        // method.
                        if (!isConvert && (connectdata.connect_topic_value == MonoSingleton<LocalDataConverterUIController>.Instance.selectedTopic_img))
                        {
                            galrania_conn_img_id = i;//这个值每次都会更新,是等于最后一个这个类型的的i
                            if (preGalrania_conn_img_id >= i)
                            {
                                galrania_conn_img_id = preGalrania_conn_img_id;
                            }
                        }
                    }
                    // Records are stored by position i. The ids chosen above are positions too,
                    // and they are compared later with the conn values found in chunk index
                    // records.
                    connectionArray[i].connectHeader = connect_Header;
                    connectionArray[i].connectData = connectdata;
                }
                //chunk_info
                chunk_info_Array = new Draverix.chunk_info[ReadableLength(fs, bag_header.chunk_count_value)];
                for (i = 0; i < bag_header.chunk_count_value; i++)
                {
                    fs.Read(lenArray, 0, 4);
                    chunk_info_Array[i].header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);
                    // The six chunk-info fields are picked by their first three bytes, and each
                    // name's length sets where its value starts. For example "start_time=" is 11
                    // bytes and "chunk_pos=" is 10, each followed by an 8-byte value.
                    for (int j = 0; j < 6; j++)
                    {
                        fs.Read(lenArray, 0, 4);
                        field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);
                        field_name_valueArray = new byte[ReadableLength(fs, field_len)];
                        fs.Read(field_name_valueArray, 0, (int)field_len);
                        first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                        switch (first3_char)
                        {
                            case "cou":
                                chunk_info_Array[i].header_count_len = field_len;
                                chunk_info_Array[i].header_count_name = Encoding.Default.GetString(field_name_valueArray, 0, 6);
                                chunk_info_Array[i].header_count_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 6);
                                break;
                            case "ver":
                                chunk_info_Array[i].header_ver_len = field_len;
                                chunk_info_Array[i].header_ver_name = Encoding.Default.GetString(field_name_valueArray, 0, 4);
                                chunk_info_Array[i].header_ver_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 4);
                                break;
                            case "sta":
                                chunk_info_Array[i].header_start_time_len = field_len;
                                chunk_info_Array[i].header_start_time_name = Encoding.Default.GetString(field_name_valueArray, 0, 11);
                                chunk_info_Array[i].header_start_time_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(field_name_valueArray, 11);
                                break;
                            case "chu":
                                chunk_info_Array[i].header_chunk_pos_len = field_len;
                                chunk_info_Array[i].header_chunk_pos_name = Encoding.Default.GetString(field_name_valueArray, 0, 10);
                                chunk_info_Array[i].header_chunk_pos_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(field_name_valueArray, 10);
                                break;
                            case "end":
                                chunk_info_Array[i].header_end_time_len = field_len;
                                chunk_info_Array[i].header_end_time_name = Encoding.Default.GetString(field_name_valueArray, 0, 9);
                                chunk_info_Array[i].header_end_time_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(field_name_valueArray, 9);
                                break;
                            case "op=":
                                chunk_info_Array[i].header_op_len = field_len;
                                chunk_info_Array[i].header_op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                chunk_info_Array[i].header_op_value = field_name_valueArray[3];
                                break;
                        }
                    }

                    fs.Read(lenArray, 0, 4);
                    chunk_info_Array[i].data_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);
                    // The data is a list of 8-byte pairs holding a connection id and a message
                    // count. A data_len of 24 therefore gives 3 pairs.
                    chunk_info_dataCount = ReadableLength(fs, chunk_info_Array[i].data_len) / 8;
                    chunkInfoDataArray = new Draverix.chunk_info_data[chunk_info_dataCount];
                    //每一个chunk_info_data，是根据data_len的长度分出来的
                    for (int j = 0; j < chunk_info_dataCount; j++)
                    {
                        tempchunkdata = new Draverix.chunk_info_data();
                        fs.Read(lenArray, 0, 4);
                        tempchunkdata.conn = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);
                        fs.Read(lenArray, 0, 4);
                        tempchunkdata.count = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);
                        chunkInfoDataArray[j] = tempchunkdata;
                    }
                    //把所有的chunk_info_data放入chun_info
                    chunk_info_Array[i].chunkInfoDataArray = chunkInfoDataArray;
                }//chunk_info一个循环结束

                // This 128-byte scratch buffer is reused for the index-record fields and is
                // replaced only when a field is longer than it.
                field_name_valueArray = new byte[128];
                for (i = 0; i < chunk_info_Array.Length; i++)
                {
                    // Second pass: each chunk is reached by seeking to the absolute chunk_pos
                    // stored in its chunk-info record.
                    fs.Seek((long)chunk_info_Array[i].header_chunk_pos_value, SeekOrigin.Begin);
                    
                    chunk = new Draverix.Chunk();
                    fs.Read(chunk_header_lenArray, 0, 4);
                    chunk.chunk_header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(chunk_header_lenArray,0);
                    for (int j = 0; j < 3; j++)
                    {
                        fs.Read(field_lenArray, 0, 4);
                        field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                        if (field_len > field_name_valueArray.Length)
                        {
                            field_name_valueArray = new byte[ReadableLength(fs, field_len)];
                        }
                        field_name_valueArray = new byte[ReadableLength(fs, field_len)];
                        fs.Read(field_name_valueArray, 0, (int)field_len);
                        first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                        switch (first3_char)
                        {
                            case "siz":
                                chunk.size_len = field_len;
                                chunk.size_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                chunk.size_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray,5);
                                break;
                            case "op=":
                                chunk.op_len = field_len;
                                chunk.op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                chunk.op_value = field_name_valueArray[3];
                                break;
                            // The compression value has no fixed size, so its length is the field
                            // length minus the 12-byte name.
                            case "com":
                                chunk.compression_len = field_len;
                                chunk.compression_name = Encoding.Default.GetString(field_name_valueArray, 0, 12);
                                chunk.compression_value = Encoding.Default.GetString(field_name_valueArray, 12, (int)chunk.compression_len - 12); //因为不固定，所以还需要加上长度
                                break;
                        }
                    }
                    // This length covers the chunk's message data. fs_pos marks where that data
                    // starts, and the offsets in the index records are relative to it. Seeking
                    // past the data lands on the index records that follow the chunk.
                    fs.Read(message_lenArrayx, 0, 4);
                    messageLen = BitConverter.ToInt32(message_lenArrayx, 0);
                    fs_pos = fs.Position;

                    fs.Seek(fs_pos + messageLen, SeekOrigin.Begin);
                    // A chunk has one index record per connection it contains, and the number of
                    // records comes from the chunk-info count field.
                    indexDataheaderArray = new Draverix.indexDataHeader[ReadableLength(fs, chunk_info_Array[i].header_count_value)];
                    int x;
                    int y;
                    for (x = 0; x < (int)chunk_info_Array[i].header_count_value; x++)
                    {
                        indexDataheader = new Draverix.indexDataHeader();
                        fs.Read(index_data_lenArray, 0, 4);
                        indexDataheader.indexData_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(index_data_lenArray, 0);
                        // Each index record header has four fields: "conn=", "ver=", "count=" and
                        // "op=".
                        for (y = 0; y < 4; y++)
                        {
                            fs.Read(field_lenArray, 0, 4);
                            field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                            if (field_len > field_name_valueArray.Length)
                            {
                                field_name_valueArray = new byte[ReadableLength(fs, field_len)];
                            }
                            fs.Read(field_name_valueArray, 0, (int)field_len);
                            first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                            switch (first3_char)
                            {
                                case "con":
                                    indexDataheader.conn_len = field_len;
                                    indexDataheader.conn_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                    indexDataheader.conn_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                                    break;
                                case "ver":
                                    indexDataheader.ver_len = field_len;
                                    indexDataheader.ver_name = Encoding.Default.GetString(field_name_valueArray, 0, 4);
                                    indexDataheader.ver_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 4);
                                    break;
                                case "cou":
                                    indexDataheader.count_len = field_len;
                                    indexDataheader.count_name = Encoding.Default.GetString(field_name_valueArray, 0, 6);
                                    indexDataheader.count_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 6);
                                    break;
                                case "op=":
                                    indexDataheader.op_len = field_len;
                                    indexDataheader.op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                    indexDataheader.op_value = field_name_valueArray[3];
                                    break;
                            }
                        }
                        //index_data_time;
                        fs.Read(indexDataTimeArray, 0, 4);
                        // This is the byte length of the entries that follow. Each entry is 12
                        // bytes, an 8-byte time and a 4-byte offset, so a length of 36 gives 3
                        // entries.
                        timeOffset_len = Draverix.Utils.Instance.Beltarix_BitConvertToint32(indexDataTimeArray,0);

                        //time_offset
                        indexDataDataArray = new Draverix.indexDataData[ReadableLength(fs, timeOffset_len) / 12];
                        for (int m = 0; m < indexDataDataArray.Length; m++)
                        {
                            fs.Read(time_offset_Array, 0, 12);
                            indexDataDataArray[m].time = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(time_offset_Array, 0);
                            indexDataDataArray[m].offset = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(time_offset_Array, 8);
                        }
                        indexDataheader.indexDataDataArray = indexDataDataArray;
                        indexDataheaderArray[x] = indexDataheader;
                    }

                    // skipChunk ends both loops below and sends control on to the next chunk. It
                    // is set when a frame falls before offset or is dropped for play speed and the
                    // continue paths were not taken: at the last entry of an index record, or for
                    // a message whose frame id name differs.
                    bool skipChunk = false;
                    for (int q = 0; q < indexDataheaderArray.Length && !skipChunk; q++)
                    {
                        for (int k = 0; k < indexDataheaderArray[q].indexDataDataArray.Length; k++)
                        {
                            // Image messages are decoded only when the video panel toggle is on,
                            // the image topic selector has entries, and the index record belongs
                            // to the chosen image connection.
                            if((LocalDataController.Instance.BagVideoPanel.isOn ==true) && MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector_img.itemList.Count>0 && (galrania_conn_img_id == indexDataheaderArray[q].conn_value))
                            {
                                fs.Seek(fs_pos + indexDataheaderArray[q].indexDataDataArray[k].offset, SeekOrigin.Begin);
                                message_header = new Draverix.message_header();
                                fs.Read(message_header_lenArray, 0, 4);
                                // A message record header has three fields: "time=", "conn=" and
                                // "op=".
                                message_header.header_len = BitConverter.ToUInt32(message_header_lenArray, 0);
                                for (y = 0; y < 3; y++)
                                {
                                    fs.Read(field_lenArray, 0, 4);
                                    field_len = BitConverter.ToUInt32(field_lenArray, 0);
                                    field_name_valueArray = new byte[ReadableLength(fs, field_len)];
                                    fs.Read(field_name_valueArray, 0, (int)field_len);
                                    first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                    switch (first3_char)
                                    {
                                        case "tim":
                                            message_header.header_time_len = field_len;
                                            message_header.header_time_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                            // The time field holds 4-byte seconds at offset 5 and
                                            // 4-byte nanoseconds at offset 9, combined into
                                            // nanoseconds. For example sec 2 and nsec 500 give
                                            // 2000000500. The UL literal makes the product ulong,
                                            // so it cannot wrap at 32 bits.
                                            secondsAsNs = BitConverter.ToUInt32(field_name_valueArray, 5) * 1000000000UL;

                                            nanoseconds = (ulong)BitConverter.ToInt32(field_name_valueArray, 9);//sec prefix 4
                                            message_header.header_time_value = secondsAsNs + nanoseconds;//sec and nsec

                                            break;
                                        case "con":
                                            message_header.header_conn_len = field_len;
                                            message_header.header_conn_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                            message_header.header_conn_value = BitConverter.ToUInt32(field_name_valueArray, 5);
                                            break;
                                        case "op=":
                                            message_header.header_op_len = field_len;
                                            message_header.header_op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                            message_header.header_op_value = field_name_valueArray[3];
                                            break;
                                    }
                                }
                                // The message data length is read to move past it, but it is not
                                // used to bound the parsing that follows, which reads field by
                                // field.
                                fs.Read(stdMsg_header_LenArray, 0, 4);
                                stdMsg_header_len = BitConverter.ToUInt32(stdMsg_header_LenArray, 0);


                                //开始读stdmsg的header
                                stdmsg_header = new Draverix.stdMsgs_Header();
                                // The std_msgs Header is a 4-byte seq, an 8-byte stamp and a
                                // 4-byte frame id length. On this image path the stamp is kept as
                                // the raw 64-bit value.
                                fs.Read(stdmsg_Array, 0, 16);
                                stdmsg_header.seq = BitConverter.ToUInt32(stdmsg_Array, 0);
                                stdmsg_header.time = BitConverter.ToUInt64(stdmsg_Array, 4);
                                stdmsg_header.frame_id_len = BitConverter.ToUInt32(stdmsg_Array, 12);
                                stdmsg_frameidArray = new byte[ReadableLength(fs, stdmsg_header.frame_id_len)];
                                fs.Read(stdmsg_frameidArray, 0, (int)stdmsg_header.frame_id_len);
                                stdmsg_header.frame_id_name = Encoding.Default.GetString(stdmsg_frameidArray, 0, (int)stdmsg_header.frame_id_len);
                                // Only the first image frame id seen is kept.
                                if (frame_IDName_pic == "")
                                {
                                    frame_IDName_pic = stdmsg_header.frame_id_name;
                                }
                                //开始读jpg格式
                                fs.Read(img_format_lenArr, 0, 4);
                                img_format_len = BitConverter.ToInt32(img_format_lenArr,0);
                                // img_formatArr is reused across messages and only grows.
                                if (img_formatArr.Length < img_format_len)//如果写的数组小于要读的数组
                                {
                                    img_formatArr = new byte[ReadableLength(fs, img_format_len)];
                                }
                                fs.Read(img_formatArr, 0, img_format_len);
                                pic_format = System.Text.Encoding.UTF8.GetString(img_formatArr);

                                //开始读数据大小int32
                                fs.Read(imgByteLenArr, 0, 4);
                                imgByteLen = BitConverter.ToInt32(imgByteLenArr, 0);
                                //开始读数据
                                imgByteArr = new byte[ReadableLength(fs, imgByteLen)];
                                fs.Read(imgByteArr, 0, imgByteLen);
                                // The texture and the display coroutine are created only once, on
                                // the first image, and later images just go into the queue. The
                                // texture takes the first image's size from the image itself
                                // (bytes at fixed offsets of the payload hold it only in some
                                // JPEG layouts, and other values made huge textures).
                                if (width == 0)
                                {
                                    texture = new Texture2D(2, 2);
                                    ImageConversion.LoadImage(texture, imgByteArr);
                                    width = texture.width;
                                    height = texture.height;
                                    StartCoroutine(PlayBagImageMsg(texture));
                                }
                                // Images are queued in file order. While point frames before
                                // offset are being skipped, the queue is cleared, so only images
                                // met after playback reaches offset remain.
                                picByteArrQueue.Enqueue(imgByteArr);
                            }

                            // Point-cloud path. message_header is not recreated here, and every
                            // field it sets is overwritten by the three fields read below.
                            if ((galrania_conn_id == indexDataheaderArray[q].conn_value))
                            {
                                fs.Seek(fs_pos + indexDataheaderArray[q].indexDataDataArray[k].offset, SeekOrigin.Begin);
                                fs.Read(message_header_lenArray, 0, 4);
                                message_header.header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(message_header_lenArray, 0);
                                for (y = 0; y < 3; y++)
                                {
                                    fs.Read(field_lenArray, 0, 4);
                                    field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                                    field_name_valueArray = new byte[ReadableLength(fs, field_len)];
                                    fs.Read(field_name_valueArray, 0, (int)field_len);
                                    first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                    switch (first3_char)
                                    {
                                        case "tim":
                                            message_header.header_time_len = field_len;
                                            message_header.header_time_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                            // Same seconds and nanoseconds combination as the
                                            // image path, so header_time_value is in nanoseconds.
                                            ulong time1 = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5) * 1000000000UL;
                                            ulong time2 = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 9);
                                            message_header.header_time_value = time1 + time2;
                                            break;
                                        case "con":
                                            message_header.header_conn_len = field_len;
                                            message_header.header_conn_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                            message_header.header_conn_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                                            break;
                                        case "op=":
                                            message_header.header_op_len = field_len;
                                            message_header.header_op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                            message_header.header_op_value = field_name_valueArray[3];
                                            break;
                                    }
                                }
                                fs.Read(stdMsg_header_LenArray, 0, 4);
                                stdMsg_header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(stdMsg_header_LenArray, 0);


                                //开始读stdmsg的header
                                stdmsg_header = new Draverix.stdMsgs_Header();
                                fs.Read(stdmsg_Array, 0, 16);
                                stdmsg_header.seq = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(stdmsg_Array, 0);
                                // Here the stamp is split into seconds at byte 4 and nanoseconds
                                // at byte 8 and combined into nanoseconds, e.g. 3 s and 250 ns
                                // give 3000000250.
                                stdmsg_header.time = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(stdmsg_Array, 4) * 1000000000UL + Draverix.Utils.Instance.Beltarix_BitConvertToUint32(stdmsg_Array, 8);
                                stdmsg_header.frame_id_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(stdmsg_Array, 12);
                                stdmsg_frameidArray = new byte[ReadableLength(fs, stdmsg_header.frame_id_len)];
                                fs.Read(stdmsg_frameidArray, 0, (int)stdmsg_header.frame_id_len);
                                stdmsg_header.frame_id_name = Encoding.Default.GetString(stdmsg_frameidArray, 0, (int)stdmsg_header.frame_id_len);
                                // frame_IDName is fixed to the frame id of the first cloud, and
                                // only messages with that name move frame_id forward. A message
                                // with another name is still decoded and yielded under the current
                                // frame_id, unless the checks below skip it.
                                if (frame_IDName == "")
                                {
                                    frame_IDName = stdmsg_header.frame_id_name;
                                }
                                if (stdmsg_header.frame_id_name == frame_IDName)
                                {
                                    frame_id = frame_id + 1;
                                    // With offset 10, frames 1 to 9 are skipped here and frame 10
                                    // is the first one decoded.
                                    if (frame_id < offset)
                                    {
                                        // continue is used only while more entries remain in this
                                        // index record. On the last entry control falls through to
                                        // the check below, which ends the whole chunk.
                                        if (k < indexDataheaderArray[q].indexDataDataArray.Length - 1)
                                        {
                                            picByteArrQueue.Clear();
                                            continue;
                                        }

                                    }
                                    //控制播放速度
                                    if(LocalDataController.Instance.PlaySpeed >= 2)
                                    {
                                        if(frame_id % LocalDataController.Instance.PlaySpeed != 0)
                                        {
                                            if (k < indexDataheaderArray[q].indexDataDataArray.Length - 1)
                                            {
                                                continue;
                                            }
                                        }
                                        
                                    }
                                }

                                if (frame_id < offset)
                                {
                                    picByteArrQueue.Clear();
                                    skipChunk = true;
                                    break;
                                }
                                //控制播放速度

                                if (LocalDataController.Instance.PlaySpeed >= 2)
                                {
                                    if (frame_id % LocalDataController.Instance.PlaySpeed != 0)
                                    {
                                        skipChunk = true;
                                        break;
                                    }
                                }
                                // pointCount counts only the points of the frame being built.
                                pointCount = 0;

                                //读indexData_data
                                stdMsgs = new Draverix.StdMsgs();
                                // The PointCloud2 body starts with height, width and the field
                                // count. Each field then gives a length-prefixed name, a 4-byte
                                // byte offset within a point, a 1-byte datatype and a 4-byte
                                // count.
                                fs.Read(pointCloudSizeArray, 0, 12);
                                stdMsgs.height = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(pointCloudSizeArray, 0);
                                stdMsgs.width = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(pointCloudSizeArray, 4);
                                stdMsgs.pointfield_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(pointCloudSizeArray, 8);
                                stdMsgsPointFields = new Draverix.stdMsgsPointField[ReadableLength(fs, stdMsgs.pointfield_len)];
                               
                                for (x = 0; x < (int)stdMsgs.pointfield_len; x++)
                                {
                                    fs.Read(name_len_array, 0, 4);
                                    stdMsgsPointFields[x].name_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(name_len_array, 0);
                                    name_array = new byte[ReadableLength(fs, stdMsgsPointFields[x].name_len)];
                                    fs.Read(name_array, 0, name_array.Length);
                                    stdMsgsPointFields[x].name = Encoding.Default.GetString(name_array, 0, name_array.Length);
                                    fs.Read(offset_len_array, 0, 4);
                                    stdMsgsPointFields[x].offset = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(offset_len_array, 0);
                                    fs.Read(datatype_len_array, 0, 1);
                                    stdMsgsPointFields[x].data_type = datatype_len_array[0];
                                    fs.Read(datatype_len_count, 0, 4);
                                    stdMsgsPointFields[x].count = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(datatype_len_count, 0);
                                }
                                //读is_bigendian
                                fs.Read(is_bigendian_array, 0, 1);
                                stdMsgs.is_bigendian = is_bigendian_array[0] == 1;
                                //读point_step
                                fs.Read(point_step_array, 0, 4);
                                stdMsgs.point_step = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(point_step_array, 0);
                                //读row_step
                                fs.Read(row_step_array, 0, 4);
                                stdMsgs.row_step = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(row_step_array, 0);
                                fs.Read(data_dense_array, 0, 4);
                                data1 = data_dense_array[0];
                                data2 = data_dense_array[1];
                                data3 = data_dense_array[2];
                                stdMsgs.is_dense = data_dense_array[3] == 1;
                                //read_xyzip
                                field_xyz = new byte[ReadableLength(fs, (long)stdMsgs.height * stdMsgs.row_step)];
                                fs.Read(field_xyz, 0, field_xyz.Length);
                                indexNumber = 0;
                                stdMsgPoint = new Draverix.stdMsgPoint();
                                has_is_2nd_return = false;
                                // The default point timestamp is the message time in seconds, e.g.
                                // 2000000500 ns gives 2.0000005. stdMsgPoint is created once per
                                // message, so a field missing from this cloud stays at zero, and a
                                // value rejected for one point leaves the previous point's value
                                // in place.
                                stdMsgPoint.timestamp = (double)message_header.header_time_value / 1000000000;//结构体要自己清空

                                // arrayLength records the largest point count seen so far, e.g.
                                // 16000 / 16 = 1000.
                                if (arrayLength < (int)(field_xyz.Length / stdMsgs.point_step))
                                {
                                    arrayLength = (int)(field_xyz.Length / stdMsgs.point_step);
                                }

                                // indexNumber moves one point_step at a time across every row, and
                                // each field is read at indexNumber plus that field's offset
                                // within the point.
                                while (indexNumber < field_xyz.Length)
                                {
                                    for (int j = 0; j < stdMsgsPointFields.Length; j++)
                                    {
                                        switch (stdMsgsPointFields[j].name)
                                        {
                                            case "x":
                                                stdMsgPoint.x = BitConverter.ToSingle(field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);

                                                // When x is NaN the point's coordinates are zeroed,
                                                // j moves past the next two field entries, and the
                                                // point is still written to the buffer below.
                                                if (float.IsNaN(stdMsgPoint.x))
                                                {
                                                    j = j + 2;
                                                    stdMsgPoint.x = 0;
                                                    stdMsgPoint.y = 0;
                                                    stdMsgPoint.z = 0;
                                                    continue;
                                                }

                                                break;
                                            case "y":

                                                stdMsgPoint.y = BitConverter.ToSingle(field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);//
                                                break;
                                            case "z":
                                                stdMsgPoint.z = BitConverter.ToSingle(field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);//
                                                break;
                                            case "timestamp":
                                                double time = BitConverter.ToDouble(field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                // !(time > 0) is true for zero, negative and NaN
                                                // values. Outside conversion such a value is ignored
                                                // and the earlier timestamp stays in place.
                                                if (!(time > 0) && !isConvert)
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    stdMsgPoint.timestamp = BitConverter.ToDouble(field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                }
                                                break;
                                            case "intensity":
                                                // Intensity is read through GetAttributeValue
                                                // according to the field's datatype, then cast to
                                                // ushort, which drops any fraction.
                                                stdMsgPoint.intensity = (ushort)GetAttributeValue<float>(stdMsgsPointFields[j].data_type, field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                break;
                                            case "flags":
                                                stdMsgPoint.flags = field_xyz[indexNumber + (int)stdMsgsPointFields[j].offset];
                                                break;
                                            case "is_2nd_return":
                                                stdMsgPoint.is_2nd_return = field_xyz[indexNumber + (int)stdMsgsPointFields[j].offset];
                                                if (!has_is_2nd_return)
                                                {
                                                    has_is_2nd_return = true;
                                                }
                                                break;
                                            case "scan_id":
                                                stdMsgPoint.scan_id = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                break;
                                            case "scan_idx":
                                                stdMsgPoint.scan_idx = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                break;
                                            case "elongation":
                                                stdMsgPoint.elongation = Draverix.Utils.Instance.Beltarix_BitConvertToUint16(field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                break;
                                            case "facet":
                                                stdMsgPoint.facet = GetAttributeValue<byte>(stdMsgsPointFields[j].data_type, field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                break;
                                            case "channel":
                                                stdMsgPoint.channel = GetAttributeValue<byte>(stdMsgsPointFields[j].data_type, field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                break;
                                            case "frame_id":
                                                stdMsgPoint.frame_id = GetAttributeValue<uint>(stdMsgsPointFields[j].data_type, field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                break;
                                            case "roi":
                                                stdMsgPoint.roi = GetAttributeValue<byte>(stdMsgsPointFields[j].data_type, field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                break;
                                            case "reflectance":
                                                stdMsgPoint.reflectance = (ushort)GetAttributeValue<float>(stdMsgsPointFields[j].data_type, field_xyz, indexNumber + (int)stdMsgsPointFields[j].offset);
                                                break;
                                        }
                                    }
                                    indexNumber = indexNumber + (int)stdMsgs.point_step;

                                    // Non-zero flags pack channel, roi and facet into bits. For
                                    // example flags 29 gives channel 29&3=1, roi 1 because bit 4
                                    // is set, and facet (29>>3)&7=3. When flags is zero, the
                                    // separate fields are used instead.
                                    if (stdMsgPoint.flags != 0)
                                    {
                                        bagPoint.channel = (byte)(stdMsgPoint.flags & 0x03);
                                        bagPoint.roi = (stdMsgPoint.flags & 0x04) == 4 ? (byte)1 : (byte)0;
                                        bagPoint.facet = (byte)((stdMsgPoint.flags >> 3) & 0x07);
                                    }
                                    else
                                    {
                                        bagPoint.channel = stdMsgPoint.channel;
                                        bagPoint.roi = stdMsgPoint.roi;
                                        bagPoint.facet = stdMsgPoint.facet;
                                    }
                                    bagPoint.x = stdMsgPoint.x;
                                    bagPoint.y = stdMsgPoint.y;
                                    bagPoint.z = stdMsgPoint.z;
                                    bagPoint.intensity = stdMsgPoint.intensity;
                                    bagPoint.refl = stdMsgPoint.reflectance;
                                    // has_is_2nd_return is reset for each message. When the cloud
                                    // has no such field, both return markers are set to 0.
                                    if (!has_is_2nd_return)
                                    {
                                        bagPoint.is_2nd_return = bagPoint.multi_return = 0;
                                    }
                                    else
                                    {
                                        bagPoint.is_2nd_return = bagPoint.multi_return = stdMsgPoint.is_2nd_return;
                                    }
                                    // Confidence and elongation are always written as 0 here, even
                                    // when an elongation field was read.
                                    bagPoint.confid_level = 0;
                                    bagPoint.flag = stdMsgPoint.flags;
                                    bagPoint.elongation = 0;
                                    bagPoint.ts_us_start = stdMsgPoint.timestamp;
                                    bagPoint.scan_id = stdMsgPoint.scan_id;
                                    bagPoint.scan_idx = stdMsgPoint.scan_idx;
                                    bagPoint.frame_id = frame_id;
                                    // Each point is written at item_number in the shared buffer.
                                    // The frame's ts_us_start and frame_id end up holding the
                                    // values of the last point written.
                                    pcd_cpoints_pcap_innopc_bag[(int)innocframepcd.item_number] = bagPoint;
                                    pointCount++;
                                    innocframepcd.ts_us_start = bagPoint.ts_us_start;
                                    innocframepcd.frame_id = frame_id;
                                    innocframepcd.item_number++;
                                }

                                // Every yielded frame refers to the same shared array. The caller
                                // has to finish with a frame's points before asking for the next
                                // one, because the next frame overwrites them.
                                innocframepcd.pcd_cpoints = pcd_cpoints_pcap_innopc_bag;
                                yield return innocframepcd;
                                // Progress is updated only after the caller resumes enumeration.
                                // For example frame_id 50 with MaxFrameCount 200 gives 25;
                                // conversion divides by MaxFrameCount_bagtopic instead.
                                if (!isConvert)
                                {
                                    bagReadPercent = ((float)frame_id * 1 / MaxFrameCount)*100;
                                }
                                else
                                {
                                    bagReadPercent = ((float)frame_id * 1 / MaxFrameCount_bagtopic) * 100;
                                }
                                // Resetting the count makes the next frame write from index 0 of
                                // the shared buffer.
                                innocframepcd.item_number = 0;
                                Array.Clear(beltarix_cpoints, 0, beltarix_cpoints.Length);
                            }
                        }
                    }
                }
            }
            // The total is logged only when enumeration runs to the end, and not when the caller
            // stops early or an exception escapes.
            Debug.Log(string.Format("共有{0}帧------------------------------------------------------", frame_id));
        }

        /// <summary>
        /// Checks a length or count read from the file against the bytes left after the current
        /// position. It throws InvalidDataException when the value is negative or too large, and
        /// otherwise returns it as int. For example, at position 960 of a 1000-byte file, 100
        /// throws and 40 returns 40. Counts are checked the same way, so n entries pass only if at
        /// least n bytes remain.
        /// </summary>
        private static int ReadableLength(Stream fs, long length)
        {
            if (length < 0 || length > fs.Length - fs.Position)
            {
                throw new InvalidDataException("Length field exceeds the remaining data in the bag file.");
            }
            return (int)length;
        }
    }
}
