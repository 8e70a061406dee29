using System.Runtime.InteropServices;

/// <summary>
/// Views one array both as bytes and as floats: both fields share offset 0, so after
/// <c>mybytes = buffer</c> the writes through <c>myfloats[i]</c> land in buffer (4 bytes per
/// float, machine byte order). Note that <c>myfloats.Length</c> then reports the byte count;
/// callers must index floats only below mybytes.Length / 4.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct ConverterByteFloat
{
    [FieldOffset(0)]
    public byte[] mybytes;

    [FieldOffset(0)]
    public float[] myfloats;
}
