using System;
using System.Diagnostics;

using System.Collections;
using System.IO;

namespace DotMAPI
{
    /// <summary>
    /// A Folder.
    /// </summary>
    public class Folder: PropertyBag, IDisposable
    {
        /// <summary>
        /// Native handle for the open folder. Dispose, Delete and the constructor keep it in step
        /// with the base bag; IntPtr.Zero means closed, and calls made after that go to the native
        /// layer with a zero handle.
        /// </summary>
        public IntPtr hFolder;

		public Folder(Store store, IntPtr hFolder) : base(store, hFolder)
		{
			this.hFolder = hFolder;
		}

        /// <summary>
        /// Idempotent: the handle is cleared after closing, so a second Dispose does nothing. A
        /// failing close throws from HrCheck before the handle is cleared, so the field still holds
        /// it.
        /// </summary>
        public void Dispose() {
            if (hFolder != IntPtr.Zero) {
                int hr = FlatMAPI.ClosePropBag(hFolder);
                HrCheck(hr, "Closing Folder");
                hFolder = IntPtr.Zero;
            }
        }

		/// <summary>
		/// Name of the folder.  (Read/Write)
		/// </summary>
		public string Name
		{
			// The display name is read here as a Unicode property, while folder.xml import looks
			// it up under its 8-bit string tag, so both forms of the same name must be kept in
			// mind when changing either place.
			get { return (string) GetProperty(FolderProps.Name); }
			set { SetProperty(FolderProps.Name, value); }
		}

		/// <summary>
		/// Description of the folder.  (Read/Write)
		/// </summary>
		public string Description
		{
			get { return (string) GetProperty(FolderProps.Description); }
			set { SetProperty(FolderProps.Description, value); }
		}

		/// <summary>
		/// Container class for the folder (class used to create sub folders).  (Read/Write)
		/// </summary>
		public string ContainerClass
		{
			get { return (string) GetProperty(FolderProps.ContainerClass); }
			set { SetProperty(FolderProps.ContainerClass, value); }
		}

		/// <summary>
		/// Folder collection of subfolders in this folder.
		/// </summary>
		public FolderCollection Folders
		{
			// Each read opens a new native hierarchy table. The caller owns the returned
			// collection and should dispose it; reading Folders twice gives two separate tables.
			get	{ return (GetFolders()); }
		}

        /// <summary>
        /// Item collection of all items in this folder.
        /// </summary>
        public ItemCollection Items {
            // Each read opens a new contents table, like Folders, and the caller owns it.
            get { return (GetItems()); }
        }

        /// <summary>
        /// Number of unread items in this folder.   (Read/Write)
        /// </summary>
        public int UnreadItemCount {
            get { return (int)GetProperty(FolderProps.UnreadItemCount); }
            set { SetProperty(FolderProps.UnreadItemCount, value); }
        }

		/// <summary>
		/// Identifies if the folder currently contains any subfolders.
		/// </summary>
		public bool HasSubFolders
		{
			get
			{
                return (bool)GetProperty(FolderProps.HasSubFolders);
			}
			set
			{
                SetProperty(FolderProps.HasSubFolders, value);
			}
		}

		/// <summary>
		/// Entry ID.   (Read/Write)
		/// </summary>
		public byte[] EntryId
		{
			get { return (byte[]) GetProperty(FolderProps.EntryId);	}
			set { SetProperty(FolderProps.EntryId, value);	}
		}

		/// <summary>
		/// Parent folder of this folder.
		/// </summary>
		public Folder Parent
		{
			// Returns null when the native call fails, for example on the root folder, so callers
			// walking upward must stop at null.
			get { return (GetFolderParent()); }
		}

		/// <summary>
		/// Default message class for this folder (class used to create items, such as Mail, Appointment, Contact).   (Read/Write)
		/// </summary>
		/// <remarks>
		/// This property is used and works with Outlook.<br></br>
		/// <i>Always remember to SaveChanges on the Folder when setting the value of this property.</i>
		/// </remarks>
		public string DefaultMessageClass
		{
			get { return (string) GetProperty(FolderProps.DefaultMessageClass); }
			set { SetProperty(FolderProps.DefaultMessageClass, value); }
		}

		/// <summary>
		/// Another Default message class for this folder (class used to create items, such as Mail, Appointment, Contact).   (Read/Write)
		/// </summary>
		/// <remarks>
        /// This property is currently required if you wish to programmaticly create items using ItemCollection.Add.<br></br>
		/// This will replace the current folder default message class and should be called before using<br></br>
		/// ItemCollection.Add or anything that creates items.<br></br>
		/// <i>Always remember to SaveChanges on the Folder when setting the value of this property.</i>
		/// </remarks>
		public string DefaultMessageClass2
		{
            // This 8-bit string tag differs from DefaultMessageClass; setting one does not change
            // the other.
            get { return (string)GetProperty(FolderProps.DefaultMessageClass2); }
            set { SetProperty(FolderProps.DefaultMessageClass2, value); }
		}
		
