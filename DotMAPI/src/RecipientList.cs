using System;
using System.Collections;

namespace DotMAPI
{
    /// <summary>
    /// Recipient list collection for supplying To, CC and/or BCC recipient lists to Message objects.
    /// </summary>
    public class RecipientList : IEnumerable, IDisposable
    {
        /// <summary>
        /// Wraps a native recipient-list handle. Dispose closes the handle and clears it to zero,
        /// so a second Dispose does nothing.
        /// </summary>
        protected Session session;
        public IntPtr handle;

        public RecipientList(Session session, IntPtr handle)
        {
            this.session = session;
            this.handle = handle;
        }

        /// <summary>
        /// Creates a new RecipientList.
        /// </summary>
        /// <param name="session">The session that owns the list</param>
        public RecipientList(Session session)
        {
            this.session = session;

            // Throws through HrCheck when creation fails, leaving the handle unset.
            int hr = FlatMAPI.CreateRecipientList(session.hSession, out handle);
            PropertyBag.HrCheck(hr, "creating new recipient list");
        }
        /// <summary>
        /// Support for enumeration api.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new RecipientEnum(this.session, this.handle);
        }
        /// <summary>
        /// Add one or more recipients to the 'To' list. 
        /// </summary>
        /// <remarks>The addition will be resolved by the MAPI sub-system, which will result in an exception if no match is found</remarks>
        /// <param name="names">A string or list of strings containing display names to add to the recipient list</param>
        public void AddTo(params string[] names)
        {
            // Each name is added and checked in turn. A failure part-way through leaves the names
            // added before it still in the list.
            foreach (string name in names)
            {
                int hr = FlatMAPI.AddRecipient(this.handle, RecipientType.To, name);
                PropertyBag.HrCheck(hr, "adding 'To' recipient");
            }
        }
        /// <summary>
        /// Add one or more recipients to the 'CC' list. 
        /// </summary>
        /// <remarks>The addition will be resolved by the MAPI sub-system, which will result in an exception if no match is found</remarks>
        /// <param name="names">A string or list of strings containing display names to add to the recipient list</param>
        public void AddCc(params string[] names)
        {
            foreach (string name in names)
            {
                int hr = FlatMAPI.AddRecipient(this.handle, RecipientType.Cc, name);
                PropertyBag.HrCheck(hr, "adding 'Cc' recipient");
            }
        }
        /// <summary>
        /// Add one or more recipients to the 'BCC' list. 
        /// </summary>
        /// <remarks>The addition will be resolved by the MAPI sub-system, which will result in an exception if no match is found</remarks>
        public void AddBcc(params string[] names)
        {
            foreach (string name in names)
            {
                int hr = FlatMAPI.AddRecipient(this.handle, RecipientType.Bcc, name);
                PropertyBag.HrCheck(hr, "adding 'Bcc' recipient");
            }
        }
        /// <summary>
        /// Adds a recipient with the provided properties
        /// </summary>
        /// <remarks>The use of PR_DISPLAY_NAME as a UInt32 item in the props collection will allow for unresolved recipients.  The caller is responsible for setting a valid PR_ADDRTYPE and PR_EMAIL_ADDRESS property sets for these recipients.</remarks>
        /// <param name="propList">The property tags to apply to the new recipient</param>
        /// <param name="valueList">The values matching the property tags</param>
        public void AddEntryWithProps(uint[] propList, object[] valueList)
        {
            int cValues = propList.Length;

            if (cValues < 1)
            {
                throw new MapiException("Error - propList cannot be empty");
            }

            if (cValues != valueList.Length)
            {
                throw new MapiException("Error - propList & valueList must be same size");
            }

            // Holds what the value writer returns for each index; the array is not read again
            // after the loop.
            IntPtr[] allocations = new IntPtr[cValues];

            // Pin the data in memory
            IntPtr lpPropList;
            // One 24-byte property-value slot per tag, which the writer fills in place at index i.
            int hr = FlatMAPI.Allocate(24 * cValues, out lpPropList);
            PropertyBag.HrCheck(hr, "allocating properties for recipient");

            for (int i = 0; i < cValues; i++)
            {
                allocations[i] = PropValWriter.MarshalToNative(valueList[i], propList[i], lpPropList, i);
            }

            hr = FlatMAPI.AddRecipientWithProps(this.handle, cValues, lpPropList);

            PropertyBag.HrCheck(hr, "adding recipient with property list");
        }
        /// <summary>
        /// Resolve all of the recipient's in the RecipientList (To, CC and/or BCC)
        /// </summary>
        /// <param name="allowDialog">Allow use of the MAPI Dialog to resolve the name?</param>
        /// <param name="dialogTitle">Title of the MAPI Dialog (optional)</param>
        public void ResolveNames(bool allowDialog, string dialogTitle)
        {
            int hr = FlatMAPI.ResolveNames(handle, allowDialog, dialogTitle);
            PropertyBag.HrCheck(hr, "resolving names");
        }
        /// <summary>
        /// Disposes of the Recipient List.
        /// </summary>
        public void Dispose()
        {
            if (this.handle != System.IntPtr.Zero)
            {
                int hr;

                hr = FlatMAPI.CloseRecipientList(this.handle);
                PropertyBag.HrCheck(hr, "Closing RecipientList Object");

                this.handle = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Count of Recipients in the list
        /// </summary>
        public int Count
        {
            get
            {
                return this.GetCount();
            }
        }
        /// <summary>
        /// Item at list index
        /// </summary>
        public Recipient this[int index]
        {
            get
            {
                return this.GetItem(index);
            }
        }
        /// <summary>
        /// Get the number of recipients in the list
        /// </summary>
        private int GetCount()
        {
            int retVal;

            int hr = FlatMAPI.GetRecipientListCount(this.handle, out retVal);
            PropertyBag.HrCheck(hr, "Getting RecipientList Count");

            return retVal;
        }
        /// <summary>
        /// Get a single recipient from the list
        /// </summary>
        public Recipient GetItem(int index)
        {
            IntPtr item;

            int hr = FlatMAPI.GetRecipientListItem(this.handle, index, out item);
            PropertyBag.HrCheck(hr, "Getting RecipientList Item");

            return new Recipient(this.session, item);
        }
    }

    /// <summary>
    /// Support enumerator for RecipientList
    /// </summary>
    public class RecipientEnum : IEnumerator, IDisposable
    {
        protected Session session;
        protected IntPtr hRecipientList;
        private int index;

        /// <summary>
        /// Returns the current object (Recipient) the enumerator is at.
        /// </summary>
        public object Current
        {
            get
            {
                return this.GetCurrent();
            }
        }
        /// <summary>
        /// Construct a new RecipientEnum
        /// </summary>
        public RecipientEnum(Session session, IntPtr hRecipientList)
        {
            this.session = session;
            this.hRecipientList = hRecipientList;
            this.index = -1;
        }
        /// <summary>
        /// Disposes of the Recipient Enumerator
        /// </summary>
        public void Dispose()
        {
            // Only clears the enumerator's copy of the handle. The list itself is still owned and
            // closed by RecipientList.
            if (this.hRecipientList != System.IntPtr.Zero)
            {
                this.hRecipientList = System.IntPtr.Zero;
            }
        }
        /// <summary>
        /// Gets the Recipient it the enumerators' current position
        /// </summary>
        private object GetCurrent()
        {
            Recipient retVal = null;

            // Once disposed, Current yields null instead of calling into the native list.
            if (this.hRecipientList != System.IntPtr.Zero)
            {
                IntPtr item;

                int hr = FlatMAPI.GetRecipientListItem(this.hRecipientList, this.index, out item);
                PropertyBag.HrCheck(hr, "Getting Current Recipient Object");

                retVal = new Recipient(this.session, item);
            }

            return retVal;
        }
        /// <summary>
        /// Moves the enumerator to then next Recipient in the RecipientList
        /// </summary>
        public bool MoveNext()
        {
            bool retVal = false;
            Int32 recipientCount = 0;

            index += 1;
            // The count is fetched on every step, so recipients added during enumeration are
            // included. A failing count call ends the enumeration instead of throwing.
            int hr = FlatMAPI.GetRecipientListCount(this.hRecipientList, out recipientCount);

            if (hr == 0)
            {
                retVal = (index < recipientCount);
            }
            return retVal;
        }
        /// <summary>
        /// Resets the enumerator to the first recipient in the list
        /// </summary>
        public void Reset()
        {
            index = -1;
        }
    }
}
