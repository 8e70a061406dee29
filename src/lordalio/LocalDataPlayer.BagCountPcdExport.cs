/*
 * Reads a ROS-style bag file to count point-cloud messages, writes the current point-cloud frame
 * to an ASCII PCD file, and plays queued compressed image bytes onto a texture. GetFrameCount_BAG
 * first reads the bag header to find the index position. It then walks the connection records
 * there to choose a target connection and fill the topic pickers, reads the chunk-info records,
 * and for each chunk seeks to its index records and then to every message of the target
 * connection. EnsureBagLength checks each length or count read from the file before it sizes an
 * array or a read. The counting method writes many class-level buffers and records, such as
 * chunk_info_Array and message_header, and leaves them holding the last values read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using lordalio;
using UnityEngine;
using UnityEngine.UI;

namespace lordalio
{
public partial class LocalDataPlayer : MonoBehaviour
{
    /// <summary>
    /// Parses a bag file and returns the number of point-cloud frames on the selected connection.
    /// As a side effect, when isConvert is false it fills the point-cloud and image topic pickers
    /// and chooses the selected point-cloud and image topics. Any record whose stated length runs
    /// past the end of the file throws InvalidDataException.
    /// </summary>
    public int GetFrameCount_BAG(string openfile, bool isConvert)
    {
        // Starts as a one-element placeholder that is replaced when the header's conn_count field
        // is read; a header without that field leaves the length at 1.
        Draverix.Connection[] connArray = new Draverix.Connection[1];
        // Position, in connection-list order, of the point-cloud connection whose messages are
        // counted. It is later compared with each index record's conn value, so messages match
        // only when connection ids equal their list position. It stays 0 if no point-cloud
        // connection is chosen.
        int targetConn = 0;
        // The fixed convert-mode target, once found; -1 until then.
        int fixedConn = -1;
        // Counts only messages of the target connection whose frame id equals that of the first
        // such message met.
        uint msgCount = 0;
        string firstPointCloudframeid = "";
        using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
        {
            // Skips the 13-byte version line at the start of the file; its contents are not
            // checked.
            byte[] version = new byte[13];
            fs.Read(version, 0, version.Length);

            Draverix.bag_header bag_header = new Draverix.bag_header();
            
            //file header offset (4b): fixed size 4096
            fs.Read(headerLenArray, 0, 4);
            // bag_header_len is kept but does not bound the field loop below, which always reads
            // exactly four fields.
            bag_header.bag_header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(headerLenArray, 0);

            //file header offset 4 bytes
            for (int i = 0; i < 4; i++)
            {
                // Each header field is a 4-byte length followed by name=value bytes, and the
                // switch picks the field by that length alone.
                byte[] field_lenArray2 = new byte[4];
                fs.Read(field_lenArray2, 0, 4);
                uint field_len2 = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray2, 0);

                EnsureBagLength(fs, field_len2);
                byte[] field_name_value_bytes = new byte[field_len2];//data (field_len2]b)
                fs.Read(field_name_value_bytes, 0, (int)field_len2);
                switch (field_len2)
                {
                    // "op=" plus its 1-byte value gives 4; the op value is not stored.
                    case 4://Header total length of four fields
                        break;
                    case 17:
                        break;
                    // "chunk_count=" is 12 bytes, and with its 4-byte value the field length is
                    // 16.
                    case 16:
                        bag_header.chunk_count_len = field_len2;//four fields: chunck_count,conn_count, bag_file_version; and index_pos。 if field_len1==4: data_len:four field length; if field_len1==15 or 16, three firlds: field_name_len,value/name,lengh/pos value.
                        bag_header.chunk_count_name = Encoding.Default.GetString(field_name_value_bytes, 0, 12);
                        bag_header.chunk_count_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_value_bytes, 12);
                        break;
                    // "conn_count=" is 11 bytes, and with its 4-byte value the field length is 15;
                    // the value sizes connArray.
                    case 15:
                        bag_header.conn_count_len = field_len2;
                        bag_header.conn_count_name = Encoding.Default.GetString(field_name_value_bytes, 0, 11);//"conn_count"
                        bag_header.conn_count_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_value_bytes, 11);
                        // The connection count is checked against the remaining bytes before it
                        // sizes the array; this works as a cap because every connection record
                        // takes more than one byte.
                        EnsureBagLength(fs, bag_header.conn_count_value);
                        connArray = new Draverix.Connection[bag_header.conn_count_value];
                        break;
                    // "index_pos=" is 10 bytes, and with its 8-byte file offset the field length
                    // is 18. The stream seeks to this offset to reach the connection and
                    // chunk-info records.
                    case 18:
                        bag_header.index_pos_len = field_len2;
                        bag_header.index_pos_name = Encoding.Default.GetString(field_name_value_bytes, 0, 10);
                        bag_header.index_pos_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(field_name_value_bytes, 10);
                        break;
                    default:
                        break;
                }
            }

            //offset to end of file header record
            //读取信息块元数据
            fs.Seek((long)bag_header.index_pos_value, SeekOrigin.Begin);
            // Topics found while the pickers are empty; they are turned into picker items after
            // the loop.
            List<string> topiclist =new List<string>();
            List<string> imgtopiclist = new List<string>();
            // Each connection record holds a header of three fields (conn, topic, op) and then a
            // data block whose fields are read until its stated length is used up.
            for (int j = 0; j < bag_header.conn_count_value; j++)
            {
                Draverix.Connect_header connectheader = new Draverix.Connect_header();
                byte[] lenArray = new byte[4];
                fs.Read(lenArray, 0, 4);
                connectheader.connect_header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);//data_len：after index_pos the data_len 连接请求的数据总长度
                for (int i = 0; i < 3; i++)
                {
                    fs.Read(field_lenArray, 0, 4);
                    field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);

                    EnsureBagLength(fs, field_len);
                    field_name_valueArray = new byte[field_len];
                    fs.Read(field_name_valueArray, 0, (int)field_len);

                    // The first three bytes pick the field, so a field shorter than 3 bytes makes
                    // GetString throw.
                    first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                    switch (first3_char)
                    {
                        case "con":
                            connectheader.conn_len = field_len;
                            connectheader.conn_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                            // "conn=" is 5 bytes, so the 4-byte id starts at offset 5.
                            connectheader.conn_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                            break;
                        case "top":
                            connectheader.topic_len = field_len;
                            connectheader.topic_name = Encoding.Default.GetString(field_name_valueArray, 0, 6);
                            // The topic is everything after the 6-byte "topic=" prefix; for
                            // example, a 16-byte field yields 10 characters.
                            connectheader.topic_value = Encoding.Default.GetString(field_name_valueArray, 6, (int)field_len - 6);
                            break;
                        case "op=":
                            connectheader.op_len = field_len;
                            connectheader.op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                            // "op=" is 3 bytes, and the op code is the single byte after it.
                            connectheader.op_value = field_name_valueArray[3];
                            break;
                        default:
                            break;
                    }
                }

                connectdata = new Draverix.Connect_data();
                conn_data_lenArray = new byte[4];
                fs.Read(conn_data_lenArray, 0, 4);
                connectdata.connect_data_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(conn_data_lenArray, 0);//data_len：after index_pos the data_len
                 uint connect_data_used = 0;
                // connect_data_used counts the bytes consumed, 4 for each length plus the field
                // itself, until connect_data_len is used up. If a field runs past that length, the
                // loop still ends because the next comparison fails.
                while (connect_data_used < connectdata.connect_data_len)
                {
                    byte[] field_lenArray2 = new byte[4];
                    fs.Read(field_lenArray2, 0, 4);
                    uint field_len2 = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray2, 0);

                    EnsureBagLength(fs, field_len2);
                    byte[] field_name_value_bytes = new byte[field_len2];
                    fs.Read(field_name_value_bytes, 0, (int)field_len2);
                    // Five bytes tell the data fields apart, so a field shorter than 5 bytes makes
                    // GetString throw.
                    string first5_char = Encoding.Default.GetString(field_name_value_bytes, 0, 5);
                    connect_data_used += field_len2 + 4;

                    switch (first5_char)
                    {
                        case "calle":
                            connectdata.connect_callerid_len = field_len2;
                            connectdata.connect_callerid_name = Encoding.Default.GetString(field_name_value_bytes, 0, 9);
                            // "callerid=" and "latching=" are both 9 bytes, and the value is the
                            // rest of the field.
                            connectdata.connect_callerid_value = Encoding.Default.GetString(field_name_value_bytes, 9, (int)field_len2 - 9);
                            break;
                        case "latch":
                            connectdata.connect_latching_len = field_len2;
                            connectdata.connect_latching_name = Encoding.Default.GetString(field_name_value_bytes, 0, 9);
                            connectdata.connect_latching_value = Encoding.Default.GetString(field_name_value_bytes, 9, (int)field_len2 - 9);//1 or 0
                            break;
                        case "md5su":
                            connectdata.connect_md5sum_len = field_len2;
                            connectdata.connect_md5sum_name = Encoding.Default.GetString(field_name_value_bytes, 0, 7);
                            connectdata.connect_md5sum_value = Encoding.Default.GetString(field_name_value_bytes, 7, (int)field_len2 - 7);
                            break;
                        case "topic":
                            connectdata.connect_topic_len = field_len2;
                            connectdata.connect_topic_name = Encoding.Default.GetString(field_name_value_bytes, 0, 6);
                            connectdata.connect_topic_value = Encoding.Default.GetString(field_name_value_bytes, 6, (int)field_len2 - 6);
                            break;
                        case "type=":
                            connectdata.connect_type_len = field_len2;
                            connectdata.connect_type_name = Encoding.Default.GetString(field_name_value_bytes, 0, 5);
                            connectdata.connect_type_value = Encoding.Default.GetString(field_name_value_bytes, 5, (int)field_len2 - 5);
                            break;
                        case "messa":
                            connectdata.connect_message_definition_len = field_len2;
                            connectdata.connect_message_definition_name = Encoding.Default.GetString(field_name_value_bytes, 0, 19);
                            // Unlike the other cases, this keeps the whole field, name included,
                            // as the value.
                            connectdata.connect_message_definition_value = Encoding.Default.GetString(field_name_value_bytes);
                            break;
                        default:
                            break;
                    }
                }
                // Only point-cloud connections can become the counted target or appear in the
                // point-cloud topic picker.
                if (connectdata.connect_type_value== "sensor_msgs/PointCloud2")
                {
                    // In convert mode the /iv_points topic is fixed as the target. The continue
                    // then skips the picker logic, the image check and the storing of this record
                    // into connArray.
                    if (isConvert &&connectdata.connect_topic_value == "/iv_points")
                    {
                        targetConn = fixedConn = j;
                        continue;
                    }
                    
                    // When no topic is selected yet, the first point-cloud connection becomes the
                    // target and the selected topic, and the picker is cleared so its list is
                    // rebuilt from this file.
                    if (MonoSingleton<LocalDataConverterUIController>.Instance.selectedTopic == "")
                    {
                        MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector.itemList.Clear();
                        targetConn = j;
                        MonoSingleton<LocalDataConverterUIController>.Instance.selectedTopic = connectdata.connect_topic_value;
                    }
                        
                    // An empty picker means its list is being built, so each point-cloud topic is
                    // collected. Otherwise the connection whose topic matches the picker's current
                    // item becomes the target.
                    if (MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector.itemList.Count == 0)
                    {
                        topiclist.Add(connectdata.connect_topic_value);
                       
                    }
                    else 
                    {
                        var index= MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector.index;
                        if (MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector.itemList.Count > 0
                            && MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector.itemList[index].itemTitle == connectdata.connect_topic_value)
                        {
                            targetConn = j;
                            MonoSingleton<LocalDataConverterUIController>.Instance.selectedTopic = connectdata.connect_topic_value;
                        }    
                    }
                       
                }


                // Compressed-image connections are gathered only when not converting, and they
                // never change targetConn.
                if (connectdata.connect_type_value == "sensor_msgs/CompressedImage" && !isConvert)
                {

                    if (MonoSingleton<LocalDataConverterUIController>.Instance.selectedTopic_img == "")
                    {
                        MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector_img.itemList.Clear();  
                        MonoSingleton<LocalDataConverterUIController>.Instance.selectedTopic_img = connectdata.connect_topic_value;
                    }

                    if (MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector_img.itemList.Count == 0)
                    {
                        imgtopiclist.Add(connectdata.connect_topic_value);

                    }
                    else
                    {
                        var index = MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector_img.index;
                        if (MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector_img.itemList.Count > 0
                            && MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector_img.itemList[index].itemTitle == connectdata.connect_topic_value)
                        {
                            MonoSingleton<LocalDataConverterUIController>.Instance.selectedTopic_img = connectdata.connect_topic_value;
                        }
                    }


                }


                // Connection records are stored by loop index, in file order.
                connArray[j].connectHeader = connectheader;
                connArray[j].connectData = connectdata;
            }
            // A later point-cloud topic does not replace the fixed convert-mode target.
            if (fixedConn >= 0)
            {
                targetConn = fixedConn;
            }
            //init bag list of toggle selector
            if (!isConvert&&MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector.itemList.Count == 0)
            {
                // Picker items are created only when the picker was empty, so a picker that
                // already had items keeps its list.
                for (int i = 0; i < topiclist.Count; i++)
                {
                    MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector.CreateNewItem(topiclist[i]);
                }
            }
            if (!isConvert && MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector_img.itemList.Count == 0)
            {
                for (int i = 0; i < imgtopiclist.Count; i++)
                {
                    MonoSingleton<LocalDataConverterUIController>.Instance.bagTopicSelector_img.CreateNewItem(imgtopiclist[i]);
                }
            }
            //-----chunk_info_Array
            EnsureBagLength(fs, bag_header.chunk_count_value);
            // The chunk-info records are read straight after the connection records, one per chunk
            // from the header's count.
            chunk_info_Array = new Draverix.chunk_info[(int)bag_header.chunk_count_value];//chunk count 
            for (int i = 0; i < bag_header.chunk_count_value; i++)
            {
                fs.Read(lenArray, 0, 4);
                chunk_info_Array[i].header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);//header_len :after this field the lengh of header
                // Six fields are read for each chunk-info header. Only chunk_pos and count are
                // kept, and the other names fall through unused.
                for (int j = 0; j < 6; j++)
                {
                    fs.Read(lenArray, 0, 4);
                    field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);

                    EnsureBagLength(fs, field_len);
                    field_name_valueArray = new byte[field_len];
                    fs.Read(field_name_valueArray, 0, (int)field_len);
                    first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                    switch (first3_char)
                    {
                        case "chu":
                            chunk_info_Array[i].header_chunk_pos_len = field_len;
                            chunk_info_Array[i].header_chunk_pos_name = Encoding.Default.GetString(field_name_valueArray, 0, 10);
                            // "chunk_pos=" is 10 bytes, followed by the 8-byte file offset of the
                            // chunk record.
                            chunk_info_Array[i].header_chunk_pos_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint64(field_name_valueArray, 10);
                            break;
                        case "cou":
                            chunk_info_Array[i].header_count_len = field_len;
                            chunk_info_Array[i].header_count_name = Encoding.Default.GetString(field_name_valueArray, 0, 6);
                            // "count=" is 6 bytes. The value later sets how many index records are
                            // read after this chunk's data.
                            chunk_info_Array[i].header_count_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 6);
                            break;

                        case "op=":
                            break;
                        case "end":
                            break;
                        default:
                            break;
                    }
                }

                fs.Read(lenArray, 0, 4);
                chunk_info_Array[i].data_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);
                //begin of chunkInfoData
                EnsureBagLength(fs, chunk_info_Array[i].data_len);
                // Each entry is two 4-byte values (conn and count), so a data_len of 24 gives 3
                // entries.
                int data_num= (int)chunk_info_Array[i].data_len / 8;
                Draverix.chunk_info_data[] chunkInfoDataArray = new Draverix.chunk_info_data[data_num];
                for (int j = 0; j < data_num; j++)
                {
                    Draverix.chunk_info_data chunkInfoData = new Draverix.chunk_info_data();
                    fs.Read(lenArray, 0, 4);
                    chunkInfoData.conn = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);
                    fs.Read(lenArray, 0, 4);
                    chunkInfoData.count = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);
                    chunkInfoDataArray[j] = chunkInfoData;
                }
                chunk_info_Array[i].chunkInfoDataArray = chunkInfoDataArray;
            }

            // The second pass seeks to each chunk and skips its data. It then reads the index
            // records that follow and returns to the target connection's messages inside the data.
            for (int i = 0; i < chunk_info_Array.Length; i++)
            {
                fs.Seek((long)chunk_info_Array[i].header_chunk_pos_value, SeekOrigin.Begin);
                Draverix.Chunk chunk = new Draverix.Chunk();
                byte[] lenArray = new byte[4];
                fs.Read(lenArray, 0, 4);
                chunk.chunk_header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(lenArray, 0);

                // Reads the chunk header fields op, compression and size; the compression field is
                // read but not stored.
                for (int j = 0; j < 3; j++)
                {
                    fs.Read(field_lenArray, 0, 4);
                    field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);

                    EnsureBagLength(fs, field_len);
                    field_name_valueArray = new byte[field_len];
                    fs.Read(field_name_valueArray, 0, (int)field_len);
                    first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                    switch (first3_char)
                    {
                        case "op=":
                            chunk.op_len = field_len;
                            chunk.op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                            chunk.op_value = field_name_valueArray[3];
                            break;
                        case "com":
                            break;
                        case "siz":
                            chunk.size_len = field_len;
                            chunk.size_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                            chunk.size_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                            break;

                        default:
                            break;
                    }

                }

                // Length of the chunk's data block, read as a signed int; EnsureBagLength rejects
                // it if it is negative.
                fs.Read(message_lenArrayx, 0, 4);
                int message_lenx = BitConverter.ToInt32(message_lenArrayx, 0);

                // fs_pos marks where the chunk data starts, and each index offset is added to it
                // to find a message.
                fs_pos = fs.Position;
                EnsureBagLength(fs, message_lenx);
                // Skipping the data leaves the stream on the index records that follow it.
                fs.Seek(fs_pos + message_lenx, SeekOrigin.Begin);

                EnsureBagLength(fs, chunk_info_Array[i].header_count_value);
                // The number of index records comes from the chunk-info count and is checked
                // against the remaining bytes first.
                indexDataheaderArray = new Draverix.indexDataHeader[(int)chunk_info_Array[i].header_count_value];
                for (int j = 0; j < chunk_info_Array[i].header_count_value; j++)
                {
                    indexDataheader = new Draverix.indexDataHeader();
                    fs.Read(index_data_lenArray, 0, 4);
                    indexDataheader.indexData_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(index_data_lenArray, 0);

                    // Reads the index record header fields op, ver, conn and count; only conn and
                    // count are stored.
                    for (int k = 0; k < 4; k++)
                    {
                        fs.Read(field_lenArray, 0, 4);
                        field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);

                        EnsureBagLength(fs, field_len);
                        field_name_valueArray = new byte[field_len];
                        fs.Read(field_name_valueArray, 0, (int)field_len);
                        first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);

                        switch (first3_char)
                        {                           
                            case "op=":
                                break;
                            case "con":
                                indexDataheader.conn_len = field_len;
                                indexDataheader.conn_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                indexDataheader.conn_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                                break;
                            case "cou":
                                indexDataheader.count_len = field_len;
                                indexDataheader.count_name = Encoding.Default.GetString(field_name_valueArray, 0, 6);
                                indexDataheader.count_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 6);
                                break;
                            default:
                                break;
                        }
                    }

                    byte[] data = new byte[4];
                    fs.Read(data, 0, 4);
                    int data_len = BitConverter.ToInt32(data,0);
                    EnsureBagLength(fs, data_len);
                    // Each entry is 12 bytes, an 8-byte time followed by a 4-byte offset, so a
                    // data_len of 36 gives 3 entries; only the offset is kept.
                    Draverix.indexDataData[] indexDataDataArray = new Draverix.indexDataData[data_len/12];
                    for (int kk = 0; kk< indexDataDataArray.Length; kk++)
                    {
                        byte[] entryBytes = new byte[12];
                        fs.Read(entryBytes, 0, 12);
                        // The offset sits at byte 8 of the entry and counts from the start of the
                        // chunk data.
                        indexDataDataArray[kk].offset = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(entryBytes, 8);
                    }
                    indexDataheader.indexDataDataArray = indexDataDataArray;
                    indexDataheaderArray[j] = indexDataheader;                   
                }

                // Messages are visited only after every index record of the chunk is parsed,
                // because each visit seeks away from the index area.
                for (int j = 0; j < indexDataheaderArray.Length; j++)
                {
                    for (int k = 0; k < indexDataheaderArray[j].indexDataDataArray.Length; k++)
                    {
                        // Entries of other connections are skipped without moving the stream.
                        if (indexDataheaderArray[j].conn_value == targetConn)
                        {
                            // Seeks to the message record inside the chunk data as it is stored in
                            // the file.
                            fs.Seek(fs_pos + indexDataheaderArray[j].indexDataDataArray[k].offset, SeekOrigin.Begin);
                            fs.Read(message_header_lenArray, 0, 4);
                            message_header.header_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(message_header_lenArray, 0);

                            // Reads the message header fields; only conn is stored, into the
                            // class-level message_header.
                            for (int ii = 0; ii < 3; ii++)
                            {
                                fs.Read(field_lenArray, 0, 4);
                                field_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);

                                EnsureBagLength(fs, field_len);
                                field_name_valueArray = new byte[field_len];
                                fs.Read(field_name_valueArray, 0, (int)field_len);
                                first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                switch (first3_char)
                                {
                                    case "tim":
                                        break;
                                    case "con":
                                        message_header.header_conn_len = field_len;
                                        message_header.header_conn_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                        message_header.header_conn_value = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                                        break;
                                    case "op=":
                                        break;
                                    default:
                                        break;
                                }
                            }

                            byte[] msgLenArray = new byte[4];
                            fs.Read(msgLenArray, 0, 4);
                            uint varMessageLen = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(msgLenArray, 0);//varMessage len ：after message header，the lenth of message

                            Draverix.stdMsgs_Header stdHeader = new Draverix.stdMsgs_Header();
                            // The first 16 bytes of the message body hold seq, stamp seconds,
                            // stamp nanoseconds and frame id length, 4 bytes each.
                            byte[] stdHeaderBytes = new byte[16];
                            fs.Read(stdHeaderBytes, 0, 16);
                            stdHeader.seq = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(stdHeaderBytes, 0);
                            // Combines the stamp into nanoseconds. For example, 2 s and 500 ns
                            // give 2 * 1000000000 + 500 = 2000000500, and the ulong cast keeps the
                            // product from overflowing 32 bits.
                            stdHeader.time = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(stdHeaderBytes, 4) * (ulong)(1000000000) +
                               Draverix.Utils.Instance.Beltarix_BitConvertToUint32(stdHeaderBytes, 8);
                            stdHeader.frame_id_len = Draverix.Utils.Instance.Beltarix_BitConvertToUint32(stdHeaderBytes, 12);
                            // The frame id length is checked before it sizes the buffer.
                            EnsureBagLength(fs, stdHeader.frame_id_len);
                            byte[] frameIdBytes = new byte[stdHeader.frame_id_len];
                            fs.Read(frameIdBytes, 0, (int)stdHeader.frame_id_len);
                            stdHeader.frame_id_name = Encoding.Default.GetString(frameIdBytes, 0, (int)stdHeader.frame_id_len);

                            // The first counted message's frame id becomes the reference, so
                            // target-connection messages with any other frame id are not counted.
                            if (firstPointCloudframeid == "")
                            {
                                firstPointCloudframeid = stdHeader.frame_id_name;
                            }
                            if (stdHeader.frame_id_name == firstPointCloudframeid)
                            {
                                msgCount++;
                            }
                        }
                    }
                }
            }// end
        }
        // Returns 0 when the target connection has no messages.
        return (int)msgCount;
    }

    /// <summary>
    /// Writes the frame held in currentLocalFilesFrame as an ASCII PCD file next to openfile, names
    /// the file from seq, and then shows a notification.
    /// </summary>
    private void OutputSinglePCD(string openfile, int seq)
        {
        // The id in the file name is seq minus one: seq 1 gives 0 and seq 5 gives 4.
        int singleId = seq == 1 ? 0 : seq - 1;

        bool fexist = File.Exists(openfile);
        string ext = Path.GetExtension(openfile);
        int idx = openfile.LastIndexOf(".");
        // Cuts the path at the last dot; for /data/run.bag and seq 3, the output is
        // /data/run_Single_id2.pcd.
        string direcpath = Path.GetFullPath(openfile).Remove(idx);
        string file_name = direcpath + "_Single_id" + singleId.ToString() + ".pcd";
        // Nothing is written unless the source file still exists.
        if (fexist&&ext!=null)
        {
            // The cast throws InvalidCastException if the current frame is of a different type.
            Draverix.beltarix_cframe_pcd frame = (Draverix.beltarix_cframe_pcd)currentLocalFilesFrame;
            int item_num = (int)frame.item_number;
            string frame_id = frame.frame_id.ToString();
            // FileMode.Create overwrites an earlier export of the same frame id.
            using (FileStream fs = new FileStream(file_name, FileMode.Create, FileAccess.Write))
            {

                StreamWriter sw = new StreamWriter(fs);
                sw.WriteLine("# .PCD v.7 - Point Cloud Data file format");
                // Lists seventeen fields, and the SIZE, TYPE and COUNT lines must give one entry
                // per field in the same order.
                sw.WriteLine("FIELDS x y z reflectance intensity channel roi facet is_2nd_return multi_return confid_level flag elongation timestamp scanline scan_idx frame_id");
                sw.WriteLine("SIZE 4 4 4 2 2 1 1 1 1 1 1 1 1 8 2 2 4");
                sw.WriteLine("TYPE F F F U U U U U U U U U U F U U U");
                sw.WriteLine("COUNT 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1 1");
                // WIDTH equals POINTS and HEIGHT is 1, so the cloud is written as a single
                // unorganized row.
                sw.WriteLine("WIDTH {0}", item_num);
                sw.WriteLine("HEIGHT 1");
                sw.WriteLine("VIEWPOINT 0 0 0 1 0 0 0");
                sw.WriteLine("POINTS {0}", item_num);
                sw.WriteLine("DATA ascii");
               
                // Reads item_number points, so pcd_cpoints must hold at least that many.
                for (uint i = 0; i < item_num; i++)
                {
                    double pt_ts = frame.pcd_cpoints[i].ts_us_start;
                    // The column order here must follow the FIELDS header line. The 14th column is
                    // the start timestamp, written in fixed notation with 5 decimals.
                    string point_line = string.Format("{0:F3} {1:F3} {2:F3} {3} {4} {5} {6} {7} {8} {9} {10} {11} {12} {13:F5} {14} {15} {16}",
                        frame.pcd_cpoints[i].x,
                        frame.pcd_cpoints[i].y,
                        frame.pcd_cpoints[i].z,
                        frame.pcd_cpoints[i].refl,
                        frame.pcd_cpoints[i].intensity,
                        frame.pcd_cpoints[i].channel,
                        frame.pcd_cpoints[i].roi,
                        frame.pcd_cpoints[i].facet,
                        frame.pcd_cpoints[i].is_2nd_return,
                        frame.pcd_cpoints[i].multi_return,
                        frame.pcd_cpoints[i].confid_level,
                        frame.pcd_cpoints[i].flag,
                        frame.pcd_cpoints[i].elongation, pt_ts
                        , frame.pcd_cpoints[i].scan_id,
                        frame.pcd_cpoints[i].scan_idx,
                        frame.pcd_cpoints[i].frame_id);
                    sw.WriteLine(point_line);
                }
                // Closing the writer flushes the buffered lines and also closes fs; without it the
                // file could end up incomplete.
                sw.Close();

                // The same message is passed in four languages, with true as the last argument.
                Global.Instance.Notifications("本地数据播放器", "已输出单帧PCD文件至相同目录", "Local data player", "Single frame PCD file has been exported to the same directory",
                         "로컬 데이터 플레이어", "단일 프레임 PCD 파일이 동일한 디렉토리에 출력되었습니다", "ローカルデータプレーヤー", "単一フレームPCDファイルが同じディレクトリに出力されました", true);
            }
        }
    }

    /// <summary>
    /// Throws when a length or count read from the bag is negative or larger than the bytes left
    /// after the current position. For example, with a file length of 100 and position 90, a length
    /// of 10 passes and 11 throws. Counts are checked the same way because each element uses at
    /// least one byte.
    /// </summary>
    private static void EnsureBagLength(FileStream fs, long len)
    {
        if (len < 0 || len > fs.Length - fs.Position)
            throw new InvalidDataException("Bag record length exceeds the remaining file size.");
    }

    /// <summary>
    /// Splits value into 4 bytes, least significant first: 0x12345678 gives 78 56 34 12.
    /// </summary>
    byte[] ConvertHex(uint value)
    {
        UInt32 x = value;
        byte[] b = new byte[4];
        b[0] = (byte)(x & 0xFF);
        b[1] = (byte)((x >> 8) & 0xFF);
        b[2] = (byte)((x >> 16) & 0xFF);
        b[3] = (byte)((x >> 24) & 0xFF);
        return b;
    }

    /// <summary>
    /// A coroutine that never ends. Once per frame it decodes one queued image, if any, into the
    /// reused texture and shows it on VideoImage.
    /// </summary>
    private IEnumerator PlayBagImageMsg(Texture2D texture)
    {
        while (true)
        {
            if (picByteArrQueue.Count > 0)
            {
                // At normal speed an extra image is dropped only on alternate frames with a
                // backlog. For example, with 5 queued and the flag false, one is dropped and one
                // shown (3 left); on the next frame one is shown (2 left); on the frame after that
                // there is no backlog, so one is shown (1 left).
                if (LocalDataController.Instance.PlaySpeed == 1)
                {
                    if (!shouldRemovePic && picByteArrQueue.Count > 2)
                    {
                        picByteArrQueue.Dequeue();
                    }
                    shouldRemovePic = !shouldRemovePic;//sync pointcloud and image and keep roughly equal number

                    ImageConversion.LoadImage(texture, picByteArrQueue.Dequeue());
                    LocalDataController.Instance.VideoImage.texture = texture;
                }
                else
                {
                    // At any other speed the queue is cut to 2 and one image is shown, so at most
                    // one stays for the next frame.
                    while (picByteArrQueue.Count > 2)
                        picByteArrQueue.Dequeue();
                    ImageConversion.LoadImage(texture, picByteArrQueue.Dequeue());
                    LocalDataController.Instance.VideoImage.texture = texture;
                }
            }

            // Waits one frame before checking the queue again.
            yield return null;
        }
    }

}
}