		/// <summary>
		/// Replaces the method for setting DefaultMessageClass2.  This is a new method that is not compatible<br></br>
		/// with Outlook.  It _must_ be set before creating any items with ItemCollection.Add().  (Read/Write)
		/// </summary>
        public string MsgClass
        {
            get { return (string)GetProperty(ItemProps.MsgClass); }
            set { SetProperty(ItemProps.MsgClass, value); }
        }

		/// <summary>
		/// Default form name for this folder.   (Read/Write) 
		/// </summary>
		/// <remarks>
		/// <i>Always remember to SaveChanges on the Folder when setting the value of this property.</i>
		/// </remarks>
		public string DefaultFormName
		{
			get { return (string) GetProperty(FolderProps.DefaultFormName); }
			set { SetProperty(FolderProps.DefaultFormName, value); }
		}

		/// <summary>
		/// The Store this folder resides on.
		/// </summary>
		public Store Store
		{
			get { return (store); }
		}

		/// <summary>
		/// Show the Folder in the address books. (Read/Write)
		/// </summary>
		public bool ShowInAddressBook
		{
			get { return (bool) GetProperty(FolderProps.ShowInAddressBook); }
			set { SetProperty(FolderProps.ShowInAddressBook, value); }
		}

		#region Method Calls

        /// <summary>
        /// Copy specified folder to another specified folder.  All sub folders and everything in the folder will be copied.
        /// </summary>
        /// <param name="destFolder">
        ///	Destination folder. Folder within the store to receive the copy.
        ///	Set if copying to a different folder in the same store,
        ///	otherwise NULL.
        /// </param>
        public void CopyToFolder(Folder destFolder)
        {
            // destFolder must not be null: its handle is read here and throws
            // NullReferenceException before any native call.
            int hr = FlatMAPI.CopyOrMoveFolder(hFolder, false, destFolder.hFolder);
            HrCheck(hr, "Copying folder to new parent folder");
        }

        /// <summary>
        /// Move specified folder to another specified folder.  All sub folders and everything in the folder will also be moved.
        /// </summary>
        /// <param name="destFolder">
        ///	Destination folder. Folder within the store to receive the move.
        ///	Set if moving to a different folder in the same store,
        ///	otherwise NULL.
        /// </param>
        public void MoveToFolder(Folder destFolder)
        {
            // As with copy, destFolder is dereferenced here and must not be null. On success this
            // folder's handle points to the moved folder.
            int hr = FlatMAPI.CopyOrMoveFolder(hFolder, true, destFolder.hFolder);
            HrCheck(hr, "Moving folder to new parent folder");
        }

		/// <summary>
		/// Get the parent of this folder.
		/// </summary>
		/// <returns>The Parent folder object.</returns>
		private Folder GetFolderParent()
		{
			Folder parent = null;
            IntPtr hResult;
			int hr = FlatMAPI.GetFolderParent(hFolder, out hResult);
			if (hr == 0) {
				parent = new Folder(store, hResult);
			}
			return (parent);
		}

        /// <summary>
        /// Writes this folder's tree under dirName as item1.msg, item2.msg, and so on, then
        /// folder.xml, then folder1, folder2, and so on, each exported the same way. Numbering
        /// starts at 1 in each directory, so the names depend only on enumeration order.
        /// </summary>
        private void ExportFolder(string dirName) {
            int i = 1;
            ItemCollection items = Items;
            foreach (Item itm in items) {
                string itemName = dirName + "\\item" + i + ".msg";
                itm.ExportToDocFile(itemName);
                itm.Dispose();
                i++;
            }
            items.Dispose();
            //
            // folder.xml
            //
            string folderXmlName = dirName + "\\folder.xml";
            int hr = FlatMAPI.GenerateXML(hFolder, folderXmlName);
            HrCheck(hr, "Generating folder.xml");
            //
            // subfolders
            //
            int j = 1;
            FolderCollection folders = Folders;
            foreach (Folder subfolder in folders) {
                string subdirName = dirName + "\\folder" + j;
                // The subdirectory must exist before the recursive call writes item and folder.xml
                // files into it.
                Directory.CreateDirectory(subdirName);
                subfolder.ExportFolder(subdirName);
                subfolder.Dispose();
                j++;
            }
            folders.Dispose();
        }

