// Stand-in for Outlook's interop assembly: there is no Outlook and no COM here. It holds only the
// members the synchronisation calls and keeps one contacts folder per process in memory.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders
    {
        olFolderContacts = 10
    }

    public enum OlItemType
    {
        olContactItem = 2
    }

    public class Application
    {
        public NameSpace GetNamespace(string type) => new NameSpace();
    }

    public class NameSpace
    {
        private static readonly MAPIFolder Contacts = new MAPIFolder();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType) => Contacts;
    }

    public class MAPIFolder
    {
        public Items Items { get; } = new Items();
    }

    public class Items : IEnumerable
    {
        private readonly List<ContactItem> saved = new List<ContactItem>();

        /// <summary>Legt ein neues Element an, das erst mit Save in den Ordner kommt.</summary>
        public object Add(object type) => new ContactItem(this);

        public IEnumerator GetEnumerator()
        {
            lock (saved)
            {
                return saved.ToArray().GetEnumerator();
            }
        }

        internal void Save(ContactItem item)
        {
            lock (saved)
            {
                if (!saved.Contains(item))
                {
                    saved.Add(item);
                }
            }
        }
    }

    public class ContactItem
    {
        private readonly Items folderItems;

        internal ContactItem(Items folderItems) => this.folderItems = folderItems;

        public string? User1 { get; set; }

        public string? FullName { get; set; }

        public string? Email1Address { get; set; }

        public void Save() => folderItems.Save(this);
    }
}
