/*
 * Holds one notification as an item and a location, built from two strings or from a hashtable and
 * turned back into a hashtable under the same two keys.
 */
using System.Collections;

namespace Core.Notifications
{
    [System.Serializable]
    public class Notification
    {
        private const string LOCATION = "location";

        private const string ITEM = "item";

        public string location = string.Empty;
        public string item = string.Empty;

        public Notification(string itm, string loc)
        {
            this.item = itm;
            this.location = loc;
        }

        public Notification(Hashtable table)
        {
            // A missing key leaves the field null, since the Hashtable lookup gives null and the
            // string cast keeps it.
            this.location = (string)table[LOCATION];
            this.item = (string)table[ITEM];
        }

        public Hashtable GetHashtable()
        {
            Hashtable htable = new Hashtable();
            htable.Add(LOCATION, this.location);
            htable.Add(ITEM, this.item);
            return htable;
        }

    }
}
