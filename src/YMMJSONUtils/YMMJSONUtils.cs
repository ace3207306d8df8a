/*
 * Three enums describe JSON data: float width, integer width with signedness, and the six kinds of
 * JSON value.
 */
namespace YMMJSONUtils
{
    public enum FloatSize
{
    Double,
    Single
}

public enum IntegerSize
{
    UInt64,
    Int64,
    UInt32,
    Int32,
    UInt16,
    Int16,
    UInt8,
    Int8,
}

public enum JObjectKind
{
    Object,
    Array,
    String,
    Number,
    Boolean,
    Null,
}
}
