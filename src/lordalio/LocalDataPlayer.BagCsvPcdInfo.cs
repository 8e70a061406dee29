/*
 * Reads the metadata of local point-cloud recordings in three formats (ROS bag, CSV and PCD) into
 * a LocalFileMsg holding path, size, start timestamp and frame count, and also holds a few
 * playback helpers. The bag reader follows the file's own index. It reads the header to find the
 * index position, then the connection records to choose a target connection, then the chunk info
 * records, and then each chunk's index to jump to and count that connection's messages. It shares
 * class-level scratch fields for field parsing and reads and writes topic-selection state on the
 * LocalDataConverterUIController singleton. The CSV and PCD readers get the frame count from the
 * frame_id of the first row and the last row. The playback helpers restart looping playback, set
 * the slider minimum and start the coroutine that reads several PCD files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Draverix;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

namespace lordalio
{
    public partial class LocalDataPlayer : MonoBehaviour
    {
        #region  读取本地的SCV文件

        #region 读取本地的BAG文件

        /// <summary>
        /// 获取BAG文件的信息
        /// </summary>
        /// <param name="openfile"></param>
        /// <returns></returns>
        public LocalFileMsg GetFileMsg_BAG(string openfile, bool isConvert)
        {
            // The probe reads into the shared scratch arrays, which may not exist yet.
            ResetBagMsgData();
            // The result is filled step by step: fullPath and size at once, the topic lists while
            // connections are read, timesStamp from the first chunk info and frames at the very
            // end.
            LocalFileMsg fileMessage = new LocalFileMsg();
            fileMessage.fullPath = openfile;
            // This one-element array is only a placeholder; it is replaced with one slot per
            // connection once the conn_count header field is read.
            Connection[] connections_beltarix = new Connection[1];
            // This is the connection id whose messages are opened and counted; it stays 0 when no
            // topic choice below sets it.
            int targetConn = 0;
            uint frameCount = 0;
            // This stays empty until the first message on the target connection is read; after
            // that only messages with the same frame_id count as frames.
            string firstFrameId = "";
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                //获取当前文件的大小
                fileMessage.size = fs.Length;
                //创建一个集合，用来存放bag中的话题
                fileMessage.bagTopics = new List<string>();
                fileMessage.bagTopics_img = new List<string>();
                //检查文件头版本
                byte[] version = new byte[13];
                // The 13-byte version line is read only to move the stream past it; its content is
                // not checked.
                fs.Read(version, 0, 13);
                //读取bag文件的头部数据
                bag_header bag_header = new bag_header();
                byte[] bag_header_len_s = new byte[4];
                fs.Read(bag_header_len_s, 0, 4);
                // The stated header length is stored but not used to bound the loop; the header is
                // expected to hold exactly four fields.
                bag_header.bag_header_len = Utils.Instance.Beltarix_BitConvertToUint32(bag_header_len_s, 0);
                // Fields are told apart by their total length, not by their name. For example, a
                // 12-character name plus a 4-byte value gives 16 for chunk_count, 11 plus 4 gives
                // 15 for conn_count, and 10 plus 8 gives 18 for index_pos. Lengths 4 and 17 are
                // skipped, and any other length falls through.
                for (int i = 0; i < 4; i++)
                {
                    //读取第一行数据
                    byte[] field_len_s = new byte[4];
                    fs.Read(field_len_s, 0, 4);
                    uint field_len = Utils.Instance.Beltarix_BitConvertToUint32(field_len_s, 0);
                    //读取第一行的具体数据
                    byte[] field_name_value = new byte[ReadableBagLength(fs, field_len)];
                    fs.Read(field_name_value, 0, (int) field_len);
                    //通过第一个数据验证是哪个数据
                    switch (field_len)
                    {
                        case 4: //这是数据里面的 8192大小的值
                            break;
                        case 17: //设置文件格式的
                            break;
                        case 16:
                            bag_header.chunk_count_len = field_len;
                            bag_header.chunk_count_name = Encoding.Default.GetString(field_name_value, 0, 12);
                            bag_header.chunk_count_value =
                                Utils.Instance.Beltarix_BitConvertToUint32(field_name_value, 12);
                            break;
                        case 15:
                            bag_header.conn_count_len = field_len;
                            bag_header.conn_count_name = Encoding.Default.GetString(field_name_value, 0, 11);
                            bag_header.conn_count_value = Utils.Instance.Beltarix_BitConvertToUint32(field_name_value, 11);
                            // The connection count is checked against the remaining bytes only as
                            // an upper bound; each connection record takes many bytes, so a valid
                            // count is always well below it.
                            connections_beltarix = new Connection[ReadableBagLength(fs, bag_header.conn_count_value)];
                            break;
                        case 18:
                            bag_header.index_pos_len = field_len;
                            bag_header.index_pos_name = Encoding.Default.GetString(field_name_value, 0, 10);
                            bag_header.index_pos_value = Utils.Instance.Beltarix_BitConvertToUint64(field_name_value, 10);
                            break;
                    }
                }

                //取出总的信息
                fs.Seek((long) bag_header.index_pos_value, SeekOrigin.Begin);
                //Connection集合
                List<string> topics = new List<string>();
                // Each connection record is a header of three fields followed by a data block of
                // any number of fields.
                for (long i = 0; i < bag_header.conn_count_value; i++)
                {
                    //读取Connection头
                    Connect_header connect_header = new Connect_header();
                    byte[] connect_header_len_s = new byte[4];
                    fs.Read(connect_header_len_s, 0, 4);
                    connect_header.connect_header_len =
                        Utils.Instance.Beltarix_BitConvertToUint32(connect_header_len_s, 0);
                    // These reads use the class-level scratch fields (field_lenArray, field_len,
                    // field_name_valueArray, first3_char) rather than locals, so their contents
                    // are overwritten by every field read in this method.
                    for (int j1 = 0; j1 < 3; j1++)
                    {
                        //读取第一行数据
                        fs.Read(field_lenArray, 0, 4);
                        field_len = Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                        //读取第一行的具体数据
                        field_name_valueArray = new byte[ReadableBagLength(fs, field_len)];
                        fs.Read(field_name_valueArray, 0, (int) field_len);
                        //转换第一个数据的具体内容
                        first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                        //通过第一个数据验证是哪个数据
                        switch (first3_char)
                        {
                            case "con":
                                connect_header.conn_len = field_len;
                                // The name "conn=" is 5 bytes, so the 4-byte connection id starts
                                // at offset 5.
                                connect_header.conn_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                connect_header.conn_value =
                                    Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                                break;
                            case "top":
                                connect_header.topic_len = field_len;
                                connect_header.topic_name = Encoding.Default.GetString(field_name_valueArray, 0, 6);
                                // The topic text is everything after the 6-byte name "topic=", for
                                // example a 16-byte field "topic=/iv_points" gives "/iv_points".
                                connect_header.topic_value =
                                    Encoding.Default.GetString(field_name_valueArray, 6, (int) field_len - 6);
                                break;
                            case "op=":
                                connect_header.op_len = field_len;
                                connect_header.op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                // The op value is the single byte right after "op=".
                                connect_header.op_value = field_name_valueArray[3];
                                break;
                        }
                    }

                    //读取Connection数据
                    Connect_data connect_data = new Connect_data();
                    byte[] connect_data_len_s = new byte[4];
                    fs.Read(connect_data_len_s, 0, 4);
                    connect_data.connect_data_len =
                        Utils.Instance.Beltarix_BitConvertToUint32(connect_data_len_s, 0);
                    // Unlike the header, the data block is walked by byte count. Each field uses
                    // its 4-byte length prefix plus its bytes, so a 20-byte field adds 24, and the
                    // loop ends once the stated data length is used up.
                    uint connect_data_used = 0;
                    while (connect_data_used < connect_data.connect_data_len)
                    {
                        byte[] field_len_s = new byte[4];
                        fs.Read(field_len_s, 0, 4);
                        uint field_len = Utils.Instance.Beltarix_BitConvertToUint32(field_len_s, 0);
                        byte[] field_name_valueData = new byte[ReadableBagLength(fs, field_len)];
                        fs.Read(field_name_valueData, 0, (int) field_len);
                        // The first five characters pick the field, for example "calle" for
                        // callerid= or "md5su" for md5sum=. A field with no matching prefix is
                        // still counted in connect_data_used and then ignored.
                        string strchars = Encoding.Default.GetString(field_name_valueData, 0, 5);
                        //计数
                        connect_data_used += field_len + 4;
                        switch (strchars)
                        {
                            case "calle":
                                connect_data.connect_callerid_len = field_len;
                                // Both "callerid=" and "latching=" are 9 bytes, so their values
                                // start at offset 9.
                                connect_data.connect_callerid_name =
                                    Encoding.Default.GetString(field_name_valueData, 0, 9);
                                connect_data.connect_callerid_value = Encoding.Default.GetString(
                                    field_name_valueData, 9, (int) field_len - 9);
                                break;
                            case "latch":
                                connect_data.connect_latching_len = field_len;
                                connect_data.connect_latching_name =
                                    Encoding.Default.GetString(field_name_valueData, 0, 9);
                                connect_data.connect_latching_value =
                                    Encoding.Default.GetString(field_name_valueData, 9,
                                        (int) field_len - 9);
                                break;
                            case "md5su":
                                connect_data.connect_md5sum_len = field_len;
                                connect_data.connect_md5sum_name =
                                    Encoding.Default.GetString(field_name_valueData, 0, 7);
                                connect_data.connect_md5sum_value =
                                    Encoding.Default.GetString(field_name_valueData, 7,
                                        (int) field_len - 7);
                                break;
                            case "topic":
                                connect_data.connect_topic_len = field_len;
                                connect_data.connect_topic_name =
                                    Encoding.Default.GetString(field_name_valueData, 0, 6);
                                connect_data.connect_topic_value =
                                    Encoding.Default.GetString(field_name_valueData, 6,
                                        (int) field_len - 6);
                                break;
                            case "type=":
                                connect_data.connect_type_len = field_len;
                                connect_data.connect_type_name =
                                    Encoding.Default.GetString(field_name_valueData, 0, 5);
                                connect_data.connect_type_value =
                                    Encoding.Default.GetString(field_name_valueData, 5,
                                        (int) field_len - 5);
                                break;
                            case "messa":
                                connect_data.connect_message_definition_len = field_len;
                                connect_data.connect_message_definition_name =
                                    Encoding.Default.GetString(field_name_valueData, 0, 19);
                                connect_data.connect_message_definition_value =
                                    Encoding.Default.GetString(field_name_valueData);
                                break;
                        }
                    }

                    //保存图片数据
                    if (connect_data.connect_type_value == "sensor_msgs/CompressedImage")
                    {
                        fileMessage.bagTopics_img.Add(connect_data.connect_topic_value);
                    }

                    //保存点云数据
                    if (connect_data.connect_type_value == "sensor_msgs/PointCloud2")
                    {
                        // Every PointCloud2 topic is listed here before any selection logic runs,
                        // so bagTopics holds all point-cloud topics whatever is chosen.
                        fileMessage.bagTopics.Add(connect_data.connect_topic_value);

                        // In convert mode the "/iv_points" topic is taken as the target directly,
                        // and continue skips the selector handling below for it.
                        if (isConvert == true && connect_data.connect_topic_value == "/iv_points")
                        {
                            targetConn = (int)i;
                            continue;
                        }

                        // An empty selectedTopic means nothing has been chosen yet. The first
                        // point-cloud topic becomes the selection and the selector list is
                        // cleared, so it is rebuilt from this file's topics.
                        if (LocalDataConverterUIController.Instance.selectedTopic == "")
                        {
                            LocalDataConverterUIController.Instance.bagTopicSelector.itemList.Clear();
                            targetConn = (int) i;
                            LocalDataConverterUIController.Instance.selectedTopic =
                                connect_data.connect_topic_value;
                        }

                        //注册话题
                        if (LocalDataConverterUIController.Instance.bagTopicSelector.itemList.Count == 0)
                        {
                            topics.Add(connect_data.connect_topic_value);
                        }
                        else
                        {
                            int ind = LocalDataConverterUIController.Instance.bagTopicSelector.index;
                            if (LocalDataConverterUIController.Instance.bagTopicSelector.itemList[ind].itemTitle ==
                                connect_data.connect_topic_value)
                            {
                                targetConn = (int)i;
                                LocalDataConverterUIController.Instance.selectedTopic = connect_data.connect_topic_value;
                            }
                        }
                    }

                    // The loop position i is used as the connection id, both for this slot and for
                    // targetConn, which is later compared with the conn field of the chunk index
                    // records.
                    connections_beltarix[i].connectHeader = connect_header;
                    connections_beltarix[i].connectData = connect_data;
                }

                // The selector is filled once, after all connections are read, and only outside
                // convert mode and only when it has no items yet.
                if (!isConvert && LocalDataConverterUIController.Instance.bagTopicSelector.itemList.Count == 0)
                {
                    for (int i = 0; i < topics.Count; i++)
                    {
                        LocalDataConverterUIController.Instance.bagTopicSelector.CreateNewItem(topics[i]);
                    }
                }

                //注册chunk区域
                chunk_info[] chunkInfos = new chunk_info[ReadableBagLength(fs, bag_header.chunk_count_value)];
                byte[] header_len_s = new byte[4];
                for (long i = 0; i < bag_header.chunk_count_value; i++)
                {
                    fs.Read(header_len_s, 0, 4);
                    // The stated header length is not used; exactly six fields are read per chunk
                    // info record.
                    chunkInfos[i].header_len = Utils.Instance.Beltarix_BitConvertToUint32(header_len_s, 0);
                    //读chunk头
                    for (int j1 = 0; j1 < 6; j1++)
                    {
                        //读取第一行数据
                        fs.Read(header_len_s, 0, 4);
                        field_len = Utils.Instance.Beltarix_BitConvertToUint32(header_len_s, 0);
                        //读取第一行的具体数据
                        field_name_valueArray = new byte[ReadableBagLength(fs, field_len)];
                        fs.Read(field_name_valueArray, 0, (int) field_len);
                        //转换答应出来数据的前n个
                        first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                        //通过第一个数据验证是哪个数据
                        switch (first3_char)
                        {
                            case "end":
                                //当前索引数据的偏移
                                break;
                            case "cou":
                                chunkInfos[i].header_count_len = field_len;
                                chunkInfos[i].header_count_name =
                                    Encoding.Default.GetString(field_name_valueArray, 0, 6);
                                chunkInfos[i].header_count_value =
                                    Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 6);
                                break;
                            case "op=":
                                break;
                            case "sta":
                                // Only the first chunk info with a start time sets timesStamp. The
                                // 4-byte value after the 11-byte "start_time=" is the seconds
                                // part; the nanoseconds are not read.
                                if (fileMessage.timesStamp == 0)
                                {
                                    fileMessage.timesStamp =
                                        Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 11);
                                    UnityEngine.Debug.Log(fileMessage.timesStamp +
                                                        "=======+==========================================================");
                                }

                                break;
                            case "chu":
                                //数据总大小（内容大小  + 内容头的大小）
                                chunkInfos[i].header_chunk_pos_len = field_len;
                                chunkInfos[i].header_chunk_pos_name =
                                    Encoding.Default.GetString(field_name_valueArray, 0, 10);
                                chunkInfos[i].header_chunk_pos_value =
                                    Utils.Instance.Beltarix_BitConvertToUint64(field_name_valueArray, 10);
                                break;
                        }
                    }

                    //chunk_info区域数据：
                    fs.Read(header_len_s, 0, 4);
                    chunkInfos[i].data_len = Utils.Instance.Beltarix_BitConvertToUint32(header_len_s, 0);
                    // Each entry is 8 bytes, a 4-byte connection id and a 4-byte count, so a data
                    // length of 24 gives 3 entries.
                    int entryCount = (int) (ReadableBagLength(fs, chunkInfos[i].data_len) / 8);
                    chunk_info_data[] chunk_info_datas = new chunk_info_data[entryCount];
                    //获取有多少个chunk区域数据（chunk有个count）
                    for (int j1 = 0; j1 < entryCount; j1++)
                    {
                        chunk_info_data chunk_info_data = new chunk_info_data();
                        fs.Read(header_len_s, 0, 4);
                        chunk_info_data.conn = Utils.Instance.Beltarix_BitConvertToUint32(header_len_s, 0);
                        fs.Read(header_len_s, 0, 4);
                        chunk_info_data.count = Utils.Instance.Beltarix_BitConvertToUint32(header_len_s, 0);
                        //全部的内容迭代起来
                        chunk_info_datas[j1] = chunk_info_data;
                    }

                    chunkInfos[i].chunkInfoDataArray = chunk_info_datas;
                }

                //找到chunk头和数据区域
                for (int cc = 0; cc < chunkInfos.Length; cc++)
                {
                    //从索引中获取到chunk块偏移量
                    fs.Seek((long) chunkInfos[cc].header_chunk_pos_value, SeekOrigin.Begin);
                    Chunk chunk = new Chunk();
                    //chunk头读取
                    byte[] headData = new byte[4];
                    fs.Read(headData, 0, 4);
                    chunk.chunk_header_len = Utils.Instance.Beltarix_BitConvertToUint32(headData, 0);
                    // The compression field is read and not acted on; the message offsets below
                    // are applied directly to the chunk bytes as stored in the file.
                    for (int j1 = 0; j1 < 3; j1++)
                    {
                        //读取第一行数据
                        fs.Read(field_lenArray, 0, 4);
                        field_len = Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                        //读取第一行的具体数据
                        field_name_valueArray = new byte[ReadableBagLength(fs, field_len)];
                        fs.Read(field_name_valueArray, 0, (int) field_len);
                        //转换答应出来数据的前n个
                        first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                        //通过第一个数据验证是哪个数据
                        switch (first3_char)
                        {
                            case "com": //压缩算法类型
                                break;
                            case "siz":
                                chunk.size_len = field_len;
                                chunk.size_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                chunk.size_value = Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                                break;
                            case "op=":
                                chunk.op_len = field_len;
                                chunk.op_name = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                chunk.op_value = field_name_valueArray[3];
                                break;
                        }
                    }

                    //Chunk数据区域,没有规定具体的大小（后面会讲解） 需要通过指针再次定位
                    byte[] chunk_data_len = new byte[4];
                    fs.Read(chunk_data_len, 0, 4);
                    // This length is decoded with BitConverter in host byte order rather than with
                    // the Utils helper used for the other lengths.
                    int chunkDataLength = BitConverter.ToInt32(chunk_data_len, 0);
                    //定位
                    long chunkDataStart = fs.Position;
                    // The chunk data is skipped here; the chunk's index records follow it
                    // directly, and their number comes from the matching chunk info's count field.
                    fs.Seek(chunkDataStart + ReadableBagLength(fs, chunkDataLength), SeekOrigin.Begin);
                    //获取chunk块里面的索引数据内容
                    indexDataHeader[] indexDataHeaders =
                        new indexDataHeader[ReadableBagLength(fs, chunkInfos[cc].header_count_value)];
                    for (int cc1 = 0; cc1 < chunkInfos[cc].header_count_value; cc1++)
                    {
                        indexDataHeader indexHeader = new indexDataHeader();
                        //读取索引数据中头部的长度
                        byte[] header_lenr = new byte[4];
                        fs.Read(header_lenr, 0, 4);
                        indexHeader.indexData_len =
                            Utils.Instance.Beltarix_BitConvertToUint32(header_lenr, 0);
                        // Four fields are read per index record; only the connection id and count
                        // are kept.
                        for (int j1 = 0; j1 < 4; j1++)
                        {
                            //读取第一行数据
                            fs.Read(field_lenArray, 0, 4);
                            field_len = Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                            //读取第一行的具体数据
                            field_name_valueArray = new byte[ReadableBagLength(fs, field_len)];
                            fs.Read(field_name_valueArray, 0, (int) field_len);
                            //转换答应出来数据的前n个
                            first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                            //通过第一个数据验证是哪个数据
                            switch (first3_char)
                            {
                                case "op=":
                                    break;
                                case "con":
                                    indexHeader.conn_len = field_len;
                                    indexHeader.conn_name = Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                    indexHeader.conn_value =
                                        Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 5);
                                    break;
                                case "cou":
                                    indexHeader.count_len = field_len;
                                    indexHeader.count_name =
                                        Encoding.Default.GetString(field_name_valueArray, 0, 6);
                                    indexHeader.count_value =
                                        Utils.Instance.Beltarix_BitConvertToUint32(field_name_valueArray, 6);
                                    break;
                            }
                        }

                        //索引数据的数据
                        byte[] indexDataLenBytes = new byte[4];
                        fs.Read(indexDataLenBytes, 0, 4);
                        // Each index entry is 12 bytes, so a 36-byte block gives 3 entries; a
                        // remainder that does not fill a whole entry is dropped by the integer
                        // division.
                        indexDataData[] indexDatadata_s =
                            new indexDataData[ReadableBagLength(fs, BitConverter.ToInt32(indexDataLenBytes, 0)) / 12];

                        //根据索引获取到
                        for (int j1 = 0; j1 < indexDatadata_s.Length; j1++)
                        {
                            byte[] indexData = new byte[12];
                            fs.Read(indexData, 0, 12);
                            // Only the last 4 bytes of each 12-byte entry are decoded, as the
                            // message offset inside the chunk data.
                            indexDatadata_s[j1].offset = Utils.Instance.Beltarix_BitConvertToUint32(indexData, 8);
                        }

                        indexHeader.indexDataDataArray = indexDatadata_s;
                        indexDataHeaders[cc1] = indexHeader;
                    }

                    // The messages are read only after all index records of the chunk are read,
                    // because each message read seeks back into the chunk data.
                    for (int j1 = 0; j1 < indexDataHeaders.Length; j1++)
                    {
                        for (int dd = 0; dd < indexDataHeaders[j1].indexDataDataArray.Length; dd++)
                        {
                            // Only messages on targetConn are opened and counted.
                            if (indexDataHeaders[j1].conn_value == targetConn)
                                //通过对应的索引读取数据
                            {
                                // The message record is found at the chunk data start plus the
                                // entry's offset. For example, with data starting at 5000 and
                                // offset 120, the read begins at 5120.
                                fs.Seek(chunkDataStart + indexDataHeaders[j1].indexDataDataArray[dd].offset,
                                    SeekOrigin.Begin);
                                message_header message_head = new message_header();
                                byte[] header_lenr = new byte[4];
                                fs.Read(header_lenr, 0, 4);
                                message_head.header_len =
                                    Utils.Instance.Beltarix_BitConvertToUint32(header_lenr, 0);
                                //第一行数据固定：time，conn，op
                                for (int j2 = 0; j2 < 3; j2++)
                                {
                                    //读取第一行数据
                                    fs.Read(field_lenArray, 0, 4);
                                    field_len =
                                        Utils.Instance.Beltarix_BitConvertToUint32(field_lenArray, 0);
                                    //读取第一行的具体数据
                                    field_name_valueArray = new byte[ReadableBagLength(fs, field_len)];
                                    fs.Read(field_name_valueArray, 0, (int) field_len);
                                    //转换答应出来数据的前n个
                                    first3_char = Encoding.Default.GetString(field_name_valueArray, 0, 3);
                                    //通过第一个数据验证是哪个数据
                                    switch (first3_char)
                                    {
                                        case "tim":
                                            break;
                                        case "con":
                                            message_head.header_conn_len = field_len;
                                            message_head.header_conn_name =
                                                Encoding.Default.GetString(field_name_valueArray, 0, 5);
                                            message_head.header_conn_value =
                                                Utils.Instance.Beltarix_BitConvertToUint32(
                                                    field_name_valueArray, 5);
                                            break;
                                        case "op=":
                                            break;
                                    }
                                }

                                //数据区域
                                byte[] trashData_len = new byte[4];
                                fs.Read(trashData_len, 0, 4);
                                // The payload length is read to move past it but is not used; the
                                // payload is parsed directly from here.
                                uint trashData = Utils.Instance.Beltarix_BitConvertToUint32(trashData_len, 0);

                                //读取数据部分
                                stdMsgs_Header header = new stdMsgs_Header();
                                // The payload begins with 16 fixed bytes: a sequence number,
                                // seconds, nanoseconds and the frame_id length.
                                byte[] stdHeaderBytes = new byte[16];
                                fs.Read(stdHeaderBytes, 0, 16);
                                header.seq =
                                    Utils.Instance.Beltarix_BitConvertToUint32(stdHeaderBytes, 0);
                                // Seconds and nanoseconds are joined into nanoseconds; for
                                // example, 5 s and 250 ns give 5000000250.
                                header.time = Utils.Instance.Beltarix_BitConvertToUint32(stdHeaderBytes, 4) * 1000000000ul
                                              + Utils.Instance.Beltarix_BitConvertToUint32(stdHeaderBytes, 8);
                                header.frame_id_len = Utils.Instance.Beltarix_BitConvertToUint32(stdHeaderBytes, 12);
                                byte[] frameIdBytes = new byte[ReadableBagLength(fs, header.frame_id_len)];
                                fs.Read(frameIdBytes, 0, (int) header.frame_id_len);
                                header.frame_id_name =
                                    Encoding.Default.GetString(frameIdBytes, 0, (int) header.frame_id_len);
                                if (firstFrameId == "")
                                {
                                    firstFrameId = header.frame_id_name;
                                }

                                // Only messages whose frame_id matches the first one count. For
                                // example, frame ids "a", "a", "b", "a" on the target connection
                                // give 3 frames.
                                if (header.frame_id_name == firstFrameId)
                                {
                                    frameCount++;
                                }
                            }
                        }
                    }
                }
            }

            // The count is cast to int, so the result holds at most int.MaxValue frames.
            fileMessage.frames = (int) frameCount;

            return fileMessage;
        }

        /// <summary>
        /// Returns the length unchanged when it fits in the bytes left after the current position,
        /// and throws otherwise. For example, with a file of 1000 bytes and a position of 900, a
        /// length of 100 is returned, while 150 or any negative length throws.
        /// </summary>
        private static long ReadableBagLength(FileStream fs, long length)
        {
            if (length < 0 || length > fs.Length - fs.Position)
            {
                throw new InvalidDataException("BAG record length exceeds the file size: " + length);
            }

            return length;
        }

        #endregion

        #region 读取本地的CSV文件

        /// <summary>
        /// 获取本地csv文件的信息
        /// </summary>
        /// <param name="openfile"></param>
        public LocalFileMsg GetFileMsg_CSV(string openfile)
        {
            // Reads only the header row, the first data row and the tail of the file; the rows in
            // between are never read.
            LocalFileMsg fileMessage = new LocalFileMsg();
            fileMessage.fullPath = openfile;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                fileMessage.size = fs.Length;
                StreamReader sr = new StreamReader(fs);
                //读取第一行
                string line = sr.ReadLine();
                // The file must have a header line. Column names are split on commas and trimmed,
                // so a header such as "x, y, timestamp" still matches "timestamp".
                string[] attributes = line.Split(',');
                for (int i = 0; i < attributes.Length; i++)
                {
                    attributes[i] = attributes[i].Trim();
                }

                // Each index is -1 when its column is absent, and that value picks the 0 fallback
                // below.
                int frame_idIndex = Array.IndexOf(attributes, "frame_id");
                int timestampIndex = Array.IndexOf(attributes, "timestamp");
                //第二行数据
                line = sr.ReadLine();
                // A file with only a header row has no points, so it is reported with 0 frames.
                if (line == null)
                {
                    Debug.Log("SCV没有点");
                    fileMessage.frames = 0;
                    return fileMessage;
                }

                // Trailing whitespace, such as a carriage return, is removed so that the last
                // column of the row parses.
                line = line.TrimEnd();
                // Without a frame_id column the whole file is one frame.
                int startFrameID = frame_idIndex < 0 ? 0 : Draverix.Utils.Instance.StringToIntNumber(line.Split(',')[frame_idIndex]);
                // A missing timestamp column gives a start time of 0; otherwise the value is
                // parsed as a double and cut to a whole number.
                fileMessage.timesStamp = timestampIndex < 0 ? 0 : (ulong) double.Parse(line.Split(',')[timestampIndex]);
                // The tail buffer holds 200 bytes, enough for the last row only if that row is
                // shorter than this.
                byte[] tailBytes = new byte[20 * 10];
                // Only the last 200 bytes (or the whole file, if shorter) are read to find the
                // last row, so a final row longer than that is cut off.
                int tailLength = (int)Math.Min(20 * 10, fs.Length);
                // The seek goes through the FileStream directly, so the StreamReader's read-ahead
                // does not matter; the reader is not used again.
                fs.Seek(-tailLength, SeekOrigin.End);
                fs.Read(tailBytes, 0, tailLength);
                // TrimEnd runs before the split on "\n", so a trailing newline leaves no empty
                // last element and the last element is the final row.
                string[] tailLines = Encoding.UTF8.GetString(tailBytes, 0, tailLength).TrimEnd().Split("\n");
                string[] lastValues = tailLines[tailLines.Length - 1].Split(',');
                int endFrameID = frame_idIndex < 0 ? 0 : Draverix.Utils.Instance.StringToIntNumber(lastValues[frame_idIndex]);
                // The frame count is the span of ids, not the number of distinct ids. For example,
                // a first frame_id of 10 and a last of 42 give 33, whether or not every id in
                // between occurs.
                fileMessage.frames = endFrameID - startFrameID + 1;
            }

            
            return fileMessage;
        }

        #endregion

        #region 读取本地的PCD文件

        /// <summary>
        /// 获取PCD文件的信息
        /// </summary>
        /// <param name="openfile"></param>
        /// <returns></returns>
        public LocalFileMsg GetFilesMsg_PCD(string openfile)
        {
            // Reads the PCD header up to the DATA line, then takes the first and last point to get
            // the start timestamp and the span of frame ids.
            LocalFileMsg fileMessage = new LocalFileMsg();
            fileMessage.fullPath = openfile;
            using (FileStream fs = new FileStream(openfile, FileMode.Open, FileAccess.Read))
            {
                fileMessage.size = fs.Length;
                StreamReader sr = new StreamReader(fs);
                // This byte offset of the point data is built from the raw bytes, because the
                // StreamReader reads ahead and fs.Position would not point at the data start.
                int dataIndex = 0; //偏移量
                string[] FIELDS = new string[0];
                string[] SIZE = new string[0];
                string[] TYPE = new string[0];
                string[] COUNT = new string[0];
                string countLine = "";
                string[] counts = new string[0];
                string dataType = "";
                string line = "";
                int offsetTotal = 0;
                bool isAscii = false;
                int frame_idOffset = 0;
                pcdElementIndex pcdElementIndex = new pcdElementIndex();
                // A raw copy of the first 10000 bytes is used to find each line terminator, so the
                // header must fit inside it. The stream is then moved back to 0 so the reader
                // starts from the beginning.
                byte[] bytes = new byte[10000];
                fs.Read(bytes, 0, 10000);
                fs.Seek(0, SeekOrigin.Begin);
                // These hold the token counts of the FIELDS, SIZE, TYPE and COUNT lines, in that
                // order, for the consistency check after the loop.
                int[] headerListLengths = new int[4];
                while (!line.ToUpper().StartsWith("DATA"))
                {
                    line = sr.ReadLine();
                    // The character count equals the byte count only for single-byte header text.
                    // The terminator found in the raw bytes is added on top, so "FIELDS x y z"
                    // ending in CRLF adds 12 plus 2, which is 14.
                    dataIndex += line.Length;
                    if (bytes[dataIndex] == 13 && bytes[dataIndex + 1] == 10)
                    {
                        dataIndex += 2;
                    }
                    else if (bytes[dataIndex] == 10)
                    {
                        dataIndex += 1;
                    }

                    // The keyword tests use Contains and run in order, so the first one that
                    // matches decides how a line is handled.
                    if (line.ToUpper().Contains("FIELDS"))
                    {
                        //保存Fields
                        FIELDS = line.Split(' ');
                        headerListLengths[0] = FIELDS.Length;

                        if (FIELDS.Contains("frame_id"))
                        {
                            frame_idOffset = Array.IndexOf(FIELDS, "frame_id") - 1;
                        }
                        else
                        {
                            frame_idOffset = -1;
                        }
                    }
                    else if (line.ToUpper().Contains("SIZE"))
                    {
                        //保存Size
                        headerListLengths[1] = line.Trim().Split().Length;
                        SIZE = line.Trim().Split();
                    }
                    else if (line.ToUpper().Contains("TYPE"))
                    {
                        //保存Type
                        headerListLengths[2] = line.Trim().Split().Length;
                        TYPE = line.Trim().Split();
                    }
                    else if (line.ToUpper().Contains("COUNT"))
                    {
                        //保存Count
                        headerListLengths[3] = line.Trim().Split().Length;
                        countLine = line;
                        counts = countLine.Trim().Split();
                    }
                    else if (line.ToUpper().Contains("POINTS"))
                    {
                        // A POINTS value of 0 ends the parse at once with 0 frames and timestamp
                        // 0.
                        if (int.Parse(line.Trim().Split(' ')[1]) == 0)
                        {
                            fileMessage.frames = 0;
                            fileMessage.timesStamp = 0;
                            return fileMessage;
                        }
                    }
                    else if (line.ToUpper().StartsWith("DATA"))
                    {
                        //保存Data
                        dataType = line.Split(' ')[1];
                    }
                }
                
                //数组的长度都一样否则文件有问题
                if (!(headerListLengths[0] == headerListLengths[1] && headerListLengths[1] == headerListLengths[2] && headerListLengths[2] == headerListLengths[3]))
                {
                    Global.Instance.Notifications("pcd文件错误",
                       "文件头信息数量不匹配",
                       "PCD file fault",
                       "The number of file header information does not match",
                       "pcd 파일 오류",
                       "파일 헤더 정보 수량 불일치",
                       "pcdファイルエラー", "ファイルヘッダー情報の数が一致しません",
                       true);
                    // Such a header is reported with no frames: its lists cannot be indexed together.
                    return fileMessage;
                }

                // Each field takes SIZE times COUNT bytes, and offsetTotal sums them into the
                // bytes of one binary point. For example, x, y, z and intensity with size 4 and
                // count 1 give 16.
                int[] fieldBytes = new int[TYPE.Length - 1];
                for (int i = 1; i < SIZE.Length; i++)
                {
                    if (i == frame_idOffset + 1)
                    {
                        int.Parse(SIZE[i]);
                    }
                    fieldBytes[i - 1] = int.Parse(SIZE[i]) * int.Parse(counts[i]);
                    offsetTotal += fieldBytes[i - 1];
                }

                //判定是否是非压缩的格式
                pcdElementIndex = Utils.JudgePcdType(FIELDS, fieldBytes, TYPE);
                // "ascii" is matched in any case, but "binary" only exactly. Any other DATA type
                // leaves isAscii false and takes the binary path.
                if (dataType.ToLower().Equals("ascii"))
                {
                    UnityEngine.Debug.Log("说明这个是ascii格式的pcd文件");
                    isAscii = true;
                }
                else if (dataType.Equals("binary"))
                {
                    UnityEngine.Debug.Log("说明这个是binary格式的pcd文件");
                    isAscii = false;
                }

                //记录每个数据的偏移量
                List<int> nodeOffset_binary_preFrame = new List<int>();
                // Readers are keyed by field name plus its FIELDS position, such as "frame_id3",
                // so repeated names get distinct keys. A size and type pair not listed below
                // registers no reader.
                MyBinaryPCDType fieldReaders = new MyBinaryPCDType();
                //不同的数据类型添加不同函数
                string[] contents = countLine.Split(' ');
                string[] sizeTypes = new string[FIELDS.Length - 1];
                for (int i = 1; i < FIELDS.Length; i++)
                {
                    string sizeType = SIZE[i] + TYPE[i];
                    sizeTypes[i - 1] = sizeType;
                    switch (sizeType)
                    {
                        case "1I":
                        case "1U":
                            fieldReaders.byte_dataDic.Add(FIELDS[i] + i.ToString(), Utils.Instance.Beltarix_BitConvertToByte);
                            break;
                        case "2I":
                            fieldReaders.short_dataDic.Add(FIELDS[i] + i.ToString(), Utils.Instance.Beltarix_BitConvertToInt16);
                            break;
                        case "2U":
                            fieldReaders.ushort_dataDic.Add(FIELDS[i] + i.ToString(), Utils.Instance.Beltarix_BitConvertToUint16);
                            break;
                        case "4I":
                            fieldReaders.int_dataDic.Add(FIELDS[i] + i.ToString(), Utils.Instance.Beltarix_BitConvertToint32);
                            break;
                        case "4U":
                            fieldReaders.uint_dataDic.Add(FIELDS[i] + i.ToString(), Utils.Instance.Beltarix_BitConvertToUint32);
                            break;
                        case "4F":
                            fieldReaders.float_dataDic.Add(FIELDS[i] + i.ToString(), Utils.Instance.Beltarix_BitConvertToFloat);
                            break;
                        case "8U":
                            fieldReaders.long_dataDic.Add(FIELDS[i] + i.ToString(), Utils.Instance.Beltarix_BitConvertToUint64);
                            break;
                        case "8D":
                        case "8F":
                            fieldReaders.double_dataDic.Add(FIELDS[i] + i.ToString(), Utils.Instance.Beltarix_BitConvertToDouble);
                            break;
                    }
                }

                if (isAscii == true)
                {
                    // The reader is positioned right after the DATA line, so this is the first
                    // point row.
                    line = sr.ReadLine();
                    line = line.TrimEnd();
                    string separator = null;
                    if (separator == null)
                    {
                        {
                            // The separator is the run of non-number characters around the first
                            // value. For example, "1.5 2.0 3.0" gives " " and "1.5,\t2.0" gives
                            // ",\t". Collection stops at the first number character after the run
                            // has started.
                            string numberChars = "+-0123456789.";
                            for (int i = 0; i < line.Length; i++)
                            {
                                if (numberChars.Contains(line[i]))
                                {
                                    if (separator != null)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    separator += line[i];
                                }
                            }
                        }
                    }

                    // The first row's frame_id is parsed with int.Parse, while the last row's uses
                    // StringToIntNumber.
                    int startFrameID = pcdElementIndex.frame_idIndex ==-1? 0 : int.Parse(line.Split(separator, StringSplitOptions.None)[pcdElementIndex.frame_idIndex]);
                    fileMessage.timesStamp = pcdElementIndex.timestampIndex == -1 ? 0 : (ulong)double.Parse(line.Split(separator, StringSplitOptions.None)[pcdElementIndex.timestampIndex]);
                    UnityEngine.Debug.Log("ASCII的帧时间：" + fileMessage.timesStamp);
                    byte[] tailBytes = new byte[200];
                    // As with the CSV, only the last 200 bytes (or the whole file) are read to find
                    // the last row.
                    int tailLength = (int)Math.Min(200, fs.Length);
                    fs.Seek(-tailLength, SeekOrigin.End);
                    fs.Read(tailBytes, 0, tailLength);
                    string[] tailLines = Encoding.UTF8.GetString(tailBytes, 0, tailLength).TrimEnd().Split("\n");
                    // The last row is split with the separator found in the first row, so both
                    // rows must use the same separator.
                    string[] lastValues = tailLines[tailLines.Length - 1].Split(separator, StringSplitOptions.None);
                    int endFrameID = pcdElementIndex.frame_idIndex == -1 ? 0 : Utils.Instance.StringToIntNumber(lastValues[pcdElementIndex.frame_idIndex]);
                    fileMessage.frames = endFrameID - startFrameID + 1;
                }
                else
                {
                    // The binary data starts at dataIndex, and one point of offsetTotal bytes is
                    // read as the first point.
                    fs.Seek(dataIndex, SeekOrigin.Begin);
                    //首先按照头帧算出时间和帧数,先算出偏移量总数
                    //然后把数据提取出来
                    byte[] fullLine_binary = new byte[offsetTotal];
                    fs.Read(fullLine_binary, 0, offsetTotal);
                    // The key is rebuilt in the form used at registration: the FIELDS position is
                    // one past the zero-based field index, so index 2 gives "frame_id3". sizeTypes
                    // at that index picks the matching reader.
                    int startFrameID = (int)(pcdElementIndex.frame_idIndex == -1 ? 0 : fieldReaders.GetValue(sizeTypes[pcdElementIndex.frame_idIndex],
                       "frame_id" + (pcdElementIndex.frame_idIndex + 1).ToString(), fullLine_binary, pcdElementIndex.frame_idOffset, 0u));
                    // The timestamp is always read as an 8-byte double at its offset, whatever its
                    // declared type, and is then cut to a whole number.
                    fileMessage.timesStamp = pcdElementIndex.timestampIndex == -1? 0 : (ulong)(BitConverter.ToDouble(fullLine_binary, pcdElementIndex.timestampOffset));
                    UnityEngine.Debug.Log("binary的帧时间：" + fileMessage.timesStamp);
                    //计算出计算最后一帧的帧数
                    fs.Seek(-offsetTotal,SeekOrigin.End);
                    fs.Read(fullLine_binary, 0, offsetTotal);
                    int endFrameID = (int)(pcdElementIndex.frame_idIndex == -1 ? 0 :fieldReaders.GetValue(sizeTypes[pcdElementIndex.frame_idIndex], "frame_id" + (pcdElementIndex.frame_idIndex + 1).ToString(),
                        fullLine_binary, pcdElementIndex.frame_idOffset, 0u));
                    // As with ASCII, the count is the span of ids; for example, ids 1 to 300 give
                    // 300.
                    fileMessage.frames = endFrameID - startFrameID + 1;
                }
            }

            return fileMessage;
        }

        public void RePlay()
        {
            // Looping applies only once the last frame is reached and step-by-step mode is off;
            // playback then starts again from frame 1.
            if (realFrameid == MaxFrameCount && !StepByStepFrame)
            {
                realFrameid = 1; //做循环播放
                if (LocalDataController.Instance.currentPlayingFilesType ==PlayingFilesType.multiPcd)
                {
                    // Multi-PCD playback needs its start frame chosen again for the restart.
                    ChioseStartFrameByType();
                }
   
                // The skip timer is cleared so the restarted loop does not carry over time from
                // before.
                SkipFrameTimer = 0;
            }
        }

        #endregion

        #endregion


        #region 设置进度条最小值
        //设置这个进度条的最小值
        public void SetMinFrameCount()
        {
            // Frames are numbered from 1, matching the restart value used in RePlay.
            Slider_DataPlayer.mainSlider.minValue = 1;
        }
        #endregion
        
        public void ReadMulti_PcdFiles(string[] files)
        {
            // A read that is already running is stopped first so that two file reads do not run at
            // the same time.
            if (ReadFile !=null)
            {
                StopCoroutine(ReadFile);
            }

            // The view pose is reset before the new files load.
            MouseRViz.Instance.ResetPose();
            StartCoroutine(Readfile_MultiPcd_(files));
            Debug.Log("------------------");
        }
    }
}
