/*
 * Names the two byte orders; little-endian is the zero value.
 */
namespace SensorView
{
    public enum Endianness
    {
        LittleEndian = 0,
        BigEndian = 1
    }
}
