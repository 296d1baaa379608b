/*
 * Turns a text-matching filter into a native restriction block and tracks its memory in a shared
 * allocation list.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DotMAPI
{
  internal class TextFilter : Filter
  {
    public uint propId;

    public TextMatch textMatch;

    public AnsiFlags ansiFlags;

    public object value;

    public TextFilter(uint propId, TextMatch textMatch, AnsiFlags ansiFlags, object value)
      : base(FilterType.Text)
    {
      this.propId = propId;
      this.textMatch = textMatch;
      this.ansiFlags = ansiFlags;
      this.value = value;
    }

    public override nint MarshalToNative(List<nint> allocations)
    {
      // Must run before the list is used: a null list is replaced by a new one owned by this
      // filter, which frees it on Dispose.
      PrepAllocations(ref allocations);

      nint hNativeRestrictionStruct = Marshal.AllocHGlobal(SRestrictionSize);
      allocations.Add(hNativeRestrictionStruct);
      // The match mode and ANSI flags are OR-ed into one 32-bit value that is written at offset 4.
      uint fuzzyLevel = (uint)this.textMatch | (uint)this.ansiFlags;
      // The same list is passed on to PropValWriter for the value's memory, so it is tracked
      // alongside the restriction block.
      nint hNativePropValStruct = PropValWriter.MarshalToNative(value, propId, allocations);

      Marshal.WriteInt32(hNativeRestrictionStruct, 0, (int)filterType);
      Marshal.WriteInt32(hNativeRestrictionStruct, 4, (int)fuzzyLevel);
      Marshal.WriteInt32(hNativeRestrictionStruct, 8, (int)propId);
      // Offset 12 holds the pointer to the marshaled value; offsets 0 and 8 carry the filter type
      // and the property tag.
      Marshal.WriteIntPtr(hNativeRestrictionStruct, 12, hNativePropValStruct);

      return hNativeRestrictionStruct;
    }
  }
}
