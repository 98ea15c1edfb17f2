using System;
using System.Runtime.InteropServices;

internal struct PackedHeader
{
  public uint Packed;
  public ushort LowWord;
  public ushort HighWord;
}

internal struct TaggedPayload
{
  public uint Tag;
  public OverlayUnion Payload;
}

internal struct ShortsAndHandle
{
  public ushort Kind;
  public ushort Flags;
  public uint Size;
  public uint Count;
  public IntPtr Handle;
}

internal struct IntsAndFlags
{
  public int Left;
  public int Top;
  public uint Width;
  public uint Height;
  public uint Style;
  public IntPtr Context;
}

/// <summary>
/// All three views begin at offset 0 and share the same memory, so only the one matching Tag should
/// be read.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct OverlayUnion
{
  [FieldOffset(0)]
  public PackedHeader AsPacked;

  [FieldOffset(0)]
  public ShortsAndHandle AsHandle;

  [FieldOffset(0)]
  public IntsAndFlags AsRect;
}
