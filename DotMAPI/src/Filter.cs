using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DotMAPI
{
  /// <summary>
  /// Builds native restriction trees. The top-level filter owns every block allocated for the tree
  /// and frees them all on Dispose.
  /// </summary>
  public class Filter : IDisposable
  {
    protected const int IntSize = 4;
    /// <summary>
    /// Layout: type at 0, two int fields at 4 and 8, a whole pointer at 12 (or a pointer at 8),
    /// 24 bytes in total.
    /// </summary>
    protected const int SRestrictionSize = 24;

    protected List<nint> masterAllocations = null;
    public FilterType filterType;

    protected Filter(FilterType filterType)
    {
      this.filterType = filterType;
    }

    [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", CharSet = CharSet.Ansi)]
    public static extern void CopyMemory(nint hDest, nint hSrc, int lenInBytes);

    protected void FreeAllocatons()
    {
      if (masterAllocations != null)
      {
        foreach (nint hAlloc in masterAllocations)
        {
          Marshal.FreeHGlobal(hAlloc);
        }
        masterAllocations = null;
      }
    }

    public void Dispose()
    {
      FreeAllocatons();
    }

    public static Filter And(params Filter[] filters)
    {
      return new AndFilter(filters);
    }

    public static Filter Or(params Filter[] filters)
    {
      return new OrFilter(filters);
    }

    public static Filter Not(Filter target)
    {
      return new NotFilter(target);
    }

    public static Filter Exists(uint propId)
    {
      return new ExistsFilter(propId);
    }

    public static Filter Text(uint propId, TextMatch match, AnsiFlags flags, object value)
    {
      return new TextFilter(propId, match, flags, value);
    }

    public static Filter Value(uint propId1, PropOp op, object value)
    {
      return new ValueFilter(propId1, op, value);
    }

    public static Filter Prop(uint propId1, PropOp op, uint propId2)
    {
      return new PropFilter(propId1, op, propId2);
    }

    public virtual nint MarshalToNative(List<nint> allocations)
    {
      return IntPtr.Zero;
    }

    /// <summary>
    /// Only the top call, made with null, creates the list; nested filters add to their parent's
    /// list, so each block is freed once. Marshalling the top filter again frees the previous tree
    /// first.
    /// </summary>
    protected void PrepAllocations(ref List<nint> allocations)
    {
      // We're assuming that if caller passes null that means this filter
      // is the Top Dawg filter and the caller is expecting this guy to free
      // up the memory it allocates.
      if (allocations == null)
      {
        allocations = new List<nint>();
        if (masterAllocations != null)
        {
          FreeAllocatons();
        }

        masterAllocations = allocations;
      }
    }
  }
}
