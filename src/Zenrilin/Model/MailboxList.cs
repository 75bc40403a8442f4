/*
 * A mailbox page and its items. Nothing here ties totalCount to the length of mailboxList. Each
 * item carries a day and hour, money and bait counts, and enum types.
 */
using System.Collections.Generic;
using Zenrilin.Model;

namespace Zenrilin.Model {
    public class MailboxList {
        public int totalCount;
        public List<MailboxItem> mailboxList;
    }

    public class MailboxItem {
        public int mailboxNum;
        public int day;
        public int hour;
        public int moneyAmount;
        public int baitCount;
        public string name;
        public string description;
        public PostboxType shopType;
        public PostboxItemType productType;
    }
}