        /// <summary>
        /// Exports this folder and everything below it into one cabinet file. The temporary tree is
        /// built first and then packed; the true flag asks BuildCab to remove the temporary
        /// directory.
        /// </summary>
        public void ExportFolderToCabFile(string fn) {
            //
            // create .cab from folder structure on disk
            //
            string tempDirName = Utils.MakeEmptyTempDir();
            ExportFolder(tempDirName);
            Utils.BuildCab(fn, tempDirName, true);  // cleanup
        }

        #region XML Folder Import

        /// <summary>
        /// Returns false for property tags in the listed set, matched on the upper 16 bits so every
        /// type variant of a listed tag is rejected. ApplyXmlProperty skips these on import, and
        /// they include the display-name tag 0x3001. Add a tag here to keep it from being restored.
        /// </summary>
        private bool PropIsWritable(uint propId) {
            bool writable = true;
            uint t = propId >> 16;
            switch (t) {
                case 0x0E08:
                case 0x0E09:
                case 0x0FF4:
                case 0x0FF7:
                case 0x0FF8:
                case 0x0FF9:
                case 0x0FFA:
                case 0x0FFB:
                case 0x0FFE:
                case 0x0FFF:
                case 0x3001:
                case 0x300B:
                case 0x340D:
                case 0x340F:
                case 0x3414:
                case 0x3601:
                case 0x3602:
                case 0x3603:
                case 0x360A:
                case 0x360E:
                case 0x360F:
                case 0x3610:
                case 0x3900:
                case 0x65E2:
                case 0x65E3:
                case 0x6638:
                case 0x6639:
                case 0x663A:
                    writable = false;
                    break;
            }
            return writable;
        }

        /// <summary>
        /// Reads len bytes from hex pairs spaced three characters apart, for example "0A 1F FF"
        /// gives {0x0A, 0x1F, 0xFF}. The string must hold at least len*3-1 characters, or Substring
        /// throws, which the caller catches.
        /// </summary>
        private byte[] ParseBinaryString(int len, string strValue) {
            byte[] buf = new byte[len];
            for (int i = 0; i < len; i++) {
                string val = strValue.Substring(i * 3, 2);
                byte b = byte.Parse(val, System.Globalization.NumberStyles.AllowHexSpecifier);
                buf[i] = b;
            }
            return buf;
        }

        /// <summary>
        /// For example, 1440 minutes gives 1601-01-02.
        /// </summary>
        private DateTime ConvertRawDate(int minsSince1601) {
            DateTime baseDate = new DateTime(1601,1,1);
            baseDate = baseDate.AddMinutes(minsSince1601);
            return baseDate;
        }

        /// <summary>
        /// Expects "high,low": two unsigned 32-bit decimals forming a 64-bit count of
        /// 100-nanosecond ticks since 1601-01-01. For example, "0,10000000" is 1601-01-01 00:00:01.
        /// A missing comma makes pos -1 and Substring throws; the caller catches this.
        /// </summary>
        private DateTime ParseDate(string strValue) {
            int pos = strValue.IndexOf(",");
            string hi = strValue.Substring(0, pos);
            string lo = strValue.Substring(pos + 1);
            ulong ullo = (ulong)uint.Parse(lo);
            ulong ulhi = (ulong)uint.Parse(hi);
            ulong tm = (ulhi << 32) | ullo;
            DateTime baseDate = new DateTime(1601,1,1);
            baseDate = baseDate.AddTicks((long)tm);
            return baseDate;
        }

        /// <summary>
        /// Applies property value read from XML folder export.
        /// </summary>
        /// <param name="xe">XmlElement</param>
        private void ApplyXmlProperty(System.Xml.XmlElement xe) {
            //
            // set property
            //
            string pid = xe.Attributes["id"].Value;
            // Any parse or SetProperty failure is caught below and only logged, so one bad
            // property never stops the import of the rest.
            try {
                // The id attribute is expected as "0x" followed by hex digits; the first two
                // characters are dropped without checking.
                uint id = uint.Parse(pid.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier);
                if (PropIsWritable(id)) {
                    // The low 16 bits of a tag hold its property type, and they choose how the
                    // text is parsed.
                    uint idpt = id & 0xffff;
                    string strValue = xe.InnerText;
                    switch (idpt) {
                        case (uint)PropType.IntProp:
                            int intValue = int.Parse(strValue);
                            SetProperty(id, intValue);
                            break;
                        case (uint)PropType.BooleanProp:
                            bool boolValue = bool.Parse(strValue);
                            SetProperty(id, boolValue);
                            break;
                        case (uint)PropType.StringProp:
                            SetProperty(id, strValue);
                            break;
                        case (uint)PropType.UnicodeProp:
                           SetProperty(id, strValue);
                            break;
                        case (uint)PropType.DateTimeProp:
                            DateTime dtValue =  ParseDate(strValue);
                            SetProperty(id, dtValue);
                            break;
                        case (uint)PropType.BinaryProp:
                            // Binary values carry their byte count in a separate len attribute. A
                            // missing attribute throws here and the property is skipped.
                            int len = int.Parse(xe.Attributes["len"].Value);
                            byte[] value = ParseBinaryString(len, strValue);
                            SetProperty(id, value);
                            break;                    
                        default:
                            Debug.WriteLine("** Skipping unsupported folder property: "+pid);
                            break;
                    }
                }
            }
            catch (Exception) {
                    Debug.WriteLine("** Error writing folder property: "+pid);
            }
        }

