namespace Draverix
{
    // Records of a ROS bag v2.0 file as the bag readers parse them. A record is a u32 header
    // length, header fields "name=value" each with a u32 length, a u32 data length and the data.
    // For every field F the readers keep F_len (field length including "name="), F_name (the
    // "name=" text) and F_value (the decoded value). All little-endian.

    /// <summary>The file header record (op=0x03).</summary>
    public struct bag_header
    {
        public uint bag_header_len;

        public uint op_len;
        public string op_name;
        public byte op_value;

        /// <summary>Offset of the first connection record.</summary>
        public uint index_pos_len;
        public string index_pos_name;
        public ulong index_pos_value;

        public uint conn_count_len;
        public string conn_count_name;
        public uint conn_count_value;

        public uint chunk_count_len;
        public string chunk_count_name;
        public uint chunk_count_value;
    }

    /// <summary>Header of a connection record (op=0x07).</summary>
    public struct Connect_header
    {
        public uint connect_header_len;

        public uint op_len;
        public string op_name;
        public byte op_value;

        public uint conn_len;
        public string conn_name;
        public uint conn_value;

        public uint topic_len;
        public string topic_name;
        public string topic_value;
    }

    /// <summary>Data of a connection record: the connection's own header fields.</summary>
    public struct Connect_data
    {
        public uint connect_data_len;

        public uint connect_callerid_len;
        public string connect_callerid_name;
        public string connect_callerid_value;

        public uint connect_latching_len;
        public string connect_latching_name;
        public string connect_latching_value;

        public uint connect_md5sum_len;
        public string connect_md5sum_name;
        public string connect_md5sum_value;

        public uint connect_topic_len;
        public string connect_topic_name;
        public string connect_topic_value;

        /// <summary>Message type, e.g. "sensor_msgs/PointCloud2".</summary>
        public uint connect_type_len;
        public string connect_type_name;
        public string connect_type_value;

        public uint connect_message_definition_len;
        public string connect_message_definition_name;
        public string connect_message_definition_value;
    }

    /// <summary>One connection: its record header and its data.</summary>
    public struct Connection
    {
        public Connect_header connectHeader;
        public Connect_data connectData;
    }

    /// <summary>One (connection, message count) pair of a chunk-info record.</summary>
    public struct chunk_info_data
    {
        public uint conn;
        public uint count;
    }

    /// <summary>A chunk-info record (op=0x06).</summary>
    public struct chunk_info
    {
        public uint header_len;

        public uint header_op_len;
        public string header_op_name;
        public byte header_op_value;

        public uint header_ver_len;
        public string header_ver_name;
        public uint header_ver_value;

        /// <summary>Offset of the chunk record.</summary>
        public uint header_chunk_pos_len;
        public string header_chunk_pos_name;
        public ulong header_chunk_pos_value;

        /// <summary>Start and end time (sec, nsec packed as a u64).</summary>
        public uint header_start_time_len;
        public string header_start_time_name;
        public ulong header_start_time_value;

        public uint header_end_time_len;
        public string header_end_time_name;
        public ulong header_end_time_value;

        /// <summary>Number of connections in the chunk.</summary>
        public uint header_count_len;
        public string header_count_name;
        public uint header_count_value;

        public uint data_len;
        public chunk_info_data[] chunkInfoDataArray;
    }

    /// <summary>Header of a chunk record (op=0x05).</summary>
    public struct Chunk
    {
        public uint chunk_header_len;

        public uint op_len;
        public string op_name;
        public byte op_value;

        /// <summary>"none", "bz2" or "lz4"; only "none" is readable here.</summary>
        public uint compression_len;
        public string compression_name;
        public string compression_value;

        /// <summary>Uncompressed size of the chunk data.</summary>
        public uint size_len;
        public string size_name;
        public uint size_value;
    }

    /// <summary>One entry of an index-data record: message time and offset in the chunk data.</summary>
    public struct indexDataData
    {
        public ulong time;
        public uint offset;
    }

    /// <summary>An index-data record (op=0x04) that follows a chunk.</summary>
    public struct indexDataHeader
    {
        public uint indexData_len;

        public uint op_len;
        public string op_name;
        public byte op_value;

        public uint ver_len;
        public string ver_name;
        public uint ver_value;

        public uint conn_len;
        public string conn_name;
        public uint conn_value;

        public uint count_len;
        public string count_name;
        public uint count_value;

        public indexDataData[] indexDataDataArray;
    }

    /// <summary>Header of a message-data record (op=0x02).</summary>
    public struct message_header
    {
        public uint header_len;

        public uint header_op_len;
        public string header_op_name;
        public byte header_op_value;

        public uint header_conn_len;
        public string header_conn_name;
        public uint header_conn_value;

        /// <summary>Message time in nanoseconds (sec * 1e9 + nsec).</summary>
        public uint header_time_len;
        public string header_time_name;
        public ulong header_time_value;
    }

    /// <summary>std_msgs/Header at the start of a message.</summary>
    public struct stdMsgs_Header
    {
        public uint seq;
        /// <summary>Stamp in nanoseconds (sec * 1e9 + nsec).</summary>
        public ulong time;
        public uint frame_id_len;
        public string frame_id_name;
    }

    /// <summary>The sensor_msgs/PointCloud2 fields after the std header.</summary>
    public struct StdMsgs
    {
        public uint height;
        public uint width;
        /// <summary>Number of PointField entries.</summary>
        public uint pointfield_len;
        public bool is_bigendian;
        public uint point_step;
        public uint row_step;
        public bool is_dense;
    }

    /// <summary>One sensor_msgs/PointField: name, byte offset in the point, datatype (1-8), count.</summary>
    public struct stdMsgsPointField
    {
        public uint name_len;
        public string name;
        public uint offset;
        public byte data_type;
        public uint count;
    }

    /// <summary>The named values of one PointCloud2 point.</summary>
    public struct stdMsgPoint
    {
        public float x;
        public float y;
        public float z;
        /// <summary>Seconds.</summary>
        public double timestamp;
        public ushort intensity;
        public ushort reflectance;
        /// <summary>Bits 0-1 channel, bit 2 ROI, bits 3-5 facet.</summary>
        public byte flags;
        public byte is_2nd_return;
        public ushort scan_id;
        public ushort scan_idx;
        public ushort elongation;
        public byte facet;
        public byte channel;
        public byte roi;
        public uint frame_id;
    }
}
