/*
 * Binary JSON tags: Array=1 to FloatValue=7, String=9, Number=10; no 8.
 */
namespace SimpleJSON
{
    public enum JSONBinaryTag
{
    Array = 1,
    Class,
    Value,
    IntValue,
    DoubleValue,
    BoolValue,
    FloatValue,
    String = 9,
    Number = 10
}
}