        /// <summary>
        /// Builds a new subfolder of this folder from a folder.xml file. The container class picks
        /// the folder type, the display name is used unless newFolderName is given, and then every
        /// prop element is applied. The folder is created first so the properties land on the new
        /// folder.
        /// </summary>
        private Folder CreateSubfolderFromXML(string fn, string newFolderName) {
            //
            // 1. determine folder/item type from folder.xml file  (<prop id="0x3613001e">)
            //
            string folderClass = "IPF.Note";
            System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
            // With no resolver, loading the file does not fetch external entities or DTDs.
            xd.XmlResolver = null;
            xd.Load(fn);
            System.Xml.XmlNode xn = xd.SelectSingleNode("//*[@id='0x3613001e']");
            if (xn != null) {
                folderClass = xn.InnerText;
            }
            //
            // read "display name" aka PR_DISPLAY_NAME property
            //
            if (newFolderName == null) {
                // If folder.xml has no display name either, null is passed to Folders.Add.
                xn = xd.SelectSingleNode("//*[@id='0x3001001e']");
                if (xn != null) {
                    newFolderName = xn.InnerText;
                }
            }
            //
            // 2. create subfolder
            //

            // folder class -> folder type
            FolderType subFolderType = GetFolderType(folderClass);
            // Add sets and saves the container class from the type. The imported container class
            // may then overwrite it through ApplyXmlProperty, since its tag is writable.
            Folder subfolder = Folders.Add(newFolderName, subFolderType);
            //
            // 3. apply properties
            //
            Debug.WriteLine("---- starting property import on folder ----");
            foreach (System.Xml.XmlElement xe in xd.GetElementsByTagName("prop")) {
                subfolder.ApplyXmlProperty(xe);
            }
            subfolder.SaveChanges();

            return subfolder;
        }

        /// <summary>
        /// Map Folder.xml type name to FolderType enum value.
        /// </summary>
        /// <param name="ft">Folder.xml folder type</param>
        /// <returns>FolderType enum</returns>
        private FolderType GetFolderType(string ft) {
            FolderType ret = FolderType.Mail;
            if (ft == "IPF.Note" || ft == "IPF.Post") {
                ret = FolderType.Mail;
            } else if (ft == "IPF.Appointment") {
                ret = FolderType.Calendar;
            } else if (ft == "IPF.Contact") {
                ret = FolderType.Contact;
            } else if (ft == "IPF.Task") {
                ret = FolderType.Task;
            }
            return ret;
        }

        /// <summary>
        /// Imports every item*.msg file in dirName into this folder, then makes one subfolder for
        /// each subdirectory, whatever its name. Each subdirectory must contain a folder.xml, or
        /// the XML load throws. GetFiles and GetDirectories give no guaranteed order, so export
        /// numbering is not kept.
        /// </summary>
        private void ImportFolderContents(string dirName) {
            //
            // import *.msg -> items
            //
            DirectoryInfo di = new DirectoryInfo(dirName);

            FileInfo[] msgFileNames = di.GetFiles("item*.msg");
            foreach (FileInfo fi in msgFileNames) {
                ImportItemFromDocFile(fi.FullName).Dispose();
            }
            //
            // folder[n]  -> subfolders
            //
            DirectoryInfo[] dirs = di.GetDirectories();
            foreach(DirectoryInfo d in dirs) {
                string folderXmlPath = d.FullName+"\\folder.xml";
                Folder f = CreateSubfolderFromXML(folderXmlPath, null);
                f.ImportFolderContents(d.FullName);
                f.Dispose();
            }
        }

        #endregion XML Folder Import

        /// <summary>
        /// Import a Folder from a .cab
        /// </summary>
        /// <param name="fn">folder file name/path</param>
        /// <returns>a new Folder representing the folder that was just added</returns>
        public Folder ImportFolderFromCabFile(string fn, string newFolderName) {
            //
            // 1. expand cab into temp dir
            //
            string tempDirName = Utils.MakeEmptyTempDir();
            // The true flag is passed to ExpandCab as a cleanup option. The imported files are
            // read from tempDirName afterwards, so this only works if that option leaves the
            // expanded files in place.
            Utils.ExpandCab(fn, tempDirName, true); // cleanup
            //
            // 2. read folder.xml child object to create the folder
            //
            string folderXmlName = tempDirName + "\\folder.xml";
            // A null newFolderName keeps the name stored in the archive's folder.xml.
            Folder newSubfolder = CreateSubfolderFromXML(folderXmlName, newFolderName);
            //
            // 3. recursively import folder contents
            //
            newSubfolder.ImportFolderContents(tempDirName);
            return newSubfolder;
        }

