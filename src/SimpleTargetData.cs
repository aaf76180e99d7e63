/*
 * Byte-packed sequential struct that holds only one integer id.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct SimpleTargetData
{
	public int id;
}
