using System;
using System.IO;
using DotMAPI;
using Microsoft.Win32;
using Xunit;

// Both DotMAPI classes open the same mail profile key, which Mono's registry cannot share across threads.
[Collection("MAPI profile")]
public class DotMAPITests
{
    const string ProfilesKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";
    const string Profile = "DotMAPITests";
    static readonly string Spool = Path.Combine(Path.GetTempPath(), "dotmapi-spool-" + Guid.NewGuid().ToString("N"));

    // A machine with a mail profile has the profile's key and names it as DefaultProfile.
    static Session LogOn()
    {
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProfilesKey))
        {
            key.CreateSubKey(Profile).Close();
            key.SetValue("DefaultProfile", Profile);
        }
        Environment.SetEnvironmentVariable("FLATMAPI_SPOOL", Spool);
        Session session = new Session();
        session.LogOn();
        return session;
    }

    static string Unique(string prefix) => prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);

    [Fact]
    public void SessionLogsOnAndOffAndRejectsAnUnknownProfile()
    {
        Session session = LogOn();
        Assert.NotEqual(IntPtr.Zero, session.hSession);
        Assert.NotNull(session.DefaultStore);
        session.LogOff();
        Assert.Equal(IntPtr.Zero, session.hSession);
        session.Dispose();

        using (Session other = new Session())
        {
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
            Assert.Equal(1, stores.Count);
            Assert.Equal(def.Name, stores[0].Name);
            Assert.True(stores[def.Name].IsDefault);
            Assert.Null(stores["No Such Store"]);
            int seen = 0;
            foreach (Store store in stores)
            {
                Assert.True(store.Equals(def));
                seen++;
            }
            Assert.Equal(1, seen);
            Assert.True(session.OpenStore(def.EntryId).IsDefault);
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
            Folder folder = inbox.Folders.Add(name, FolderType.Task);
            folder.Description = "work";
            Assert.Contains(0x3004001Eu, folder.PropIds);
            Assert.Equal("IPF.Task", session.GetFolder("Inbox\\" + name).ContainerClass);
            Assert.Equal("work", session.GetFolder(name, true).Description);
            Assert.Null(session.GetFolder(name));
            Assert.Equal("Inbox", folder.Parent.Name);
            Assert.Equal("work", session.OpenFolder(folder.EntryId).Description);
            Assert.Null(session.GetRoot().Parent);
            Assert.Equal("\\\\" + session.DefaultStore.Name + "\\Inbox\\" + name, folder.GetPathName());
            Assert.NotEqual(rootName, folder.Name);

            folder.Folders.Add("Child", FolderType.Mail);
            Assert.True(folder.HasSubFolders);
            folder.CopyToFolder(session.GetDeleted());
            Assert.NotNull(session.GetFolder("Deleted Items\\" + name + "\\Child"));
            folder.MoveToFolder(session.GetOutbox());
            Assert.Equal("Outbox", folder.Parent.Name);
            Assert.Null(inbox.Folders.Find(name));
            Assert.Throws<MapiException>(() => folder.CopyToFolder(session.GetFolder("Outbox\\" + name + "\\Child")));

            Assert.True(folder.Folders.Remove("Child"));
            Assert.False(folder.Folders.Remove("Child"));
            folder.Delete();
            Assert.Null(session.GetOutbox().Folders.Find(name));
            Assert.True(session.GetDeleted().Folders.Remove(name));
        }
    }

    [Fact]
    public void ItemsOfEveryKindKeepTheirPropertiesAndMove()
    {
        using (Session session = LogOn())
        {
            Folder folder = session.GetInbox().Folders.Add(Unique("Items"), FolderType.Mail);
            Type[] wrappers = { typeof(MailItem), typeof(AppointmentItem), typeof(ContactItem), typeof(TaskItem),
                typeof(JournalItem), typeof(NoteItem), typeof(PostItem), typeof(DistListItem) };
            for (int i = 0; i < wrappers.Length; i++)
            {
                Item added = folder.Items.Add((ItemType)i);
                Assert.IsType(wrappers[i], added);
                added.Subject = "item " + i;
                added.SaveChanges();
            }
            ItemCollection items = folder.Items;
            Assert.Equal(wrappers.Length, items.Count);
            Assert.IsType<NoteItem>(items[5]);
            int seen = 0;
            foreach (Item item in items)
                Assert.Equal("item " + seen++, item.Subject);
            Assert.Equal(wrappers.Length, seen);
            Assert.Null(items.Find("no such subject"));

            DateTime start = new DateTime(2026, 3, 4, 9, 30, 0);
            AppointmentItem meeting = (AppointmentItem)folder.Items.Find("item 1");
            meeting.Location = "Room 12";
            meeting.Start = start;
            meeting.AllDayEvent = true;
            meeting.Duration = 45;
            meeting.ConversationIndex = new byte[] { 1, 2, 3 };
            meeting.SaveChanges();
            AppointmentItem opened = (AppointmentItem)session.OpenItem(meeting.EntryId);
            Assert.Equal("Room 12", opened.Location);
            Assert.Equal(start, opened.Start);
            Assert.True(opened.AllDayEvent);
            Assert.Equal(45, opened.Duration);
            Assert.Equal(new byte[] { 1, 2, 3 }, opened.ConversationIndex);
            Assert.Equal(folder.Name, opened.Parent.Name);

            opened.CopyToFolder(session.GetDeleted());
            Assert.Equal(start, ((AppointmentItem)session.GetDeleted().Items.Find("item 1")).Start);
            opened.MoveToFolder(session.GetOutbox());
            Assert.Equal("Outbox", opened.Parent.Name);
            Assert.Equal(wrappers.Length - 1, folder.Items.Count);
            opened.Delete();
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
            mail.HTMLBody = "<p>results</p>";
            RecipientList recipients = new RecipientList(session);
            recipients.AddTo("ann@example.com");
            recipients.AddCc("bob@example.com");
            recipients.AddBcc("cy@example.com");
            recipients.ResolveNames(false, null);
            mail.SetRecipients(recipients);
            mail.SaveChanges();
            Assert.False(mail.Sent);
            Assert.Equal(new[] { "ann@example.com", "bob@example.com", "cy@example.com" }, new[] { mail.To, mail.Cc, mail.Bcc });

            RecipientList stored = mail.GetRecipients();
            Assert.Equal(3, stored.Count);
            Assert.Equal(RecipientType.Cc, stored[1].RecipientType);
            Assert.Equal("bob@example.com", stored[1].EmailAddress);
            Assert.Equal("SMTP", stored[1].AddressType);
            Assert.True(stored[1].Resolved);

            mail.Send();
            Assert.True(mail.Sent);
            Assert.False(mail.Submitted);
            Assert.Equal("<p>results</p>", ((MailItem)session.GetSent().Items.Find(subject)).HTMLBody);
            Assert.Null(session.GetOutbox().Items.Find(subject));
            string spooled = null;
            foreach (string file in Directory.GetFiles(Spool, "*.eml"))
                if (File.ReadAllText(file).Contains("Subject: " + subject))
                    spooled = File.ReadAllText(file);
            Assert.Contains("To: ann@example.com", spooled);
            Assert.Contains("Bcc: cy@example.com", spooled);
            Assert.Contains("<p>results</p>", spooled);
            Directory.Delete(Spool, true);

            RecipientList unknown = new RecipientList(session);
            unknown.AddTo("nobody");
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
            meeting.SetProperty(0x0042001Eu, "Dana");   // PR_SENT_REPRESENTING_NAME
            RecipientList attendees = new RecipientList(session);
            attendees.AddTo("ann@example.com");
            attendees.ResolveNames(false, null);
            meeting.SetRecipients(attendees);
            Assert.Equal("Dana", meeting.Organizer);
            meeting.Delete();
        }
    }
}