        /// <summary>
        /// Import an Item (.msg) from a Doc file.
        /// </summary>
        /// <param name="fn">.msg file (Docfile) name to import.</param>
        /// <returns>A new Item object.</returns>
        public Item ImportItemFromDocFile(string fn) {
            IntPtr hResult;
            int hr = FlatMAPI.ImportItemFromDocFile(hFolder, fn, out hResult);
            HrCheck(hr, "importing folder item from Doc file");

			// The wrapper type is chosen by Item.CreateItemWrapper from the new item's handle.
            return Item.CreateItemWrapper(store, hResult);
        }

		/// <summary>
		/// Gets an Item Collection for the folder.  To access the actual items you can use the ItemEnumerator.
		/// </summary>
		/// <returns>An Item Collection of all the items contained within the folder.</returns>
		public ItemCollection GetItems() 	{
			ItemCollection items = null;
            IntPtr hResultTable = IntPtr.Zero;
			// A zero restriction with no column list selects all items with the provider's default
			// columns.
			int hr = FlatMAPI.GetItems(hFolder, IntPtr.Zero, 0, null, out hResultTable);
			HrCheck(hr, "Getting folder items");
			items = new ItemCollection(store, this, hResultTable);
			return (items);
		}

        /// <summary>
        /// Gets an Item Collection for the folder.  To access the actual items you can use the ItemEnumerator.
        /// </summary>
        /// <returns>An Item Collection of all the items contained within the folder.</returns>
        public ItemCollection GetItems(params uint[] propIds)
        {
            ItemCollection items = null;
            IntPtr hResultTable = IntPtr.Zero;
            // propIds must not be null, because its Length is read. An empty params call passes 0
            // columns, the same as GetItems().
            int hr = FlatMAPI.GetItems(hFolder, IntPtr.Zero, propIds.Length, propIds, out hResultTable);
            HrCheck(hr, "Getting folder items");
            items = new ItemCollection(store, this, hResultTable);
            return (items);
        }

        /// <summary>
        /// Gets items of a particular type.  You can also use a filter to pull the exact subset of data that you want.  Filters are also safer than using regular expressions.
        /// </summary>
        /// <param name="itemType">The type of items to return.  Unknown returns the items whose message class matches none of the known item types.</param>
        /// <returns>Returns an Item Collection with a subset of items from the origional folder.</returns>
        public FilteredItemCollection GetItems(ItemType itemType) {
            FilteredItemCollection items = null;
            IntPtr hResultTable = IntPtr.Zero;
            Filter f = null;
            // Unknown has no class of its own, so it is built as AND of NOT(substring match) over
            // every known class name. An item matches only if its class contains none of them.
            if (itemType == ItemType.Unknown) {
                // find all the message class types EXCEPT the ones with filters
                string[] mcnames = Item.ItemTypeNames;
                int mcCount = mcnames.Length;
                Filter[] fs = new Filter[mcCount];
                int i = 0;
                foreach(string s in mcnames) {
                    // Case-insensitive substring match, so a class that only contains a known
                    // name, such as a derived class, counts as that type.
                    Filter f0 = Filter.Text(ItemProps.MsgClass, TextMatch.Substring, AnsiFlags.IgnoreCase, s);
                    fs[i++] = Filter.Not(f0);
                }
                f = Filter.And(fs);
            } else {
                string mc = Item.GetMessageClassFromItemType(itemType);
                f = Filter.Text(ItemProps.MsgClass, TextMatch.Substring, AnsiFlags.IgnoreCase, mc);
            }
            // The native restriction is handed to the FilteredItemCollection, which keeps it with
            // the table.
            IntPtr hResrMain = f.MarshalToNative(null);
            int hr = FlatMAPI.GetItems(hFolder, hResrMain, 0, null, out hResultTable);
            HrCheck(hr, "Getting folder items with MsgClass filter");
            items = new FilteredItemCollection(store, this, hResultTable, hResrMain);
            return (items);
        }

