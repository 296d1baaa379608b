using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace DotMAPI
{
    #region ExistsFilter
    /// <summary>
    /// Native form of an exists test: a record holding the filter type at offset 0, zero at
    /// 4, the property tag at 8 and zero at 12.
    /// </summary>
    class ExistsFilter : Filter
    {
        public UInt32 propId;

        public ExistsFilter(UInt32 propId)
            : base(FilterType.Exists)
        {
            this.propId = propId;
        }

        public override IntPtr MarshalToNative(List<IntPtr> allocations)
        {
            // Ensures there is a list to record allocations in; every block added to it must
            // outlive the native call that reads the filter.
            PrepAllocations(ref allocations);

            // Pin the data in memory
            IntPtr lpFilter = Marshal.AllocHGlobal(SRestrictionSize);

            allocations.Add(lpFilter);

            Marshal.WriteInt32(lpFilter, 0, (int)this.filterType);
            Marshal.WriteInt32(lpFilter, 4, 0);
            Marshal.WriteInt32(lpFilter, 8, (int)propId);
            Marshal.WriteInt32(lpFilter, 12, 0);

            return lpFilter;
        }
    }
    #endregion

    #region NotFilter
    /// <summary>
    /// Negates one child filter; the record stores a pointer to the child's record at
    /// offset 8.
    /// </summary>
    class NotFilter : Filter
    {
        public Filter target;

        public NotFilter(Filter target)
            : base(FilterType.Not)
        {
            this.target = target;
        }

        public override IntPtr MarshalToNative(List<IntPtr> allocations)
        {
            PrepAllocations(ref allocations);

            // Pin the data in memory
            IntPtr lpFilter = Marshal.AllocHGlobal(SRestrictionSize);

            allocations.Add(lpFilter);

            // The child is marshalled into the same allocation list, so one cleanup pass releases
            // the whole tree.
            IntPtr lpTarget = this.target.MarshalToNative(allocations);

            Marshal.WriteInt32(lpFilter, 0, (int)this.filterType);
            Marshal.WriteInt32(lpFilter, 4, 0);
            Marshal.WriteIntPtr(lpFilter, 8, lpTarget);

            return lpFilter;
        }
    }
    #endregion

    #region AndFilter
    /// <summary>
    /// Conjunction of child filters. The record holds the child count at offset 4 and at offset 8 a
    /// pointer to a contiguous array of child records.
    /// </summary>
    class AndFilter : Filter
    {
        public Filter[] filters;

        public AndFilter(Filter[] filters)
            : base(FilterType.And)
        {
            this.filters = filters;
        }

        public override IntPtr MarshalToNative(List<IntPtr> allocations)
        {
            PrepAllocations(ref allocations);

            Int32 cFilters = this.filters.Length;

            // Pin the data in memory
            IntPtr lpFilter = Marshal.AllocHGlobal(SRestrictionSize);

            allocations.Add(lpFilter);

            // One record-sized slot per child; with three children this is a 72-byte block.
            IntPtr lpFilters = Marshal.AllocHGlobal(cFilters * SRestrictionSize);

            allocations.Add(lpFilters);

            Marshal.WriteInt32(lpFilter, 0, (int)this.filterType);
            Marshal.WriteInt32(lpFilter, 4, cFilters);
            Marshal.WriteIntPtr(lpFilter, 8, lpFilters);

            // Each child is marshalled into its own block and then copied by value into its slot.
            // The original block stays in the allocation list, so any pointers a child holds to
            // its own sub-blocks remain valid.
            for (int i = 0; i < cFilters; i++)
            {
                Filter filter = this.filters[i];
                IntPtr lpTmpFilter = filter.MarshalToNative(allocations);

                // Slot address is base plus the record size times the index, so child 2 starts 48
                // bytes in.
                IntPtr p = lpFilters + SRestrictionSize * i;
                CopyMemory(p, lpTmpFilter, SRestrictionSize);
            }

            return lpFilter;
        }
    }
    #endregion

    #region OrFilter
    /// <summary>
    /// Disjunction of child filters, with the same layout as AndFilter: count at offset 4 and a
    /// pointer to the array of child records at offset 8.
    /// </summary>
    class OrFilter : Filter
    {
        public Filter[] filters;

        public OrFilter(Filter[] filters)
            : base(FilterType.Or)
        {
            this.filters = filters;
        }

        public override IntPtr MarshalToNative(List<IntPtr> allocations)
        {
            PrepAllocations(ref allocations);

            Int32 cFilters = this.filters.Length;

            // Pin the data in memory
            IntPtr lpFilter = Marshal.AllocHGlobal(SRestrictionSize);

            allocations.Add(lpFilter);

            IntPtr lpFilters = Marshal.AllocHGlobal(cFilters * SRestrictionSize);

            allocations.Add(lpFilters);

            Marshal.WriteInt32(lpFilter, 0, (int)this.filterType);
            Marshal.WriteInt32(lpFilter, 4, cFilters);
            Marshal.WriteIntPtr(lpFilter, 8, lpFilters);

            for (int i = 0; i < cFilters; i++)
            {
                Filter filter = this.filters[i];
                IntPtr lpTmpFilter = filter.MarshalToNative(allocations);

                IntPtr p = lpFilters + SRestrictionSize * i;
                CopyMemory(p, lpTmpFilter, SRestrictionSize);
            }

            return lpFilter;
        }
    }
    #endregion

    #region PropFilter
    /// <summary>
    /// Compares two properties of the same item with the given operator; both property tags fit
    /// inline in the record, so nothing else is allocated.
    /// </summary>
    class PropFilter : Filter
    {
        public PropOp op;
        public UInt32 propId1;
        public UInt32 propId2;

        public PropFilter(UInt32 propId1, PropOp op, UInt32 propId2)
            : base(FilterType.Prop)
        {
            this.op = op;
            this.propId1 = propId1;
            this.propId2 = propId2;
        }

        public override IntPtr MarshalToNative(List<IntPtr> allocations)
        {
            PrepAllocations(ref allocations);

            // Pin the data in memory
            IntPtr lpFilter = Marshal.AllocHGlobal(SRestrictionSize);

            allocations.Add(lpFilter);

            Marshal.WriteInt32(lpFilter, 0, (int)this.filterType);
            Marshal.WriteInt32(lpFilter, 4, (int)this.op);
            Marshal.WriteInt32(lpFilter, 8, (int)this.propId1);
            Marshal.WriteInt32(lpFilter, 12, (int)this.propId2);

            return lpFilter;
        }
    }
    #endregion

    #region ValueFilter
    /// <summary>
    /// Compares one property against a constant. The value is marshalled as a property value keyed
    /// by propId1, so its runtime type must suit that tag's type.
    /// </summary>
    class ValueFilter : Filter
    {
        public PropOp op;
        public UInt32 propId1;
        public Object value;

        public ValueFilter(UInt32 propId1, PropOp op, Object value)
            : base(FilterType.Value)
        {
            this.op = op;
            this.propId1 = propId1;
            this.value = value;
        }

        public override IntPtr MarshalToNative(List<IntPtr> allocations)
        {
            PrepAllocations(ref allocations);

            // Pin the data in memory
            IntPtr lpFilter = Marshal.AllocHGlobal(SRestrictionSize);

            allocations.Add(lpFilter);

            IntPtr lpValue = PropValWriter.MarshalToNative(this.value, this.propId1, allocations);

            Marshal.WriteInt32(lpFilter, 0, (int)this.filterType);
            Marshal.WriteInt32(lpFilter, 4, (int)this.op);
            Marshal.WriteInt32(lpFilter, 8, (int)this.propId1);
            Marshal.WriteIntPtr(lpFilter, 12, lpValue);

            return lpFilter;
        }
    }
    #endregion
}
