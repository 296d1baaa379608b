using System;

namespace DotMAPI
{
    /// <summary>
    /// Typed view over a distribution-list item.
    /// </summary>
    public class DistListItem : ItemPlus
    {
        public DistListItem(Store store, System.IntPtr hItem) : base(store, hItem, DotMAPI.ItemType.DistributionList)
        {
        }

        /// <summary>
        /// Sets or gets the display name of the distribution list.
        /// </summary>
        public string DisplayName
        {
            get { return (string)GetProperty(DistListProps.DisplayName); }
            set { SetProperty(DistListProps.DisplayName, value); }
        }


        public string DLName
        {
            get { return (string)GetProperty(DistListProps.DLName); }
            set { SetProperty(DistListProps.DLName, value); }
        }

        public string FileAs
        {
            get { return (string)GetProperty(DistListProps.FileAs); }
            set { SetProperty(DistListProps.FileAs, value); }
        }

        /// <summary>
        /// Sets or gets the full name based on the first, middle, and last names specified in the account.
        /// </summary>
        public string FullName
        {
            // Uses the same tag as DisplayName, so the two properties always hold the same value.
            get { return (string)GetProperty(DistListProps.FullName); }
            set { SetProperty(DistListProps.FullName, value); }
        }
    }
}
