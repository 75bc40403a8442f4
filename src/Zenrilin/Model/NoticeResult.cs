/*
 * Notices with a title, content, type, optional link and read flag, plus a result that wraps a
 * notice list with separate counts of checked and total notices.
 */
using System.Collections.Generic;
using Zenrilin.Model;

namespace Zenrilin.Model {
    public class Notice {
        public int num;
        public string title;
        public string content;
        public NoticeType type;
        public StructWrapper<NoticeUrlType> urlType;
        public string url;
        public long createDtm;
        public bool confirmed;
    }

    public class NoticeResult {
        public List<Notice> notices;
        public int checkNoticeCount;
        public int totalNoticeCount;
    }
}
