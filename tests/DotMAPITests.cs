/*
 * Tests the mail library against a profile set up in the current user's registry and a spool
 * folder named by an environment variable. Every test first goes through LogOn, which writes the
 * profile key and the variable and only then builds and logs on a Session. Tests create folders
 * and items with unique names, check what they read back, and delete what they made. Sending mail
 * writes .eml files into the spool folder, which the sending test reads and then removes. Named
 * properties are set in the Ours set. Filters are built from the property tag constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DotMAPI;
using Microsoft.Win32;
using Xunit;

// The sidebar tests set the same mail profile key and spool folder, so these run in their collection.
[Collection("Test collection for BrowserTests")]
public class DotMAPITests
{
    /// <summary>
    /// Internal so that other test classes in the assembly can reach the same profile key.
    /// </summary>
    internal const string ProfilesKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";
    const string Profile = "DotMAPITests";
    /// <summary>
    /// Made once per run under the temp folder. The random suffix keeps the spooled files of
    /// different runs apart.
    /// </summary>
    static readonly string Spool = Path.Combine(Path.GetTempPath(), "dotmapi-spool-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The property set the tests use for their own named properties such as "Amount" and "Colour".
    /// </summary>
    static readonly Guid Ours = new Guid("6ED8DA90-450B-101B-98DA-00AA003F1305");
    static readonly Guid Common = new Guid("00062008-0000-0000-C000-000000000046");
    /// <summary>
    /// Property tags used by filters and by PropIds checks; each is named after what the tests put
    /// in it.
    /// </summary>
    const uint Name = 0x3001001E, Subject = 0x0037001E, Email = 0x3003001E;

    // A machine with a mail profile has the profile's key and names it as DefaultProfile.
    static Session LogOn()
    {
        // CreateSubKey opens an existing key as well, so calling LogOn from every test is
        // harmless.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProfilesKey))
        {
            key.CreateSubKey(Profile).Close();
            key.SetValue("DefaultProfile", Profile);
        }
        // Set before the Session is built, so the spool folder is known by the time mail is sent.
        Environment.SetEnvironmentVariable("FLATMAPI_SPOOL", Spool);
        Session session = new Session();
        session.LogOn();
        return session;
    }

    /// <summary>
    /// Appends eight hex characters, for example "Project 1a2b3c4d", so names never clash with
    /// leftovers from an earlier failed run.
    /// </summary>
    static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

    [Fact]
    public void SessionLogsOnAndOffAndRejectsAnUnknownProfile()
    {
        Session session = LogOn();
        // Logging on gives a non-zero session handle, and LogOff resets it to zero.
        Assert.NotEqual(IntPtr.Zero, session.hSession);
        Assert.NotNull(session.DefaultStore);
        session.LogOff();
        Assert.Equal(IntPtr.Zero, session.hSession);
        session.Dispose();

        using (Session other = new Session())
        {
            // A profile name absent from the registry makes LogOn throw MapiLogonFailedException
            // instead of returning.
            Assert.Throws<MapiLogonFailedException>(() => other.LogOn(IntPtr.Zero, "No Such Profile", null, LogOnFlags.NewSession));
        }
    }

    [Fact]
    public void StoresListFindAndOpenTheDefaultStore()
    {
        using (Session session = LogOn())
        {
            Store def = session.DefaultStore;
            session.SetSkipOverBadEntryIdRowsOption(true);
            StoreCollection stores = session.Stores;
            // The test profile holds exactly one store, which must be the default.
            Assert.Equal(1, stores.Count);
            Assert.Equal(def.Name, stores[0].Name);
            Assert.True(stores[def.Name].IsDefault);
            // The name indexer returns null for a missing store rather than throwing.
            Assert.Null(stores["No Such Store"]);
            int seen = 0;
            foreach (Store store in stores)
            {
                // The enumerator yields a Store equal to the default one, and the count check
                // below proves it yields only that one.
                Assert.True(store.Equals(def));
                seen++;
            }
            Assert.Equal(1, seen);
            Assert.True(session.OpenStore(def.EntryId).IsDefault);
            // The profile has no public folders, so asking for their root throws.
            Assert.Throws<MapiException>(() => session.GetPublicFolderRoot());
        }
    }

    [Fact]
    public void FoldersAreCreatedFoundCopiedMovedAndDeleted()
    {
        using (Session session = LogOn())
        {
            Folder inbox = session.GetInbox();
            Assert.Equal("Inbox", inbox.Name);
            Assert.Equal("Outbox", session.GetOutbox().Name);
            Assert.Equal("Sent Items", session.GetSent().Name);
            Assert.Equal("Deleted Items", session.GetDeleted().Name);
            string rootName = session.GetRoot().Name;

            string name = Unique("Project");
            // Created with the task type, so its container class reads back as "IPF.Task".
            Folder folder = inbox.Folders.Add(name, FolderType.Task);
            folder.Description = "work";
            // Setting Description adds that tag to the folder's PropIds.
            Assert.Contains(0x3004001Eu, folder.PropIds);
            Assert.Equal("IPF.Task", session.GetFolder("Inbox\\" + name).ContainerClass);
            // With true as the second argument the name is found below the top level. Without it,
            // a name that exists only under Inbox gives null.
            Assert.Equal("work", session.GetFolder(name, true).Description);
            Assert.Null(session.GetFolder(name));
            Assert.Equal("Inbox", folder.Parent.Name);
            Assert.Equal("work", session.OpenFolder(folder.EntryId).Description);
            Assert.Null(session.GetRoot().Parent);
            // The path starts with two backslashes and the store name, for example
            // "\\Store\Inbox\Project 1a2b3c4d".
            Assert.Equal("\\\\" + session.DefaultStore.Name + "\\Inbox\\" + name, folder.GetPathName());
            Assert.NotEqual(rootName, folder.Name);

            folder.Folders.Add("Child", FolderType.Mail);
            Assert.True(folder.HasSubFolders);
            // The copy includes subfolders, so "Child" appears under the copy in Deleted Items.
            folder.CopyToFolder(session.GetDeleted());
            Assert.NotNull(session.GetFolder("Deleted Items\\" + name + "\\Child"));
            // Moving updates the same Folder object's Parent, and the folder leaves Inbox.
            folder.MoveToFolder(session.GetOutbox());
            Assert.Equal("Outbox", folder.Parent.Name);
            Assert.Null(inbox.Folders.Find(name));
            // Copying a folder into its own child throws.
            Assert.Throws<MapiException>(() => folder.CopyToFolder(session.GetFolder("Outbox\\" + name + "\\Child")));

            // Remove reports whether something was removed: true the first time, false once
            // "Child" is gone.
            Assert.True(folder.Folders.Remove("Child"));
            Assert.False(folder.Folders.Remove("Child"));
            folder.Delete();
            Assert.Null(session.GetOutbox().Folders.Find(name));
            // This removes the copy made earlier by CopyToFolder.
            Assert.True(session.GetDeleted().Folders.Remove(name));
        }
    }

    [Fact]
    public void ItemsOfEveryKindKeepTheirPropertiesAndMove()
    {
        using (Session session = LogOn())
        {
            Folder folder = session.GetInbox().Folders.Add(Unique("Items"), FolderType.Mail);
            // The order must match the ItemType values 0 to 7, since each index is cast to
            // ItemType below.
            Type[] wrappers = { typeof(MailItem), typeof(AppointmentItem), typeof(ContactItem), typeof(TaskItem),
                typeof(JournalItem), typeof(NoteItem), typeof(PostItem), typeof(DistListItem) };
            for (int i = 0; i < wrappers.Length; i++)
            {
                // Add returns the wrapper class matching the type, for example index 5 gives a
                // NoteItem.
                Item added = folder.Items.Add((ItemType)i);
                Assert.IsType(wrappers[i], added);
                added.Subject = "item " + i;
                added.SaveChanges();
            }
            ItemCollection items = folder.Items;
            Assert.Equal(wrappers.Length, items.Count);
            // Items come back in the order they were added, so index 5 is still the note.
            Assert.IsType<NoteItem>(items[5]);
            int seen = 0;
            foreach (Item item in items)
                Assert.Equal("item " + seen++, item.Subject);
            Assert.Equal(wrappers.Length, seen);
            Assert.Null(items.Find("no such subject"));
            PostItem post = (PostItem)items.Find("item 6");
            post.HTMLBody = "<p>café</p>";
            Assert.Equal("<p>café</p>", post.HTMLBody);

            DateTime start = new DateTime(2026, 3, 4, 9, 30, 0);
            AppointmentItem meeting = (AppointmentItem)folder.Items.Find("item 1");
            meeting.Location = "Room 12";
            meeting.Start = start;
            meeting.AllDayEvent = true;
            meeting.Duration = 45;
            meeting.ConversationIndex = new byte[] { 1, 2, 3 };
            meeting.SaveChanges();
            // Reopening by EntryId reads the saved values from the store, not from the object that
            // set them.
            AppointmentItem opened = (AppointmentItem)session.OpenItem(meeting.EntryId);
            // The reopened item shares the very Store object the session holds, not an equal copy.
            Assert.Same(session.DefaultStore, opened.Store);
            Assert.Equal("Room 12", opened.Location);
            Assert.Equal(start, opened.Start);
            Assert.True(opened.AllDayEvent);
            Assert.Equal(45, opened.Duration);
            Assert.Equal(new byte[] { 1, 2, 3 }, opened.ConversationIndex);
            // An application time is an OLE automation date: a double count of days.
            var blocks = new List<IntPtr>();
            // The allocations listed in blocks are freed after the value is read.
            IntPtr appTime = PropValWriter.MarshalToNative(start, 0x80000007u, blocks);
            PropValReader.GetPropValObj(appTime, 0, false, out object back);
            // The double is read at offset 8 of the native block. For 9:30 its fraction is 9.5/24
            // ≈ 0.3958, and reading the block back gives the same DateTime.
            Assert.Equal(new object[] { start.ToOADate(), start }, new[] { BitConverter.Int64BitsToDouble(Marshal.ReadInt64(appTime, 8)), back });
            blocks.ForEach(Marshal.FreeHGlobal);
            Assert.Equal(folder.Name, opened.Parent.Name);

            opened.CopyToFolder(session.GetDeleted());
            Assert.Equal(start, ((AppointmentItem)session.GetDeleted().Items.Find("item 1")).Start);
            opened.MoveToFolder(session.GetOutbox());
            Assert.Equal("Outbox", opened.Parent.Name);
            // The move took one item out of the original folder: eight added, seven left.
            Assert.Equal(wrappers.Length - 1, folder.Items.Count);
            opened.Delete();
            // After Delete, opening the stale EntryId throws.
            Assert.Throws<MapiException>(() => session.OpenItem(meeting.EntryId));
            folder.Delete();
        }
    }

    [Fact]
    public void MailIsSentToSentItemsAndTheSpool()
    {
        using (Session session = LogOn())
        {
            string subject = Unique("Summary");
            MailItem mail = session.NewMailItem();
            mail.Subject = subject;
            mail.HTMLBody = "<p>résultats</p>";
            RecipientList recipients = new RecipientList(session);
            recipients.AddTo("ann@example.com");
            recipients.AddCc("bob@example.com");
            recipients.AddBcc("cy@example.com");
            // false and null are passed to ResolveNames; the three plain SMTP addresses are then
            // expected to come back resolved.
            recipients.ResolveNames(false, null);
            mail.SetRecipients(recipients);
            mail.VotingResponse = "Yes";
            mail.SaveChanges();
            Assert.False(mail.Sent);
            Assert.Equal("Yes", mail.GetProperty(Common, 0x8524u));   // PidLidVerbResponse
            Assert.Equal(new[] { "ann@example.com", "bob@example.com", "cy@example.com" }, new[] { mail.To, mail.Cc, mail.Bcc });

            RecipientList stored = mail.GetRecipients();
            Assert.Equal(3, stored.Count);
            Assert.Equal(RecipientType.Cc, stored[1].RecipientType);
            Assert.Equal("bob@example.com", stored[1].EmailAddress);
            Assert.Equal("SMTP", stored[1].AddressType);
            Assert.True(stored[1].Resolved);

            // Sending marks the mail Sent but not Submitted, puts a copy in Sent Items, leaves
            // none in the Outbox and writes an .eml file to the spool.
            mail.Send();
            Assert.True(mail.Sent);
            Assert.False(mail.Submitted);
            Assert.Equal("<p>résultats</p>", ((MailItem)session.GetSent().Items.Find(subject)).HTMLBody);
            Assert.Null(session.GetOutbox().Items.Find(subject));
            string spooled = null;
            // Several files may be in the spool, so the one whose text holds this test's unique
            // subject is picked.
            foreach (string file in Directory.GetFiles(Spool, "*.eml"))
                if (File.ReadAllText(file).Contains("Subject: " + subject))
                    spooled = File.ReadAllText(file);
            Assert.Contains("To: ann@example.com", spooled);
            Assert.Contains("Bcc: cy@example.com", spooled);
            Assert.Contains("<p>résultats</p>", spooled);
            // Removes the spool folder so files from this run do not stay behind.
            Directory.Delete(Spool, true);

            RecipientList unknown = new RecipientList(session);
            unknown.AddTo("nobody");
            // A bare name that matches no address-book entry makes ResolveNames throw.
            Assert.Throws<MapiException>(() => unknown.ResolveNames(false, null));
        }
    }

    [Fact]
    public void ContactPropertiesKeepTheirOwnTags()
    {
        using (Session session = LogOn())
        {
            ContactItem contact = (ContactItem)session.GetInbox().Items.Add(ItemType.Contact);
            DateTime anniversary = new DateTime(2001, 6, 2);
            contact.Initials = "AB";
            // Each setter is checked against all the others in one array, so two properties
            // sharing a tag would show up as a mismatch.
            contact.GovermentIDNumber = "123";
            contact.Language = "fr";
            contact.Location = "Lyon";
            contact.OrgIDNumber = "O-7";
            contact.ReferredBy = "Cy";
            contact.Gender = Gender.Female;
            contact.WeddingAnniversary = anniversary;
            contact.Hobbies = new[] { "chess" };
            Assert.Equal(new[] { "AB", "123", "fr", "Lyon", "O-7", "Cy" },
                new[] { contact.Initials, contact.GovermentIDNumber, contact.Language, contact.Location, contact.OrgIDNumber, contact.ReferredBy });
            Assert.Equal(Gender.Female, contact.Gender);
            // Reading by raw tag checks that the properties are stored under these tags.
            Assert.Equal(anniversary, contact.GetProperty(0x3A410040));   // PR_WEDDING_ANNIVERSARY
            Assert.Equal(new[] { "chess" }, (string[])contact.GetProperty(0x3A43101E)); // PR_HOBBIES
            contact.Delete();
        }
    }

    [Fact]
    public void AppointmentWithAttendeesNamesItsOrganizer()
    {
        using (Session session = LogOn())
        {
            AppointmentItem meeting = (AppointmentItem)session.GetInbox().Items.Add(ItemType.Appointment);
            // The organizer is read from this property rather than from the recipients.
            meeting.SetProperty(0x0042001Eu, "Dana");   // PR_SENT_REPRESENTING_NAME
            RecipientList attendees = new RecipientList(session);
            attendees.AddTo("ann@example.com");
            attendees.AddBcc("room@example.com");
            attendees.ResolveNames(false, null);
            meeting.SetRecipients(attendees);
            Assert.Equal("Dana", meeting.Organizer);
            // A Bcc attendee is reported as a resource.
            Assert.Equal("room@example.com", meeting.Resources);
            meeting.Delete();
        }
    }

    [Fact]
    public void AttachmentsAreAddedFoundSavedAndRemoved()
    {
        using (Session session = LogOn())
        {
            // Seed 1 gives the same 70000 bytes on every run.
            byte[] bytes = new byte[70000];
            new Random(1).NextBytes(bytes);
            string fn = Path.GetTempFileName();
            File.WriteAllBytes(fn, bytes);
            MailItem mail = session.NewMailItem();
            mail.Subject = Unique("Attached");
            Attachment first = mail.Attachments.Add(fn);
            // An attachment added from a file has position -1, and its Size is larger than the
            // file's byte count.
            Assert.Equal(new object[] { Path.GetFileName(fn), -1, true }, new object[] { first.FileName, first.Position, first.Size > bytes.Length });
            // Given position 7 and the name "second", so it can be found by name below.
            mail.Attachments.Add(fn, AttachType.ByValue, 7, "second").SaveChanges();
            AttachmentCollection attachments = mail.Attachments;
            Assert.Equal(7, attachments["second"].Position);
            Assert.Equal(mail.Subject, attachments[1].Parent.Subject);
            foreach (Attachment a in attachments)
                Assert.Equal(bytes.Length, a.Contents.Length);
            attachments[1].SaveTo(fn + ".copy");
            Assert.Equal(bytes, File.ReadAllBytes(fn + ".copy"));
            // Of the two attachments exactly one matches this filter.
            Assert.Single(mail.GetAttachments(Filter.Value(0x370B0003, PropOp.Gtr, 0)));
            Assert.True(attachments.Remove("second"));
            Assert.False(attachments.Remove("second"));
            // Removing by object leaves the collection empty, as the fresh Count confirms.
            attachments.Remove(first);
            Assert.Equal(0, mail.Attachments.Count);
            File.Delete(fn);
            File.Delete(fn + ".copy");
        }
    }

    [Fact]
    public void AddressBookHoldsTheUserAndTheContactsAndResolvesNames()
    {
        using (Session session = LogOn())
        {
            Folder contacts = session.GetFolder("Contacts");
            string name = Unique("Dana");
            ContactItem contact = (ContactItem)contacts.Items.Add(ItemType.Contact);
            contact.DisplayName = name;
            contact.EmailAddress = "dana@example.com";
            DistListItem list = (DistListItem)contacts.Items.Add(ItemType.DistributionList);
            list.DisplayName = name + " team";

            AddressListCollection lists = session.AddressLists;
            int seen = 0;
            foreach (AddressList l in lists) seen++;
            // Two lists, the global list and Contacts, both when enumerated and when counted.
            Assert.Equal(new[] { 2, 2 }, new[] { seen, lists.Count });
            Assert.Equal("Global Address List", lists[0].DisplayName);
            Assert.Equal(0, lists["Contacts"].AddressLists.Count);
            ContactEntry user = session.GetCurrentUser();
            EntryCollection gal = session.GetDefaultAddressList().Entries;
            // The global list holds only the current user, so every entry has the user's address.
            foreach (ContactEntry entry in gal)
                Assert.Equal(user.EmailAddress, entry.EmailAddress);
            Assert.Equal(user.EmailAddress, ((ContactEntry)gal[0]).EmailAddress);
            AddressList pab = session.GetPAB();
            Assert.Equal("dana@example.com", ((ContactEntry)pab.GetEntries(EntryType.Contact).Find(name)).EmailAddress);
            Assert.IsType<DistListEntry>(pab.GetEntries(EntryType.DistributionList).Find(name + " team"));
            // A case-blind prefix search with the upper-cased name matches both the contact and "…
            // team", giving 2.
            Assert.Equal(2, pab.GetEntries(Filter.Text(Name, TextMatch.Prefix, AnsiFlags.IgnoreCase, name.ToUpper())).Count);

            RecipientList recipients = new RecipientList(session);
            recipients.AddTo(name.ToLower());
            // Adds an entry from given property values without lookup. The third tag's bytes come
            // back as its EntryId, and non-ASCII names survive.
            recipients.AddEntryWithProps(new[] { Name, Email, 0x0FFF0102u }, new object[] { "Zoë Ångström", "zoe@example.com", new byte[] { 9, 8, 7 } });
            recipients.AddTo("fay@example.com");
            recipients.ResolveNames(false, null);
            Assert.Equal("dana@example.com", recipients[0].EmailAddress);
            // The lower-cased name resolves to the contact's address, and a plain SMTP address
            // resolves to itself.
            Assert.Equal(new[] { "dana@example.com", "fay@example.com" }, new[] { recipients[0].SmtpEmail, recipients[2].SmtpEmail });
            Assert.Equal(new byte[] { 9, 8, 7 }, recipients[1].EntryId);
            Assert.Equal("Zoë Ångström", recipients[1].DisplayName);
            Assert.Contains(Email, recipients[1].PropIds);
            contact.Delete();
            list.Delete();
        }
    }

    [Fact]
    public void FiltersSelectStoresFoldersAndItems()
    {
        using (Session session = LogOn())
        {
            Folder folder = session.GetInbox().Folders.Add(Unique("Filtered"), FolderType.Mail);
            foreach (string sub in new[] { "Sub A", "sub B", "Other" })
                folder.Folders.Add(sub, FolderType.Mail);
            // A case-blind prefix of "SUB" matches "Sub A" and "sub B" but not "Other".
            FilteredFolderCollection subs = folder.GetFolders(Filter.Text(Name, TextMatch.Prefix, AnsiFlags.IgnoreCase, "SUB"));
            int seen = 0;
            foreach (Folder f in subs) seen++;
            Assert.Equal(new[] { 2, 2 }, new[] { subs.Count, seen });

            // Items 0 and 1 are mail and item 2 is a task. The fourth item added below gets a
            // custom class and no amount.
            decimal[] amounts = { -2.5m, -1m, 3m };
            for (int i = 0; i < 3; i++)
            {
                Item item = folder.Items.Add(i == 2 ? ItemType.Task : ItemType.Mail);
                item.Subject = "item " + i;
                item.SetProperty(Ours, "Amount", PropType.CurrencyProp, amounts[i]);
            }
            folder.Items.Add(ItemType.Mail).MsgClass = "IPM.Custom";
            Assert.Equal(-2.5m, folder.Items["item 0"].GetProperty(Ours, "Amount"));
            uint amount = folder.GetPropId(Ours, "Amount", PropType.CurrencyProp, false);
            // Only -2.5 is below -1.5.
            Assert.Single(folder.GetItems(Filter.Value(amount, PropOp.Lss, -1.5m)));
            // One task. Two mail items with a subject, since the custom-class item is not counted
            // as mail. One of unknown type, the "IPM.Custom" item.
            Assert.Equal(new[] { 1, 2, 1 }, new[] { folder.GetItems(ItemType.Task).Count,
                folder.GetItems(ItemType.Mail, Subject).Count, folder.GetItems(ItemType.Unknown).Count });
            // Subject "item 1" gives item 1, and an amount above zero gives item 2 (3), so 2 items
            // in all.
            Assert.Equal(2, folder.GetItems(Filter.Or(Filter.Text(Subject, TextMatch.FullString, AnsiFlags.IgnoreCase, "ITEM 1"),
                Filter.And(Filter.Exists(amount), Filter.Not(Filter.Value(amount, PropOp.Leq, 0m))))).Count);
            // All four items satisfy this comparison of two of their properties.
            Assert.Equal(4, folder.GetItems(Filter.Prop(0x30070040, PropOp.Leq, 0x30080040)).Count);
            Assert.Equal(3, folder.GetItems(Filter.Value(Subject, PropOp.RegExp, "^item [0-9]$")).Count);
            // The single store has this property, so its negation selects none.
            Assert.Equal(1, session.GetStores(Filter.Exists(0x3400000B)).Count);
            Assert.Equal(0, session.GetStores(Filter.Not(Filter.Exists(0x3400000B))).Count);
            folder.Delete();
        }
    }

    [Fact]
    public void MultiValuedPropertiesComeBackWhole()
    {
        using (Session session = LogOn())
        {
            ContactItem contact = (ContactItem)session.GetInbox().Items.Add(ItemType.Contact);
            string[] three = { "one", "two", "three" };
            // The chained assignment gives all four properties the same array, and each must read
            // back whole.
            contact.Categories = contact.Companies = contact.ChildNames = contact.Hobbies = three;
            Assert.Equal(new[] { three, three, three, three }, new[] { contact.Categories, contact.Companies, contact.ChildNames, contact.Hobbies });
            contact.SetProperty(Ours, "Wide", PropType.UnicodeArray, new[] { "ä", "€uro" });
            contact.SetProperty(Ours, "Numbers", PropType.IntArray, new[] { 1, -2, 3 });
            DateTime[] days = { new DateTime(2026, 1, 2), new DateTime(2027, 3, 4) };
            contact.SetProperty(Ours, "Days", PropType.DateTimeArray, days);
            contact.SetProperty(Ours, "Amounts", PropType.CurrencyArray, new[] { 1.25m, -3m });
            Assert.Equal(new object[] { new[] { "ä", "€uro" }, new[] { 1, -2, 3 }, days, new[] { 1.25m, -3m } },
                new[] { contact.GetProperty(Ours, "Wide"), contact.GetProperty(Ours, "Numbers"), contact.GetProperty(Ours, "Days"), contact.GetProperty(Ours, "Amounts") });
            DistListItem list = (DistListItem)session.GetInbox().Items.Add(ItemType.DistributionList);
            // The empty member in the middle must survive, as must the count of three.
            byte[][] members = { new byte[] { 1, 2 }, new byte[0], new byte[] { 3, 4, 5 } };
            list.SetProperty(DistListProps.Members, members);
            Assert.Equal(members, list.GetProperty(DistListProps.Members));
            contact.Delete();
            list.Delete();
        }
    }

    [Fact]
    public void NamedPropertiesAreListedDescribedAndDeleted()
    {
        using (Session session = LogOn())
        {
            Item note = session.GetInbox().Items.Add(ItemType.Note);
            note.SetProperty(Ours, "Colour", PropType.UnicodeProp, "red");
            // The same set is used with a numeric name, next to the string name "Colour".
            note.SetProperty(Ours, 0x8123u, PropType.IntProp, 5);
            uint byName = note.GetPropId(Ours, "Colour", PropType.UnicodeProp, false);
            Assert.Contains(byName, note.PropIds);
            Assert.Equal(new object[] { "red", 5 }, new[] { note.GetProperty(Ours, "Colour"), note.GetProperty(Ours, 0x8123u) });
            CustomPropInfo info = note.GetCustomPropInfo(byName);
            // A string-named property reports the set, the Name kind and its name.
            Assert.Equal(new object[] { Ours, CustomType.Name, "Colour" }, new object[] { info.guid, info.customType, info.name });
            info = note.GetCustomPropInfo(note.GetPropId(Ours, 0x8123u, PropType.IntProp, false));
            Assert.Equal(new object[] { CustomType.Number, 0x8123u }, new object[] { info.customType, info.id });
            // An ordinary tag such as Subject is not a named property, so no info is returned.
            Assert.Null(note.GetCustomPropInfo(Subject));
            note.DeleteProperty(Ours, "Colour", PropType.UnicodeProp);
            // Deleting by set, name and type removes the id from PropIds.
            Assert.DoesNotContain(byName, note.PropIds);
            note.Delete();
        }
    }

    // A recurrence blob as RecurrenceInfo decodes it, occurring 9:00-10:00; dates are minutes since 1601.
    static byte[] Recurrence(byte type, int format, int[] pattern, byte term, DateTime start, DateTime end, DateTime[] deleted, DateTime[] changed)
    {
        // Bytes are appended in order; integers are written by BitConverter in the machine's byte
        // order.
        var b = new List<byte>();
        Action<int> i32 = v => b.AddRange(BitConverter.GetBytes(v));
        // A date becomes whole minutes since 1 January 1601. Year 4500 is about 1.52 billion
        // minutes, which still fits an int.
        Action<DateTime> raw = d => i32((int)(d - new DateTime(1601, 1, 1)).TotalMinutes);
        // A header integer, the type byte, a zero byte and the format, followed by the pattern
        // integers.
        i32(0x30043004); b.Add(type); b.Add(0); i32(format);
        Array.ForEach(pattern, i32);
        b.Add(term); b.AddRange(new byte[3]); i32(3); i32(0);
        i32(deleted.Length); Array.ForEach(deleted, raw);
        i32(changed.Length); Array.ForEach(changed, raw);
        // After start and end, 540 and 600 are the minutes from midnight for 9:00 and 10:00.
        raw(start); raw(end); i32(0x3006); i32(0x3008); i32(540); i32(600);
        // Ends with the count of changed dates as a two-byte value.
        b.AddRange(BitConverter.GetBytes((short)changed.Length));
        return b.ToArray();
    }

    [Fact]
    public void RecurringAppointmentsGiveTheirInstances()
    {
        using (Session session = LogOn())
        {
            Folder calendar = session.GetInbox().Folders.Add(Unique("Calendar"), FolderType.Calendar);
            DateTime jan5 = new DateTime(2026, 1, 5), jan7 = jan5.AddDays(2), never = new DateTime(4500, 8, 31);
            DateTime[] none = new DateTime[0];
            Func<byte[], AppointmentItem> add = blob =>
            {
                AppointmentItem a = (AppointmentItem)calendar.Items.Add(ItemType.Appointment);
                a.IsRecurring = true;
                a.RecurrenceState = blob;
                return a;
            };
            // Weekly from Monday 5 January to 14 January, on the days whose mask the next
            // assertion reads as Monday and Wednesday.
            AppointmentItem weekly = add(Recurrence(0x0b, 1, new[] { 0, 1, -1, 0x0A }, 0x21, jan5, jan5.AddDays(9), none, none));
            Assert.Equal(DotMAPI.DayOfWeek.Monday | DotMAPI.DayOfWeek.Wednesday, weekly.GetRecurrenceInfo().DayOfWeekMask);
            List<AppointInst> inst = weekly.GetInstancesInRange(new DateTime(2026, 1, 1), new DateTime(2026, 1, 31));
            // In January this gives the 5th, 7th, 12th and 14th; the end date stops the series
            // after the 14th.
            Assert.Equal(new[] { 5, 7, 12, 14 }, inst.ConvertAll(x => x.StartTime.Day));
            // Each occurrence ends at 10:00, so the second ends at 7 January 10:00.
            Assert.Equal(jan7.AddHours(10), inst[1].EndTime);
            // A 2880-minute (two-day) period with a fixed number of occurrences gives 3
            // occurrences.
            AppointmentItem daily = add(Recurrence(0x0a, 0, new[] { 0, 2880, 0 }, 0x22, jan5, jan5.AddDays(4), none, none));
            Assert.Equal(TerminationType.FixedNumber, daily.GetRecurrenceInfo().TerminationType);
            Assert.Equal(3, daily.GetInstancesInRange(jan5, jan5.AddDays(30)).Count);
            // Monthly with no practical end, so January to March gives 3 occurrences.
            AppointmentItem monthly = add(Recurrence(0x0c, 2, new[] { 0, 1, -1, 15 }, 0x23, jan5, never, none, none));
            Assert.Equal(3, monthly.GetInstancesInRange(jan5, new DateTime(2026, 3, 31)).Count);

            // Ranges that begin after the series: every 2nd week on Monday, Wednesday and Friday from an
            // off week; the 31st and the 2nd Tuesday of every 2nd month.
            Func<AppointmentItem, DateTime, DateTime, string> days = (a, from, to) =>
                string.Join(" ", a.GetInstancesInRange(from, to).ConvertAll(x => x.StartTime.ToString("MM-dd")));
            AppointmentItem biweekly = add(Recurrence(0x0b, 1, new[] { 0, 2, -1, 0x2A }, 0x23, jan5, never, none, none));
            // From 14 January the off week is skipped and the next on week gives the 19th, 21st
            // and 23rd. The following on week starts 2 February, outside the range.
            Assert.Equal("01-19 01-21 01-23", days(biweekly, jan5.AddDays(9), jan5.AddDays(26)));
            AppointmentItem day31 = add(Recurrence(0x0c, 2, new[] { 0, 2, -1, 31 }, 0x23, jan5.AddDays(26), never, none, none));
            // Starting 31 January, every second month; months without a 31st use their last day,
            // as with 30 September and 30 November.
            Assert.Equal("05-31 07-31 09-30 11-30 01-31", days(day31, new DateTime(2026, 4, 1), new DateTime(2027, 2, 1)));
            AppointmentItem tuesday = add(Recurrence(0x0c, 3, new[] { 0, 2, -1, 0x04, 2 }, 0x23, jan5.AddDays(8), never, none, none));
            // Starting 13 January on the second Tuesday of every second month, the range gives 12
            // May, 14 July and 8 September.
            Assert.Equal("05-12 07-14 09-08", days(tuesday, new DateTime(2026, 4, 1), new DateTime(2026, 9, 30)));

            // Jan 6 moves to Jan 25 and Jan 7 to 14:00; their times are kept on attachments.
            AppointmentItem moved = add(Recurrence(0x0a, 0, new[] { 0, 1440, 0 }, 0x21, jan5, jan5.AddDays(4),
                new[] { jan5.AddDays(1), jan7 }, new[] { jan7, jan5.AddDays(20) }));
            // Each pair is the original date, then the date it moved to. Each exception attachment
            // gets 14:00 and 15:00 on the new date.
            foreach (DateTime[] change in new[] { new[] { jan5.AddDays(1), jan5.AddDays(20) }, new[] { jan7, jan7 } })
            {
                Attachment exception = moved.Attachments.Add(null, AttachType.EmbededMsg, 0, "exception");
                exception.SetProperty(0x7FFB0040u, change[1].AddHours(14));
                exception.SetProperty(0x7FFC0040u, change[1].AddHours(15));
                exception.SetProperty(RecurExceptionProps.OriginalDate, change[0]);
            }
            inst = moved.GetInstancesInRange(jan5, jan5.AddDays(21));
            // The two moved occurrences come first at 14:00 (25 and 7 January), then the regular
            // 9:00 ones on the 5th, 8th and 9th.
            Assert.Equal(new[] { 14, 14, 9, 9, 9 }, inst.ConvertAll(x => x.StartTime.Hour));
            Assert.Equal(new[] { 25, 7, 5, 8, 9 }, inst.ConvertAll(x => x.StartTime.Day));

            AppointmentItem bad = add(Recurrence(0x0a, 0, new[] { 0, 1440, 0 }, 0x30, jan5, never, none, none));
            // 0x30 is 48, the number the error message ends with.
            Assert.EndsWith("appointment: 48", Assert.Throws<MapiException>(() => bad.GetRecurrenceInfo()).Message);
            calendar.Delete();
        }
    }

    [Fact]
    public void ItemsAndFoldersAreExportedAndImported()
    {
        using (Session session = LogOn())
        {
            Folder inbox = session.GetInbox();
            Folder folder = inbox.Folders.Add(Unique("Export"), FolderType.Mail);
            folder.Description = "kept";
            Folder sub = folder.Folders.Add("Sub", FolderType.Task);
            MailItem mail = (MailItem)folder.Items.Add(ItemType.Mail);
            mail.Subject = "exported";
            string fn = Path.GetTempFileName();
            File.WriteAllBytes(fn, new byte[] { 1, 2, 3 });
            mail.Attachments.Add(fn);
            RecipientList to = new RecipientList(session);
            to.AddTo("ann@example.com");
            to.ResolveNames(false, null);
            mail.SetRecipients(to);
            folder.Items.Add(ItemType.Note);

            // The exported file is imported into Sub, so Sub already holds the mail when the
            // folder is exported below.
            mail.ExportToDocFile(fn + ".msg");
            MailItem back = (MailItem)sub.ImportItemFromDocFile(fn + ".msg");
            Assert.Equal("exported", back.Subject);
            Assert.Equal("ann@example.com", back.GetRecipients()[0].EmailAddress);
            Assert.Equal(new byte[] { 1, 2, 3 }, back.Attachments[0].Contents);

            folder.ExportFolderToCabFile(fn + ".cab");
            // Imported under a new unique name as a child of Inbox.
            Folder copy = inbox.ImportFolderFromCabFile(fn + ".cab", Unique("Imported"));
            // The copy keeps the description and both items. Sub keeps its task class and the mail
            // imported into it earlier.
            Assert.Equal(new object[] { "kept", 2, "IPF.Task", "exported" },
                new object[] { copy.Description, copy.Items.Count, copy.Folders["Sub"].ContainerClass, copy.Folders["Sub"].Items[0].Subject });
            Assert.Equal(new byte[] { 1, 2, 3 }, copy.Items["exported"].Attachments[0].Contents);
            folder.Delete();
            copy.Delete();
            foreach (string f in new[] { fn, fn + ".msg", fn + ".cab" })
                File.Delete(f);
        }
    }
}