        /// <summary>
        /// Gets items of a particular type.  You can also use a filter to pull the exact subset of data that you want.  Filters are also safer than using regular expressions.
        /// </summary>
        /// <param name="itemType">The type of items to return.</param>
        /// <returns>Returns an Item Collection with a subset of items from the origional folder.</returns>
        public FilteredItemCollection GetItems(ItemType itemType, params uint[] propIds) {
            FilteredItemCollection items = null;
            IntPtr hResultTable = IntPtr.Zero;
            string mc = Item.GetMessageClassFromItemType(itemType);
            // Unlike GetItems(ItemType), this overload uses exact equality on the message class,
            // so derived classes do not match, and Unknown gets no special handling.
            Filter f = Filter.Value(ItemProps.MsgClass, PropOp.Eql, mc);
            IntPtr hResrMain = f.MarshalToNative(null);
            int hr = FlatMAPI.GetItems(hFolder, hResrMain, propIds.Length, propIds, out hResultTable);
            HrCheck(hr, "Getting folder items with MsgClass filter");
            items = new FilteredItemCollection(store, this, hResultTable, hResrMain);
            return (items);
        }

        /// <summary>
        /// Gets a collection of items from the folder with a filter applied.
        /// </summary>
        /// <param name="filter">The filter of items that you desire from the folder.</param>
        /// <returns>An Item Collection containing the specified items.</returns>
        public FilteredItemCollection GetItems(Filter filter) {
            FilteredItemCollection items = null;
            IntPtr hResultTable = IntPtr.Zero;
			// The marshalled restriction is kept with the collection, as in the other filtered
			// overloads.
			IntPtr hResrMain = filter.MarshalToNative(null);
			int hr = FlatMAPI.GetItems(hFolder, hResrMain, 0, null, out hResultTable);
			HrCheck(hr, "Getting folder items with filter");
			items = new FilteredItemCollection(store, this, hResultTable, hResrMain);
			return (items);
        }

        /// <summary>
        /// Gets a collection of items from the folder with a filter applied.
        /// </summary>
        /// <param name="filter">The filter of items that you desire from the folder.</param>
        /// <returns>An Item Collection containing the specified items.</returns>
        public FilteredItemCollection GetItems(Filter filter, params uint[] propIds) {
            FilteredItemCollection items = null;
            IntPtr hResultTable = IntPtr.Zero;
			IntPtr hResrMain = filter.MarshalToNative(null);
			int hr = FlatMAPI.GetItems(hFolder, hResrMain, propIds.Length, propIds, out hResultTable);
			HrCheck(hr, "Getting folder items with filter");
			items = new FilteredItemCollection(store, this, hResultTable, hResrMain);
			return (items);
        }

		/// <summary>
		/// Gets all folders from within the folder.
		/// </summary>
		/// <returns>A Folder Collection of all the sub folders.</returns>
        private FolderCollection GetFolders()  {
			FolderCollection folders = null;
            IntPtr hResultTable = IntPtr.Zero;
			int hr = FlatMAPI.GetFolders(hFolder, IntPtr.Zero, out hResultTable);
			HrCheck(hr, "Getting folders");
			folders = new FolderCollection(store, this, hResultTable);
			return (folders);
		}

		/// <summary>
		/// Fetches subfolders based on the filter.
		/// </summary>
		/// <param name="filter">The filter of subfolders that you desire from the folder.</param>
		/// <returns>A Folder Collection containing the specified subfolders.</returns>
		public FilteredFolderCollection GetFolders(Filter filter)
		{
			FilteredFolderCollection folders = null;
            IntPtr hResult = IntPtr.Zero;
			// As in the item overloads, the native restriction is passed to the collection
			// together with the table handle.
			IntPtr hResrMain = filter.MarshalToNative(null);
			int hr = FlatMAPI.GetFolders(hFolder, hResrMain, out hResult);
			HrCheck(hr, "Getting folders with filter");
			folders = new FilteredFolderCollection(store, this, hResult, hResrMain);
			return (folders);
		}

		/// <summary>
		/// Deletes the folder and subfolders/items within it.
		/// </summary>
		public void Delete()
		{
			// The true flag is passed to DeleteFolder. This folder's handle is then closed, so the
			// object is unusable afterwards.
			int hr = FlatMAPI.DeleteFolder(hFolder, true);
			HrCheck(hr, "Deleting a folder");
            this.Dispose();
		}

        /// <summary>
        /// Builds "\\Store\Parent\...\Name" by comparing display names against the root's name, not
        /// entry IDs. A folder sharing the root's name stops the walk early. Each Parent read opens
        /// a new folder object, and none of them are disposed here.
        /// </summary>
        public string GetPathName() {
            string name = "\\\\" + store.Name;
            Folder root = store.RootFolder;
            if (Name == root.Name) return name;
            string pathName = Name;
            // Parent returns null above the root, so the loop ends only when some ancestor's name
            // equals the root name; otherwise it throws.
            for (Folder f = this; f.Parent.Name != root.Name; f = f.Parent) {
                pathName = f.Parent.Name + "\\" + pathName;
            }
            pathName = name + "\\" + pathName;
            return pathName;
        }

