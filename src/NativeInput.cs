using System;
using System.Runtime.InteropServices;

internal struct HARDWAREINPUT
{
  public uint uMsg;
  public ushort wParamL;
  public ushort wParamH;
}

internal struct INPUT
{
  public uint type;
  public InputUnion u;
}

internal struct KEYBDINPUT
{
  public ushort wVk;
  public ushort wScan;
  public uint dwFlags;
  public uint time;
  public IntPtr dwExtraInfo;
}

internal struct MOUSEINPUT
{
  public int dx;
  public int dy;
  public uint mouseData;
  public uint dwFlags;
  public uint time;
  public IntPtr dwExtraInfo;
}

/// <summary>
/// All three views begin at offset 0 and share the same memory, so only the one matching type should
/// be read.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct InputUnion
{
  [FieldOffset(0)]
  public HARDWAREINPUT hi;

  [FieldOffset(0)]
  public KEYBDINPUT ki;

  [FieldOffset(0)]
  public MOUSEINPUT mi;
}
