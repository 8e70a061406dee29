/*
 * Protobuf-net message contracts for points, regions with their points and byte attributes, filter
 * settings, and wrappers that pair a byte payload and a result with a list of regions or filters.
 * Each optional scalar or byte field is kept in a nullable backing field, so "never set" stays
 * distinct from zero or false. The getter returns a fallback when the field is unset,
 * ShouldSerializeX tells protobuf-net to write the field only when it is set, and ResetX returns
 * it to unset. Repeated fields are get-only lists that start empty, so callers fill them in place.
 * The ProtoMember tag numbers, not member order or C# names, fix each field's identity on the
 * wire.
 */
using System.Collections.Generic;

namespace zalvitix.box
{
    /// <summary>
    /// 点
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class PointXYZ : ProtoBuf.IExtensible
    {
        /// <summary>
        /// Holds fields read from the wire that no member here maps, so they are kept through a
        /// read and a rewrite.
        /// </summary>
        private ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// Null means the coordinate was never set; ShouldSerializeX checks exactly this.
        /// </summary>
        private float? __pbn__X;
        private float? __pbn__Y;
        private float? __pbn__Z;

        /// <summary>
        /// Explicit IExtensible member: protobuf-net calls it to get the extension store, creating
        /// it in __pbn__extensionData when createIfMissing is true.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }

        /// <summary>
        /// Tag 1. An unset X reads as NaN, not 0, so a missing coordinate can be told apart from a
        /// real zero. Assigning NaN still marks X as set, so it is written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"x")]
        [global::System.ComponentModel.DefaultValue(float.NaN)]
        public float X
        {
            get { return __pbn__X ?? float.NaN; }
            set { __pbn__X = value; }
        }
        /// <summary>
        /// Returns true after any assignment, including 0 or NaN; only ResetX makes it false again.
        /// </summary>
        public bool ShouldSerializeX() { return __pbn__X != null; }
        public void ResetX() { __pbn__X = null; }

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"y")]
        [global::System.ComponentModel.DefaultValue(float.NaN)]
        public float Y
        {
            get { return __pbn__Y ?? float.NaN; }
            set { __pbn__Y = value; }
        }
        public bool ShouldSerializeY() { return __pbn__Y != null; }
        public void ResetY() { __pbn__Y = null; }

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"z")]
        [global::System.ComponentModel.DefaultValue(float.NaN)]
        public float Z
        {
            get { return __pbn__Z ?? float.NaN; }
            set { __pbn__Z = value; }
        }
        public bool ShouldSerializeZ() { return __pbn__Z != null; }
        public void ResetZ() { __pbn__Z = null; }
    }

    /// <summary>
    /// 和Go对应的Point 都为double
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class Point3d : ProtoBuf.IExtensible
    {
        private ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// Same pattern as PointXYZ but with doubles, which use a different wire type from floats.
        /// </summary>
        private double? __pbn__X;
        private double? __pbn__Y;
        private double? __pbn__Z;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }

        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"x")]
        [global::System.ComponentModel.DefaultValue(double.NaN)]
        public double X
        {
            // An unset coordinate reads as double.NaN.
            get { return __pbn__X ?? double.NaN; }
            set { __pbn__X = value; }
        }
        public bool ShouldSerializeX() { return __pbn__X != null; }
        public void ResetX() { __pbn__X = null; }

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"y")]
        [global::System.ComponentModel.DefaultValue(double.NaN)]
        public double Y
        {
            get { return __pbn__Y ?? double.NaN; }
            set { __pbn__Y = value; }
        }
        public bool ShouldSerializeY() { return __pbn__Y != null; }
        public void ResetY() { __pbn__Y = null; }

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"z")]
        [global::System.ComponentModel.DefaultValue(double.NaN)]
        public double Z
        {
            get { return __pbn__Z ?? double.NaN; }
            set { __pbn__Z = value; }
        }
        public bool ShouldSerializeZ() { return __pbn__Z != null; }
        public void ResetZ() { __pbn__Z = null; }
    }

    /// <summary>
    /// 和Go对应的Attribute,边界属性
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class Attribute: ProtoBuf.IExtensible
    {
      private ProtoBuf.IExtension __pbn__extensionData;
      /// <summary>
      /// Key and value are raw bytes; no text encoding is applied here, and an unset field reads as
      /// null.
      /// </summary>
      private byte[] __pbn__Key;
      private byte[] __pbn__Value;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                { return global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }

      [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"key")]
      public byte[] Key
      {
        get { return __pbn__Key; }
        set { __pbn__Key = value; }
      }
      /// <summary>
      /// An empty array is not null, so it still counts as set and is written.
      /// </summary>
      public bool ShouldSerializeKey() { return __pbn__Key != null; }
      public void ResetKey() { __pbn__Key = null; }

      [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"value")]
      public byte[] Value
      {
        get { return __pbn__Value; }
        set { __pbn__Value = value; }
      }
      public bool ShouldSerializeValue() { return __pbn__Value != null; }
      public void ResetValue() { __pbn__Value = null; }
    }

    /// <summary>
    /// Web端的点，边界 
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class WebRegions : ProtoBuf.IExtensible
    {
        private ProtoBuf.IExtension __pbn__extensionData;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }

        /// <summary>
        /// Get-only and created empty, so it is never null. Add regions to it rather than assigning
        /// a new list; tag 1 repeats once per region.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"regions", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<WebRegion> Regions { get; } = new List<WebRegion>();
    }


    /// <summary>
    /// Web端的点，边界 数据
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class WebRegion : ProtoBuf.IExtensible
    {
        private ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// Name stays raw bytes, and Opt is the only text field in this message.
        /// </summary>
        private byte[] __pbn__Name;
        private uint? __pbn__Type;
        private uint? __pbn__Index;
        private string __pbn__Opt;
        private bool? __pbn__CurbFlag;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }

        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"name")]
        public byte[] Name
        {
            get { return __pbn__Name; }
            set { __pbn__Name = value; }
        }
        public bool ShouldSerializeName() { return __pbn__Name != null; }
        public void ResetName() { __pbn__Name = null; }

        /// <summary>
        /// Type and Index read as 0 when unset; only ShouldSerializeType and ShouldSerializeIndex
        /// can tell an explicit 0 from an absent value.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"type")]
        public uint Type
        {
            get { return __pbn__Type ?? default(uint); }
            set { __pbn__Type = value; }
        }
        public bool ShouldSerializeType() { return __pbn__Type != null; }
        public void ResetType() { __pbn__Type = null; }

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"index")]
        public uint Index
        {
            get { return __pbn__Index ?? default(uint); }
            set { __pbn__Index = value; }
        }
        public bool ShouldSerializeIndex() { return __pbn__Index != null; }
        public void ResetIndex() { __pbn__Index = null; }

        /// <summary>
        /// Tag 6 is declared before tags 4 and 5, which is harmless because the tag number fixes
        /// the field. An unset Opt reads as "", and assigning "" still marks it as set.
        /// </summary>
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"opt", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue("")]
        public string Opt
        {
            get { return __pbn__Opt ?? ""; }
            set { __pbn__Opt = value; }
        }
        public bool ShouldSerializeOpt() { return __pbn__Opt != null; }
        public void ResetOpt() { __pbn__Opt = null; }


        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"curb_flag", DataFormat = global::ProtoBuf.DataFormat.Default)]
        [global::System.ComponentModel.DefaultValue(default(bool))]
        public bool CurbFlag
        {
            // Reads false when unset; ShouldSerializeCurbFlag is the only way to tell an explicit
            // false apart.
            get { return __pbn__CurbFlag ?? default(bool); }
            set { __pbn__CurbFlag = value; }
        }
        public bool ShouldSerializeCurbFlag() { return __pbn__CurbFlag != null; }
        public void ResetCurbFlag() { __pbn__CurbFlag = null; }

        /// <summary>
        /// Tags 4 and 5 are repeated fields: each point or attribute is one entry, and both lists
        /// start empty.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"points", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<PointXYZ> Points { get; } = new List<PointXYZ>();

        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"attributes", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<Attribute> Attributes { get; } = new List<Attribute>();

    }

    /// <summary>
    /// 和Go对应的
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class WebRegionsJsonStr : ProtoBuf.IExtensible
    {
        private ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// The JSON payload and the result are carried as bytes; nothing in this class parses or
        /// encodes them.
        /// </summary>
        private byte[] __pbn__JsonStr;
        private byte[] __pbn__Result;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }

        /// <summary>
        /// Tag 1, while Result below uses tag 3 and the region list uses tag 2.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"json_str")]
        public byte[] JsonStr
        {
            get { return __pbn__JsonStr; }
            set { __pbn__JsonStr = value; }
        }
        public bool ShouldSerializeJsonStr() { return __pbn__JsonStr != null; }
        public void ResetJsonStr() { __pbn__JsonStr = null; }

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"result", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public byte[] Result
        {
            // Null until set, and written only when non-null.
            get { return __pbn__Result; }
            set { __pbn__Result = value; }
        }
        public bool ShouldSerializeResult() { return __pbn__Result != null; }
        public void ResetResult() { __pbn__Result = null; }

        /// <summary>
        /// Filled in place like WebRegions.Regions.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"regions", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<WebRegion> Regions { get; } = new List<WebRegion>();

    }

    /// <summary>
    /// 过滤
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class WebFilter : ProtoBuf.IExtensible
    {
        private ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// LCon, WCon, HCon, AllFilter and BoxType read as 0 when unset, so use their
        /// ShouldSerialize methods to tell whether a value was sent.
        /// </summary>
        private uint? __pbn__LCon;
        private uint? __pbn__WCon;
        private uint? __pbn__HCon;
        /// <summary>
        /// Leng, Width and High are raw byte arrays that read as null when unset; this class does
        /// not parse them.
        /// </summary>
        private byte[] __pbn__Leng;
        private byte[] __pbn__Width;
        private byte[] __pbn__High;
        private uint? __pbn__AllFilter;
        private uint? __pbn__BoxType;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }

        /// <summary>
        /// Tags 1 to 8 run in declaration order in this message.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"l_con")]
        public uint LCon
        {
            get { return __pbn__LCon ?? default(uint); }
            set { __pbn__LCon = value; }
        }
        public bool ShouldSerializeLCon() { return __pbn__LCon != null; }
        public void ResetLCon() { __pbn__LCon = null; }

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"w_con")]
        public uint WCon
        {
            get { return __pbn__WCon ?? default(uint); }
            set { __pbn__WCon = value; }
        }

        public bool ShouldSerializeWCon() { return __pbn__WCon != null; }
        public void ResetWCon() { __pbn__WCon = null; }

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"h_con")]
        public uint HCon
        {
            get { return __pbn__HCon ?? default(uint); }
            set { __pbn__HCon = value; }
        }
        public bool ShouldSerializeHCon() { return __pbn__HCon != null; }
        public void ResetHCon() { __pbn__HCon = null; }

        /// <summary>
        /// Any assigned array, even an empty one, is written.
        /// </summary>
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"leng")]
        public byte[] Leng
        {
            get { return __pbn__Leng; }
            set { __pbn__Leng = value; }
        }
        public bool ShouldSerializeLeng() { return __pbn__Leng != null; }
        public void ResetLeng() { __pbn__Leng = null; }

        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"width")]
        public byte[] Width
        {
            get { return __pbn__Width; }
            set { __pbn__Width = value; }
        }
        public bool ShouldSerializeWidth() { return __pbn__Width != null; }
        public void ResetWidth() { __pbn__Width = null; }

        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"high")]
        public byte[] High
        {
            get { return __pbn__High; }
            set { __pbn__High = value; }
        }
        public bool ShouldSerializeHigh() { return __pbn__High != null; }
        public void ResetHigh() { __pbn__High = null; }

        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"all_filter")]
        public uint AllFilter
        {
            get { return __pbn__AllFilter ?? default(uint); }
            set { __pbn__AllFilter = value; }
        }
        public bool ShouldSerializeAllFilter() { return __pbn__AllFilter != null; }
        public void ResetAllFilter() { __pbn__AllFilter = null; }

        /// <summary>
        /// Tag 8 reads as 0 when unset, the same as an explicit 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"box_type")]
        public uint BoxType
        {
            get { return __pbn__BoxType ?? default(uint); }
            set { __pbn__BoxType = value; }
        }
        public bool ShouldSerializeBoxType() { return __pbn__BoxType != null; }
        public void ResetBoxType() { __pbn__BoxType = null; }
    }

    /// <summary>
    /// 和Go对应
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class WebFiltersJsonStr : ProtoBuf.IExtensible
    {
        private ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// Same shape as WebRegionsJsonStr: bytes at tags 1 and 3 and a list at tag 2.
        /// </summary>
        private byte[] __pbn__JsonStr;
        private byte[] __pbn__Result;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing); }

        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"json_str")]
        public byte[] JsonStr
        {
            get { return __pbn__JsonStr; }
            set { __pbn__JsonStr = value; }
        }
        public bool ShouldSerializeJsonStr() { return __pbn__JsonStr != null; }
        public void ResetJsonStr() { __pbn__JsonStr = null; }

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"result", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public byte[] Result
        {
            get { return __pbn__Result; }
            set { __pbn__Result = value; }
        }
        public bool ShouldSerializeResult() { return __pbn__Result != null; }
        public void ResetResult() { __pbn__Result = null; }

        /// <summary>
        /// Starts empty and holds one WebFilter per repeated tag 2 entry.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"filters", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<WebFilter> Filters { get; } = new List<WebFilter>();
    }
}