		/// <summary>
		/// Saves the changes made to the folder.  This is not always required.  It Depends on the providers.
		/// Example: If you add an item to a folder in Outlook and move the item to a new folder the new folder will also<br></br>
		/// be set with a default class.  If you then repoduce that default class by yourself, it will cause you<br></br>
		/// to have two seperate classes from the same folder.  What this does to you depends on the provider.<br></br><br></br>
		/// This is slightly better on Exchange and does not have this particular issue, but still requires that you mimic the folder class.
		/// </summary>
		public void SaveChanges()
		{
			int hr = FlatMAPI.SaveChanges(hFolder);
			HrCheck(hr, "Saving changes");
		}

		#endregion Method Calls
    }

    /// <summary>
    /// A collection of Folders in a filtered view.
    /// </summary>
	public class FilteredFolderCollection : IEnumerable, IDisposable {
        protected Store store;
        protected Folder parent;
        protected IntPtr hFolderTable;
        protected IntPtr hFilter;

		/// <summary>
		/// Takes ownership of hFolderTable, which Dispose closes.
		/// </summary>
		public FilteredFolderCollection(Store store, Folder parent, IntPtr hFolderTable, IntPtr hFilter = default) {
			this.store = store;
			this.parent = parent;
			this.hFolderTable = hFolderTable;
			this.hFilter = hFilter;
		}

		/// <summary>
		/// Gets how many folders are contained within this filtered view.
		/// </summary>
		public int Count
		{
			get { return (GetCount()); }
		}

		/// <summary>
		/// Gets the parent folder that this folder belongs to.
		/// </summary>
		public Folder Parent
		{
			get { return (parent); }
		}

		/// <summary>
		/// Gets the current session this folder collection originated from.
		/// </summary>
		public Session Session
		{
			get { return (store.session); }
		}

		/// <summary>
		/// Gets the current store this folder collection originated from.
		/// </summary>
		public Store Store
		{
			get	{ return (store); }
		}

		/// <summary>
		/// Allows direct access to the folders contained inside the filtered view by their reference key.
		/// </summary>
		public Folder this[int index]
		{
			// index is a row position in the filtered table.
			get { return (GetItem(index)); }
		}

        /// <summary>
        /// Allows direct access to the folders contained inside the filtered view by name.
        /// </summary>
        public Folder this[string name] {
            get { return Find(name); }
        }

        public void Dispose() {
            if (hFolderTable != IntPtr.Zero) {
                int hr = FlatMAPI.CloseTable(hFolderTable);
                PropertyBag.HrCheck(hr, "Closing folders");
                hFolderTable = IntPtr.Zero;
            }
        }

		/// <summary>
		/// Enumerator for the folder collection.
		/// </summary>
		/// <returns>A folder enumerator object.</returns>
		public IEnumerator GetEnumerator()
		{
            IntPtr hResultTable;
			// Enumeration opens a fresh hierarchy table on the parent with the collection's
			// filter, so foreach lists the same subfolders as Count, the indexer and Find.
			int hr = FlatMAPI.GetFolders(parent.hFolder, hFilter, out hResultTable);
			PropertyBag.HrCheck(hr, "Getting folder enumerator");
			return (new FolderEnumerator(store, hResultTable));
		}

		/// <summary>
		/// Only available on filtered collections.
		/// </summary>
		/// <returns>The collection count if the provider supports it, if not will return -1.</returns>
		private int GetCount()
		{
			int count;
            // Provider-dependent; per the doc above, -1 when counting is unsupported.
            int hr = FlatMAPI.GetItemCount(hFolderTable, out count);
            PropertyBag.HrCheck(hr, "Getting folders count");
			return (count);
		}

		/// <summary>
		/// Only available on filtered collections.  Allows you access to any folder in any order by giving it a reference key.
		/// </summary>
		/// <param name="index">The reference key for the folder you wish to retrieve.</param>
		/// <returns>The folder identified by the key.</returns>
		private Folder GetItem(int index)
		{
            IntPtr hResult;
			int hr = FlatMAPI.GetItemByIndex(hFolderTable, index, out hResult);
			PropertyBag.HrCheck(hr, "Getting folder by index="+index);
			// Each call returns a new Folder that the caller must dispose.
			return (new Folder(store, hResult));
		}

