/*
 * FlipX, FlipY and Rot90 are bits 24, 25 and 26, so they combine with OR; FlipX|Rot90 is
 * 0x5000000.
 */
using System;

[Flags]
public enum tk2dTileFlags
{
    None = 0,
    FlipX = 16777216, // 0x1000000
    FlipY = 33554432, // 0x2000000
    Rot90 = 67108864, // 0x4000000
}