        /// <summary>
        /// Case-insensitive, first match wins. It rewinds the table first, so it shares the table's
        /// cursor with other uses. Non-matching handles are closed here; the returned folder
        /// belongs to the caller.
        /// </summary>
        public Folder Find(string name) {
            int hr = FlatMAPI.ResetTable(hFolderTable);
            PropertyBag.HrCheck(hr, "Resetting folders");
            while (true) {
                IntPtr hFolder;
                hr = FlatMAPI.GetNextItem(hFolderTable, out hFolder);
                // Either an error or a zero handle ends the scan, so a native failure looks the
                // same as "not found".
                if (hr != 0 || hFolder == IntPtr.Zero) break;
                Folder f = new Folder(store, hFolder);
                if (String.Compare(f.Name, name, true) == 0) return f;
                FlatMAPI.ClosePropBag(hFolder);
            }
            return null;
        }
    }

    public class FolderCollection : FilteredFolderCollection
    {
        public FolderCollection(Store store, Folder parent, IntPtr hFolderTable)
            : base(store, parent, hFolderTable)
        {
        }

        /// <summary>
        /// Add a new folder to the the parent folder. If the parent folder has a container class it must be mimicked when creating a new folder.
        /// </summary>
        /// <param name="name">The name of the folder as it will appear.</param>
        /// <param name="type">The type of folder that it will be.</param>
        /// <returns>The new folder.</returns>
        public Folder Add(string name, FolderType type)
        {
			Folder folder = null;
            IntPtr hResult;
			// New folders are created under the collection's parent, not inside the filtered
			// table.
			int hr = FlatMAPI.AddFolder(parent.hFolder, name, out hResult);
            PropertyBag.HrCheck(hr, "Adding a new folder");
			folder = new Folder(store, hResult);
			string mcStr = Item.GetMessageClassFromFolderType(type);
			// The container class is set and saved at once so the new folder gets its type even if
			// the caller never saves it.
			folder.ContainerClass = mcStr;
			folder.SaveChanges();
			return (folder);
        }

		/// <summary>
		/// Remove/Delete speicfied subfolder.
		/// </summary>
		/// <param name="subFolder">The Sub Folder to be deleted.</param>
		/// <returns>True if the folder was deleted, false if otherwise.</returns>
		public bool Remove(Folder subFolder)
		{
			// Always true; a failed delete throws from HrCheck, not a false return.
			subFolder.Delete();
			return true;
		}

		/// <summary>
		/// Removes subfolder based on its name..
		/// </summary>
		/// <param name="name">Name of the sub folder to remove/delete.</param>
		/// <returns>True if the folder was deleted, false if otherwise.</returns>
		public bool Remove(string name)
		{
			// Reading parent.Folders opens a new table that is not disposed here.
			Folder subFolder = parent.Folders.Find(name);
            if (subFolder == null) return false;  // not found

            subFolder.Delete();
            return true;
		}
	}

    /// <summary>
    /// The folder enumerator object.
    /// </summary>
	public class FolderEnumerator : IEnumerator, IDisposable {
        protected Store store;
        protected IntPtr hFolderTable;

		public object Current
		{
			get { return GetCurrent(); }
		}

		/// <summary>
		/// Handle from the last successful MoveNext. Current wraps it in a new Folder on each read,
		/// so every read of Current makes a separate owner of the same handle.
		/// </summary>
		IntPtr hCurrentFolder = IntPtr.Zero;

		public FolderEnumerator(Store store, IntPtr hFolderTable)
		{
			this.store = store;
			this.hFolderTable = hFolderTable;
		}

        public void Dispose() {
            if (hFolderTable != IntPtr.Zero) {
                int hr = FlatMAPI.CloseTable(hFolderTable);
                PropertyBag.HrCheck(hr, "Closing folder enumerator");
                hFolderTable = IntPtr.Zero;
            }
        }

		/// <summary>
		/// Gets the current folder based on the enumerator position.  Allows you to iterate<br></br>
		/// through the folder collection.
		/// </summary>
		/// <returns>A Folder object.</returns>
		private object GetCurrent()
		{
			Folder folder = null;
			if (hCurrentFolder != IntPtr.Zero)
			{
				folder = new Folder(store, hCurrentFolder);
			}
			return (folder);
		}

		/// <summary>
		/// Accepted method of IEnumerator for determining if<br></br>
		/// another record is in the enumerator.
		/// </summary>
		/// <returns>True if there is another folder found, false if not.</returns>
		public bool MoveNext()
		{
			bool hasNext = false;
            IntPtr hResult;
			// Any error ends enumeration as if the table were exhausted; no exception is raised.
			int hr = FlatMAPI.GetNextItem(hFolderTable, out hResult);
			if (hr == 0)
			{
				hCurrentFolder = hResult;
				hasNext = (hCurrentFolder != IntPtr.Zero);
			}
			return (hasNext);
		}

		/// <summary>
		/// Reset the enumerator position.
		/// </summary>
		public void Reset()
		{
			int hr = FlatMAPI.ResetTable(hFolderTable);
			PropertyBag.HrCheck(hr, "Resetting folders");
		}
	}
}
